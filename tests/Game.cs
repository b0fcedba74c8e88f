/*
 * Runs the game for one test. The constructor clears static state that a previous test may have
 * left, points PlayerPrefs at a fresh or given file, starts the server unless asked not to, and
 * then boots. RunUntil steps frames, Logged, Text and Tap watch and drive the scenes, and Dispose
 * undoes the setup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DemocracyVsFreedom.Server;
using Soomla.Profile;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Plays the Player's part for a test: the first commit's scenes through the stand-in engine, frames stepped in
// simulated time (at most twice real time, so that the server's real-time turns keep up), the server in-process.
public class Game : IDisposable
{
	public List<string> log = new List<string>();
	public GameServer hServer;
	bool bOwnPrefs;

	public Game(bool bServer = true, int iVersion = 2, int iTurns = 40, string sPrefs = null)
	{
		Environment.SetEnvironmentVariable("DVF_SERVER", "127.0.0.1");
		// Dispose keeps a file the caller gave, so a later Game can reload it and check what was
		// saved.
		bOwnPrefs = sPrefs == null;
		PlayerPrefs.sPath = sPrefs ?? Path.Combine(Path.GetTempPath(), "dvf-test-" + Guid.NewGuid() + ".prefs");
		PlayerPrefs.Reload();
		Engine.Reset();
		StoreEvents.OnMarketPurchase = null;
		StoreEvents.OnMarketPurchaseCancelled = null;
		StoreEvents.OnUnexpectedErrorInStore = null;
		ProfileEvents.OnLoginFinished = null;
		ProfileEvents.OnSoomlaProfileInitialized = null;
		ProfileEvents.OnSocialActionFinished = null;
		StoreInventory.bTestPaid = false;
		Engine.OnLog += Log;
		Engine.iErrors = 0;
		// The server starts before Boot, so it is already listening on its port when the game
		// boots.
		if (bServer)
		{
			StartServer(iVersion, iTurns);
		}
		Engine.Boot();
	}

	void Log(string sText)
	{
		lock (log)
		{
			log.Add(sText);
		}
	}

	public void StartServer(int iVersion = 2, int iTurns = 40)
	{
		// Port 34333 is the one that StartTests.Join connects to and that the fake server in
		// StartTests binds.
		hServer = new GameServer(34333, iVersion, 0.5f, iTurns);
		hServer.Start();
	}

	public void StopServer()
	{
		hServer.Stop();
		hServer = null;
	}

	public bool RunUntil(Func<bool> hDone, float fSeconds)
	{
		Stopwatch hClock = Stopwatch.StartNew();
		float fTime = 0.0f;
		while (!hDone() && fTime < fSeconds)
		{
			Engine.Frame(1.0f / 30.0f);
			fTime += 1.0f / 30.0f;
			// After 30 frames fTime is 1.0, so the loop sleeps until 500 ms of real time have
			// passed. Each frame sleeps at least 1 ms.
			Thread.Sleep(Math.Max(1, (int)(fTime * 500.0f - hClock.ElapsedMilliseconds)));
		}
		// The condition is checked once more, so one met on the last frame still counts. If it was
		// already true at the start, no frame runs.
		return hDone();
	}

	public void Run(float fSeconds)
	{
		RunUntil(() => false, fSeconds);
	}

	public bool Logged(string sText)
	{
		lock (log)
		{
			// This matches substrings of every line logged since construction, so older messages
			// count too.
			return log.Exists(s => s.Contains(sText));
		}
	}

	public bool WaitFor(string sText, float fSeconds = 20.0f)
	{
		return RunUntil(() => Logged(sText), fSeconds);
	}

	public static string Text(string sObject)
	{
		GameObject go = GameObject.Find(sObject);
		return go == null ? null : go.GetComponent<Text>().text;
	}

	public static void Tap(string sObject, string sMethod, object value = null)
	{
		GameObject.Find(sObject).SendMessage(sMethod, value ?? System.Reflection.Missing.Value);
	}

	// the last message of a kind that a second client received
	public static string Last(System.Net.Sockets.UdpClient hClient, string sPrefix)
	{
		string sLast = null;
		System.Net.IPEndPoint hFrom = null;
		while (hClient.Available > 0)
		{
			string sMessage = System.Text.Encoding.ASCII.GetString(hClient.Receive(ref hFrom));
			// Reads every waiting datagram and keeps only the newest that starts with sPrefix. It
			// returns null when none arrived, so callers keep their previous value with ??.
			sLast = sMessage.StartsWith(sPrefix) ? sMessage : sLast;
		}
		return sLast;
	}

	// from the menu into a level on the given side, once its first turn arrived
	public void EnterLevel(string sButton = "OnDemocracyButtonPressed")
	{
		Assert.True(RunUntil(() => Application.loadedLevelName == "Menu", 2.0f));
		Run(3.5f);
		Tap("Menu", sButton);
		Assert.True(WaitFor("Authenticated!"));
		Assert.True(RunUntil(() => Text("TurnText") != "-", 5.0f));
	}

	public void Dispose()
	{
		Engine.OnLog -= Log;
		if (hServer != null)
		{
			StopServer();
		}
		Engine.Reset();
		if (bOwnPrefs)
		{
			File.Delete(PlayerPrefs.sPath);
		}
	}
}
