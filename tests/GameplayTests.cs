/*
 * Plays levels through Game and checks what voting, firing, scoring, chat and the end of a round
 * do to tanks, UI texts, prefs and the messages that extra clients from StartTests.Join receive.
 * Team 1 is the Democracy side and team 2 is Freedom, as the menu counts in StartTests show.
 */
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	static Vector3 Tank(int iTank)
	{
		return GameObject.Find("Tank" + iTank + "(Clone)").transform.position;
	}

	static void Send(UdpClient hClient, string sMessage)
	{
		// ASCII gives one byte per character, so the string length is also the byte count.
		hClient.Send(Encoding.ASCII.GetBytes(sMessage), sMessage.Length);
	}

	[Fact]
	public void VotesShowAndMoveTheTeamsTankTillAWallStopsIt()
	{
		using (Game g = new Game())
		{
			g.EnterLevel();
			Assert.Equal(new Vector3(-4, 0, -2), Tank(1));
			Game.Tap("GameplayManager", "OnVoteButtonPressed", "3");
			Assert.True(g.RunUntil(() => Game.Text("Vote3Text") == "1", 2.0f));
			// Vote 3 moves tank 1 one unit along z, from -2 to -3. A second vote 3 leaves it
			// there, and tank 2 stays at its start.
			Assert.True(g.RunUntil(() => Tank(1) == new Vector3(-4, 0, -3), 4.0f));
			Game.Tap("GameplayManager", "OnVoteButtonPressed", "3");
			g.Run(3.0f);
			Assert.Equal(new Vector3(-4, 0, -3), Tank(1));
			Assert.Equal(new Vector3(4, 0, 2), Tank(2));
			Assert.Equal(0, Engine.iErrors);
		}
	}

	[Fact]
	public void FireBreaksABrickScoresAndGivesKeptExperience()
	{
		// The test's own prefs file outlives the first Game, so the second Game can reload the
		// experience from it.
		string sPrefs = System.IO.Path.GetTempFileName();
		using (Game g = new Game(sPrefs: sPrefs))
		{
			g.EnterLevel();
			UdpClient hBob = StartTests.Join(2, "Bob", 0);
			Game.Tap("GameplayManager", "OnVoteButtonPressed", "4");
			Assert.True(g.RunUntil(() => !GameObject.Find("Bricks1").GetComponent<MeshRenderer>().enabled, 4.0f));
			Assert.Equal("5", Game.Text("Team1ScoreText"));
			Assert.Equal("0", Game.Text("Team2ScoreText"));
			// The player starts with 120 and earns the 5 points scored for its team.
			Assert.True(g.RunUntil(() => Game.Text("ExperienceText") == "125 EXP", 3.0f));
			Assert.True(g.WaitFor("Sound: gain_exp"));
			string sTurn = null;
			// Keeps the newest turn message Bob received until one carries the scores 5 and 0. The
			// x,z pairs -4,-2 and 4,2 match the tank positions checked earlier.
			Assert.True(g.RunUntil(() => (sTurn = Game.Last(hBob, "3;") ?? sTurn) != null && sTurn.Contains("/5,0,0,180/01111111/1,"), 4.0f));
			Assert.Contains(";-4,-2,4,2/", sTurn);
			hBob.Dispose();
		}
		using (Game g = new Game(false, sPrefs: sPrefs))
		{
			g.Run(0.1f);
			Assert.Equal(125, GameplayManager.iPlayerExperience);
		}
	}

	[Fact]
	public void AnotherModeratorsEnvironmentIsAppliedAndAHitTankBreaksAndRespawns()
	{
		string sId;
		using (Game g = new Game())
		{
			using (UdpClient hModerator = StartTests.Join(2, "Mod", 0, out sId))
			{
				g.EnterLevel();
				// Tank 1's x,z pair 2,1 and team 2's score of 20 from this message are applied to
				// the player's scene.
				Send(hModerator, "4;" + sId + ";1;2,1,3,1/0,20,90,270/01011111/1,1");
				Assert.True(g.RunUntil(() => Tank(1) == new Vector3(2, 0, 1) && Game.Text("Team2ScoreText") == "20", 4.0f));
				Assert.False(GameObject.Find("Bricks3").GetComponent<MeshRenderer>().enabled);
				Game.Tap("GameplayManager", "OnVoteButtonPressed", "4");
				// Firing hits tank 2: its controller goes, its body gets a Rigidbody, team 1 gets
				// 10 and the tank achievement is stored. Later a spawn effect and a new controller
				// appear.
				Assert.True(g.RunUntil(() => GameObject.Find("Tank2(Clone)").GetComponent<TankController>() == null, 4.0f));
				Assert.Equal("10", Game.Text("Team1ScoreText"));
				Assert.NotNull(GameObject.Find("Tank2(Clone)/TankParts/Body").GetComponent<Rigidbody>());
				Assert.Equal(1, PlayerPrefs.GetInt("AVM.1Tank"));
				Assert.True(g.RunUntil(() => GameObject.Find("AchievementsBalloon(Clone)") != null, 2.0f));
				Assert.True(g.RunUntil(() => GameObject.Find("SpawnFX(Clone)") != null, 5.0f));
				Assert.NotNull(Object.FindObjectOfType(typeof(TankController)) as TankController);
			}
		}
	}

	[Fact]
	public void PointsGoToTheSideOtherThanTheOneHit()
	{
		using (Game g = new Game())
		{
			g.EnterLevel("OnFreedomyButtonPressed");
			// Called directly, without frames. Hitting side 2 scores for team 1 and leaves the
			// Freedom player's 120 unchanged; hitting side 1 gives team 2 its 10 and raises the
			// player to 130.
			GameplayManager.instance.OnAddScore(2, 5, Vector3.zero);
			Assert.Equal("5", Game.Text("Team1ScoreText"));
			Assert.Equal(120, GameplayManager.iPlayerExperience);
			GameplayManager.instance.OnAddScore(1, 10, Vector3.zero);
			Assert.Equal("10", Game.Text("Team2ScoreText"));
			Assert.Equal(130, GameplayManager.iPlayerExperience);
		}
	}

	[Fact]
	public void ChatReachesTheTickerAndARenameTheRankings()
	{
		using (Game g = new Game())
		{
			g.EnterLevel();
			Game.Tap("GameplayManager", "OnChatButtonPressed", "hello team");
			Transform hChat = GameObject.Find("ChatManager").transform;
			// Searches the ticker's child texts for the line carrying the default name Guest.
			Assert.True(g.RunUntil(() => System.Linq.Enumerable.Any(System.Linq.Enumerable.Cast<Transform>(hChat), t => t.GetComponent<UnityEngine.UI.Text>() != null && t.GetComponent<UnityEngine.UI.Text>().text.Contains("Guest</color>:  hello team")), 3.0f));
			Game.Tap("GameplayManager", "OnChangeName", "Rambo");
			Game.Tap("GameplayManager", "OnVoteButtonPressed", "6");
			using (UdpClient hAnn = StartTests.Join(2, "Ann", 1))
			{
				string sRankings = null;
				// Ann asks for the rankings each frame. If Rambo never shows up, the last reply
				// becomes the assert's message.
				Assert.True(g.RunUntil(() => { Send(hAnn, "11"); return (sRankings = Game.Last(hAnn, "11;") ?? sRankings) != null && sRankings.Contains("Rambo,0"); }, 3.0f), sRankings);
			}
			Assert.Equal("Rambo", PlayerPrefs.GetString("player_name"));
		}
	}

	[Fact]
	public void AWonRoundEndsWithItsSoundAchievementsAnAdAndTheNextLevel()
	{
		using (Game g = new Game(iTurns: 10))
		{
			g.EnterLevel();
			// Fires only once the text reports five of the 10 turns left.
			Assert.True(g.RunUntil(() => Game.Text("TurnsLeftText").StartsWith("5 "), 20.0f));
			int iLevel = Application.loadedLevel;
			Game.Tap("GameplayManager", "OnVoteButtonPressed", "4");
			Assert.True(g.WaitFor("Sound: democracy_win"));
			Assert.True(g.Logged("Chartboost interstitial shown"));
			Assert.Equal(1, PlayerPrefs.GetInt("AVM.RoundsWonCount"));
			Assert.Equal(1, PlayerPrefs.GetInt("AVM.FinishedFirstCount"));
			Assert.Equal(0, PlayerPrefs.GetInt("AVM.PacifistCount"));
			Assert.True(g.RunUntil(() => Application.loadedLevel == iLevel + 1, 5.0f));
			// An exactly matching second Authenticated! shows that the game connected again in the
			// next level.
			Assert.True(g.RunUntil(() => g.log.FindAll(s => s == "Authenticated!").Count == 2, 5.0f));
		}
	}

	[Fact]
	public void APacifistRoundWithoutWinnerCountsOnlyThePacifist()
	{
		using (Game g = new Game(iTurns: 10))
		{
			g.EnterLevel();
			Assert.True(g.RunUntil(() => Game.Text("TurnsLeftText").StartsWith("5 "), 20.0f));
			string sLevel = Application.loadedLevelName;
			Game.Tap("GameplayManager", "OnVoteButtonPressed", "2");
			Assert.True(g.RunUntil(() => Application.loadedLevelName != sLevel, 10.0f));
			// Once the level has changed, the pacifist counter has risen while the win counter has
			// not.
			Assert.Equal(1, PlayerPrefs.GetInt("AVM.PacifistCount"));
			Assert.Equal(0, PlayerPrefs.GetInt("AVM.RoundsWonCount"));
			// This is a substring match, so a win sound for either side would fail the test.
			Assert.False(g.Logged("_win"));
		}
	}

	[Fact]
	public void ALostServerSendsThePlayerBackToTheMenu()
	{
		using (Game g = new Game())
		{
			g.EnterLevel();
			g.StopServer();
			// The alert may take up to 20 simulated seconds after the server stops; dismissing it
			// returns the player to Menu.
			Assert.True(g.RunUntil(() => Game.Text("MainText") == "Connection to the game server lost!", 20.0f));
			Game.Tap("PopAlert(Clone)", "ButtonPressed");
			Assert.True(g.RunUntil(() => Application.loadedLevelName == "Menu", 2.0f));
		}
	}
}
