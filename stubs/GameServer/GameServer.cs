// Stand-in for the game's UDP server: levels, authentication, turns, votes, environment, chat, stats and rankings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace DemocracyVsFreedom.Server
{
	public class GameServer
	{
		private class Player
		{
			public int iId, iTeam, iRank, iJoin;
			public string sName = "";
			public bool bAuthenticated, bInLevel;
			public DateTime dLastSeen;
			public IPEndPoint hEndPoint;
		}

		private const float fDropSeconds = 120.0f;
		private int iPort, iVersion, iTurnsPerRound, iSeconds;
		private float fTurnSeconds;
		private int iLevel = 1, iRound = 1, iTurn, iTurnsLeft, iGames, iNextId = 1, iJoinCount;
		private int[] iVictories = new int[3];
		private string sEnvironment = "";
		private Dictionary<int, Player> hPlayers = new Dictionary<int, Player>();
		private Dictionary<int, int[]>[] hVotes = { null, new Dictionary<int, int[]>(), new Dictionary<int, int[]>() };
		private Dictionary<string, int> hRankAll = new Dictionary<string, int>(), hRankDay = new Dictionary<string, int>();
		private DateTime dDay = DateTime.Now.Date;
		private Socket hSocket;
		private Thread hReceiveThread, hTurnThread;
		private ManualResetEventSlim hStop = new ManualResetEventSlim(false);
		private volatile bool bRunning;
		private readonly object hLock = new object();

		public GameServer(int port, int version, float turnSeconds, int turnsPerRound)
		{
			iPort = port;
			iVersion = version;
			fTurnSeconds = Math.Max(0.05f, turnSeconds);
			iSeconds = Math.Max(1, (int) Math.Ceiling(turnSeconds));
			iTurnsPerRound = Math.Max(1, turnsPerRound);
		}

		public void Start()
		{
			hSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			hSocket.Bind(new IPEndPoint(IPAddress.Loopback, iPort));
			hSocket.ReceiveTimeout = 200;
			bRunning = true;
			hStop.Reset();
			hReceiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "GameServer receive" };
			hTurnThread = new Thread(TurnLoop) { IsBackground = true, Name = "GameServer turns" };
			hReceiveThread.Start();
			hTurnThread.Start();
		}

		public void Stop()
		{
			bRunning = false;
			hStop.Set();
			if (hSocket != null) { hSocket.Close(); }
			if (hReceiveThread != null) { hReceiveThread.Join(); }
			if (hTurnThread != null) { hTurnThread.Join(); }
			hSocket = null;
			hReceiveThread = hTurnThread = null;
		}

		private void ReceiveLoop()
		{
			byte[] buffer = new byte[2048];
			while (bRunning)
			{
				EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
				int read;
				try { read = hSocket.ReceiveFrom(buffer, ref remote); }
				catch (SocketException) { continue; }
				catch (ObjectDisposedException) { break; }
				string text = Encoding.UTF8.GetString(buffer, 0, read);
				lock (hLock)
				{
					try { OnMessage(text, (IPEndPoint) remote); }
					catch (Exception) {}
				}
			}
		}

		private void TurnLoop()
		{
			Stopwatch hWatch = Stopwatch.StartNew();
			double fNext = fTurnSeconds;
			while (!hStop.Wait(Math.Max(0, (int) Math.Ceiling((fNext - hWatch.Elapsed.TotalSeconds) * 1000.0))))
			{
				if (hWatch.Elapsed.TotalSeconds < fNext) { continue; }
				fNext += fTurnSeconds;
				lock (hLock)
				{
					try { OnTurn(); }
					catch (Exception e) { Console.WriteLine("Turn failed: " + e.Message); }
				}
			}
		}

		private void OnMessage(string text, IPEndPoint ep)
		{
			DateTime now = DateTime.UtcNow;
			string[] s = text.Split(';');
			int type = int.Parse(s[0]);
			foreach (Player other in hPlayers.Values)
			{
				if (ep.Equals(other.hEndPoint)) { other.dLastSeen = now; }
			}
			Player p = null;
			if (type == 2 || type == 3 || type == 4 || type == 5 || type == 9)
			{
				hPlayers.TryGetValue(int.Parse(s[1]), out p);
				if (p != null) { p.dLastSeen = now; }
			}

			if (type == 0)
			{
				Send(ep, "0;" + iLevel + ";" + iVersion);
			}
			else if (type == 1)
			{
				p = hPlayers.Values.FirstOrDefault(x => !x.bAuthenticated && ep.Equals(x.hEndPoint));
				if (p == null)
				{
					p = new Player { iId = iNextId++, hEndPoint = ep, dLastSeen = now };
					hPlayers[p.iId] = p;
					Console.WriteLine("Player " + p.iId + " connects from " + ep);
				}
				Send(ep, "1;" + p.iId + ";" + iLevel + ";" + iVersion);
			}
			else if (type == 2)
			{
				int id = int.Parse(s[1]), team = int.Parse(s[3]), rank = int.Parse(s[5]);
				if (s[2] != GetSha("SALT_PREFIX_PLACEHOLDER" + id + "SALT_SUFFIX_PLACEHOLDER")) { return; }
				if (p == null)
				{
					p = new Player { iId = id };
					hPlayers[id] = p;
					iNextId = Math.Max(iNextId, id + 1);
				}
				p.hEndPoint = ep;
				p.dLastSeen = now;
				p.iTeam = team;
				p.iRank = rank;
				p.sName = Clean(s[4]);
				p.bAuthenticated = true;
				if (!p.bInLevel)
				{
					p.bInLevel = true;
					p.iJoin = ++iJoinCount;
					Console.WriteLine("Player " + id + " (" + p.sName + ") joins team " + team + " in level " + iLevel);
				}
				Send(ep, "2;" + id);
			}
			else if (type == 3 && p != null && p.bInLevel)
			{
				int tank = int.Parse(s[2]), order = int.Parse(s[4]), rank = int.Parse(s[5]), score = int.Parse(s[6]);
				if (tank < 1 || tank > 2 || order < 0 || order > 6) { return; }
				hVotes[tank][p.iId] = new int[] { order, rank, score };
				AddScore(p.sName, score);
				SendTeam(tank, "4;" + tank + ";" + GetTally(tank));
			}
			else if (type == 4 && p != null && p == GetModerator())
			{
				string env = s[3];
				string[] parts = env.Split('/');
				if (parts.Length == 4 && env.Length <= 90) { sEnvironment = env; }
			}
			else if (type == 5)
			{
				string[] parts = text.Split(new char[] { ';' }, 5);
				SendTeam(int.Parse(parts[2]), "5;" + int.Parse(parts[3]) + ":" + parts[4]);
			}
			else if (type == 9 && p != null)
			{
				string name = Clean(s[2]);
				Rename(hRankAll, p.sName, name);
				Rename(hRankDay, p.sName, name);
				p.sName = name;
			}
			else if (type == 19)
			{
				int level = int.Parse(s[1]);
				if (level >= 1 && level <= 6) { iLevel = level; }
			}
			else if (type == 10)
			{
				Send(ep, "10;" + iVersion + ";" + CountPlayers(1) + ";" + CountPlayers(2) + ";" + iVictories[1] + ";" + iVictories[2] + ";" +
				         iLevel + ";" + iGames + ";" + hPlayers.Values.Count(x => x.bInLevel));
			}
			else if (type == 11)
			{
				CheckDay();
				string message = "";
				for (int length = 12; length >= 0; length--)
				{
					message = "11;" + hRankAll.Count + ";" + hRankDay.Count + ";" + GetTop(hRankAll, length) + "," + GetTop(hRankDay, length);
					if (Encoding.UTF8.GetByteCount(message) < 128) { break; }
				}
				Send(ep, message);
			}
		}

		private void OnTurn()
		{
			DateTime now = DateTime.UtcNow;
			foreach (Player p in hPlayers.Values.Where(x => (now - x.dLastSeen).TotalSeconds > fDropSeconds).ToList())
			{
				hPlayers.Remove(p.iId);
				hVotes[1].Remove(p.iId);
				hVotes[2].Remove(p.iId);
				if (p.bInLevel) { Console.WriteLine("Player " + p.iId + " (" + p.sName + ") dropped"); }
			}
			int order1 = GetOrder(1), order2 = GetOrder(2);
			hVotes[1].Clear();
			hVotes[2].Clear();
			iTurn++;
			iTurnsLeft = (iTurnsLeft > 0 ? iTurnsLeft : iTurnsPerRound) - 1;
			Player moderator = GetModerator();
			string head = "3;" + iTurn + ";" + iSeconds + ";" + CountPlayers(1) + ";" + CountPlayers(2) + ";" + iTurnsLeft + ";" + sEnvironment + ";";
			foreach (Player p in hPlayers.Values.Where(x => x.bInLevel))
			{
				Send(p.hEndPoint, head + (p == moderator ? 1 : 0) + ";" + order1 + ";" + order2);
			}
			if (iTurnsLeft > 0) { return; }

			int winner = 0;
			try
			{
				string[] scores = sEnvironment.Split('/')[1].Split(',');
				int score1 = int.Parse(scores[0]), score2 = int.Parse(scores[1]);
				winner = score1 > score2 ? 1 : (score2 > score1 ? 2 : 0);
			}
			catch (Exception) {}
			if (winner > 0) { iVictories[winner]++; }
			iGames++;
			Console.WriteLine("Round " + iRound + " ends: " + (winner > 0 ? "team " + winner + " wins" : "no victory") + " (victories " +
			                  iVictories[1] + "-" + iVictories[2] + ", games " + iGames + "), next level " + iLevel);
			sEnvironment = "";
			foreach (Player p in hPlayers.Values) { p.bInLevel = false; }
			iRound++;
		}

		private Player GetModerator()
		{
			return hPlayers.Values.Where(x => x.bInLevel).OrderBy(x => x.iJoin).FirstOrDefault();
		}

		private int CountPlayers(int team)
		{
			return hPlayers.Values.Count(x => x.bInLevel && x.iTeam == team);
		}

		private int[] GetCounts(int tank)
		{
			int[] counts = new int[7];
			foreach (int[] vote in hVotes[tank].Values) { counts[vote[0]]++; }
			return counts;
		}

		private int GetOrder(int tank)
		{
			int[] counts = GetCounts(tank);
			int best = -1;
			for (int i = 0; i < 7; i++)
			{
				if (counts[i] > 0 && (best < 0 || counts[i] > counts[best])) { best = i; }
			}
			return best < 0 ? 6 : best;
		}

		private string GetTally(int tank)
		{
			int bestId = -1;
			foreach (KeyValuePair<int, int[]> vote in hVotes[tank])
			{
				int[] best = bestId < 0 ? null : hVotes[tank][bestId];
				if (best == null || vote.Value[2] > best[2] || vote.Value[2] == best[2] && vote.Value[1] > best[1]) { bestId = vote.Key; }
			}
			string voter = "";
			if (bestId >= 0)
			{
				int[] best = hVotes[tank][bestId];
				voter = best[1] + "," + Clip(hPlayers[bestId].sName, 20) + "," + best[0];
			}
			return string.Join(",", GetCounts(tank)) + ";" + voter;
		}

		private void AddScore(string name, int score)
		{
			CheckDay();
			foreach (Dictionary<string, int> rank in new[] { hRankAll, hRankDay })
			{
				int old;
				rank[name] = rank.TryGetValue(name, out old) ? Math.Max(old, score) : score;
			}
		}

		private void Rename(Dictionary<string, int> rank, string oldName, string newName)
		{
			int score, other;
			if (oldName == newName || !rank.TryGetValue(oldName, out score)) { return; }
			rank.Remove(oldName);
			rank[newName] = rank.TryGetValue(newName, out other) ? Math.Max(other, score) : score;
		}

		private void CheckDay()
		{
			if (DateTime.Now.Date != dDay)
			{
				dDay = DateTime.Now.Date;
				hRankDay.Clear();
			}
		}

		private string GetTop(Dictionary<string, int> rank, int length)
		{
			List<string> fields = rank.OrderByDescending(x => x.Value).ThenBy(x => x.Key, StringComparer.Ordinal).Take(4)
			                          .Select(x => Clip(x.Key, length) + "," + x.Value).ToList();
			while (fields.Count < 4) { fields.Add("-,0"); }
			return string.Join(",", fields);
		}

		private void SendTeam(int team, string message)
		{
			foreach (Player p in hPlayers.Values.Where(x => x.bInLevel && x.iTeam == team)) { Send(p.hEndPoint, message); }
		}

		private void Send(IPEndPoint ep, string message)
		{
			while (Encoding.UTF8.GetByteCount(message) > 127) { message = message.Substring(0, message.Length - 1); }
			try { hSocket.SendTo(Encoding.UTF8.GetBytes(message), ep); }
			catch (Exception) {}
		}

		private static string Clean(string name)
		{
			return name.Replace(",", "").Replace(";", "");
		}

		private static string Clip(string text, int length)
		{
			return text.Length > length ? text.Substring(0, length) : text;
		}

		private static string GetSha(string text)
		{
			return Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes(text))).ToLowerInvariant();
		}
	}
}
