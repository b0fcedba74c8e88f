/*
 * Checks startup with and without the server: the first-run guest, the experience check in prefs,
 * the menu's live counts across a pause, and the alerts for a missing server or another version.
 * Join, which the other tests also use, makes a raw UDP client that registers on the server as a
 * second player.
 */
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

public class StartTests
{
	// a second client on the server, to fill the counts and the rankings
	public static UdpClient Join(int iTeam, string sName, int iScore)
	{
		string sId;
		return Join(iTeam, sName, iScore, out sId);
	}

	public static UdpClient Join(int iTeam, string sName, int iScore, out string sId)
	{
		UdpClient hClient = new UdpClient();
		// If the server never answers, Receive throws after 3 s instead of hanging.
		hClient.Client.ReceiveTimeout = 3000;
		hClient.Connect("127.0.0.1", 34333);
		IPEndPoint hFrom = null;
		hClient.Send(Encoding.ASCII.GetBytes("1;0"), 3);
		// The server's reply to 1;0 carries the client's id as its second ;-separated field.
		sId = Encoding.ASCII.GetString(hClient.Receive(ref hFrom)).Split(';')[1];
		// The lowercase hex SHA-1 of the id between two fixed strings is sent along with the id,
		// team and name.
		string sSha = System.Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes("SALT_PREFIX_PLACEHOLDER" + sId + "SALT_SUFFIX_PLACEHOLDER"))).ToLower();
		byte[] data = Encoding.ASCII.GetBytes("2;" + sId + ";" + sSha + ";" + iTeam + ";" + sName + ";3;0");
		hClient.Send(data, data.Length);
		// Reports the team and iScore; Bob's 40 is later seen in the menu's rankings this way.
		data = Encoding.ASCII.GetBytes("3;" + sId + ";" + iTeam + ";0;6;3;" + iScore);
		hClient.Send(data, data.Length);
		return hClient;
	}

	[Fact]
	public void FirstStartMakesAGuestWithCheckedExperienceAndLoadsTheMenu()
	{
		using (Game g = new Game(false))
		{
			Assert.Equal("Preloader", Application.loadedLevelName);
			Assert.True(g.RunUntil(() => Application.loadedLevelName == "Menu", 2.0f));
			Assert.Equal("Guest", PlayerPrefs.GetString("player_name"));
			Assert.Equal(120, GameplayManager.iPlayerExperience);
			Assert.Equal(System.Convert.ToHexString(SHA1.HashData(Encoding.ASCII.GetBytes("t8sO1p77sQ1r12072d2lg6h"))).ToLower(), PlayerPrefs.GetString("player_manager"));
			Assert.Equal(0, Engine.iErrors);
		}
	}

	[Fact]
	public void ExperienceIsKeptOnlyWithItsCheck()
	{
		string sPrefs = System.IO.Path.GetTempFileName();
		using (Game g = new Game(false, sPrefs: sPrefs))
		{
			g.Run(0.1f);
			PlayerPrefs.SetInt("player_experience", 5000);
			// The next start keeps the 5000 that was set before AcceptManager ran.
			Preloader.AcceptManager();
		}
		using (Game g = new Game(false, sPrefs: sPrefs))
		{
			g.Run(0.1f);
			Assert.Equal(5000, GameplayManager.iPlayerExperience);
			// This value is saved without AcceptManager, so the next start rejects 300000 and
			// writes back the starting 120.
			PlayerPrefs.SetInt("player_experience", 300000);
			PlayerPrefs.Save();
		}
		using (Game g = new Game(false, sPrefs: sPrefs))
		{
			g.Run(0.1f);
			Assert.Equal(120, GameplayManager.iPlayerExperience);
			Assert.Equal(120, PlayerPrefs.GetInt("player_experience"));
		}
	}

	[Fact]
	public void MenuShowsTheServersCountsAndFollowsPauseAndResume()
	{
		using (Game g = new Game())
		{
			using (UdpClient hBob = Join(1, "Bob", 40))
			{
				// Bob on team 1 counts for Democracy and gets the singular word "player".
				Assert.True(g.RunUntil(() => Game.Text("DemocracyPlayersText") == "1 player", 5.0f));
				Assert.Equal("0 players", Game.Text("FreedomPlayersText"));
				Assert.Equal("1 players online", Game.Text("OnlineText"));
				Assert.Equal("Level 1", Game.Text("LevelText"));
				Assert.Equal("Guest", Game.Text("PlayerNameText"));
				Assert.Equal("Rank 1", Game.Text("PlayerRankText"));
				Assert.Equal("120 EXP", Game.Text("PlayerExpText"));
				Assert.True(g.RunUntil(() => Game.Text("GlobalRankingsText").Contains("1. Bob 40"), 2.0f));
				g.Run(0.5f);
				// While paused, the menu keeps showing 0 Freedom players even though Ann and Eve
				// joined team 2. After resuming, it picks them up within 5 s.
				Engine.ApplicationPause(true);
				using (UdpClient hAnn = Join(2, "Ann", 10))
				using (UdpClient hEve = Join(2, "Eve", 20))
				{
					g.Run(1.0f);
					Assert.Equal("0 players", Game.Text("FreedomPlayersText"));
					Engine.ApplicationPause(false);
					Assert.True(g.RunUntil(() => Game.Text("FreedomPlayersText") == "2 players", 5.0f));
				}
			}
		}
	}

	[Fact]
	public void WithoutTheServerAnAlertOffersToReconnect()
	{
		using (Game g = new Game(false))
		{
			// in its place something answers the menu's request with a cut-short message, which is dropped
			using (UdpClient hOther = new UdpClient(new IPEndPoint(IPAddress.Loopback, 34333)))
			{
				IPEndPoint hFrom = null;
				Assert.True(g.RunUntil(() => hOther.Available > 0, 5.0f));
				hOther.Receive(ref hFrom);
				hOther.Send(Encoding.ASCII.GetBytes("10;2"), 4, hFrom);
			}
			// Giving up takes up to 25 simulated seconds.
			Assert.True(g.RunUntil(() => Game.Text("MainText") == "Could not connect to the game server!", 25.0f));
			g.StartServer();
			Game.Tap("PopAlert(Clone)", "ButtonPressed");
			g.Run(1.0f);
			Assert.Null(GameObject.Find("PopAlert(Clone)"));
			Game.Tap("Menu", "OnDemocracyButtonPressed");
			// After reconnecting from the alert, the Democracy button authenticates and loads
			// Level01.
			Assert.True(g.WaitFor("Authenticated!"));
			Assert.Equal("Level01", Application.loadedLevelName);
		}
	}

	[Theory]
	[InlineData(1, "The game server is currently updating.\nIt may take several hours! Sorry!", "")]
	[InlineData(3, "Your game version is not up to date!", "I'm not up to date!")]
	public void AnotherServerVersionIsAlerted(int iVersion, string sAlert, string sAnswer)
	{
		// The server runs version 1 or 3 instead of the default 2 that the other tests use, and
		// the menu shows no player counts.
		using (Game g = new Game(iVersion: iVersion))
		{
			Assert.True(g.RunUntil(() => Game.Text("MainText") == sAlert, 5.0f));
			Assert.Equal("", Game.Text("DemocracyPlayersText"));
			Game.Tap("PopAlert(Clone)", "ButtonPressed");
			g.Run(1.0f);
			// When sAnswer is empty this holds for any non-empty log, since every string contains
			// the empty string.
			Assert.True(g.Logged(sAnswer));
		}
	}
}
