// Stand-in for the game's UDP server: the console program (options --port, --version, --turn, --turns).
using System;
using System.Globalization;
using System.Threading;

namespace DemocracyVsFreedom.Server
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int iPort = 34333, iVersion = 2, iTurns = 30;
			float fTurn = 5.0f;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port") { iPort = int.Parse(args[++i]); }
				else if (args[i] == "--version") { iVersion = int.Parse(args[++i]); }
				else if (args[i] == "--turn") { fTurn = float.Parse(args[++i], CultureInfo.InvariantCulture); }
				else if (args[i] == "--turns") { iTurns = int.Parse(args[++i]); }
			}
			GameServer hServer = new GameServer(iPort, iVersion, fTurn, iTurns);
			hServer.Start();
			Console.WriteLine("Game server stand-in on 127.0.0.1:" + iPort + " (version " + iVersion + ", " + fTurn.ToString(CultureInfo.InvariantCulture) +
			                  "s turns, " + iTurns + " turns a round)");
			if (Console.ReadLine() == null) { Thread.Sleep(Timeout.Infinite); }
			hServer.Stop();
		}
	}
}
