/*
 * Runs one match on a level scene: it finds the bar, chat, rank group and numbered brick walls,
 * spawns both tanks from resources, and holds the scores, wall states and turn data that
 * NetworkManager calls update. Orders for both tanks arrive once per turn through OnTankOrders,
 * while this player's votes and chat go out through NetworkManager. A client named moderator
 * reports the level state half a turn later; the others apply it in OnSetLevel. When no turns are
 * left the round ends with sounds, achievements and an ad, the moderator requests the next level,
 * and stats and rankings are fetched again.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GameplayManager : MonoBehaviour
{
	private static GameplayManager _instance;
	public static GameplayManager instance { get { return _instance; } }

	/// <summary>
	/// Static, so it outlives scene loads; MenuInterface reads and writes it as well.
	/// </summary>
	public static int iPlayerExperience;

	/// <summary>
	/// Also static, starting at 1: OnRoundEnd adds one and OnSetLevel overwrites it with the value
	/// the moderator sent.
	/// </summary>
	private static int iRound = 1;

	private int iTeam;
	private int iLevel;
	private int iTurn;
	private int iSeconds;
	private int iRank;
	private int iRoundScore;
	/// <summary>
	/// Scores and tanks are indexed by team, 1 or 2; index 0 stays unused.
	/// </summary>
	private int[] iScores;
	private bool bModerator;
	private bool bVoted;
	private bool bFired;
	private string sBestVoter;
	private string sLastBalloon;

	private TankController[] hTanks;
	private List<BrickWall> hBricks;
	/// <summary>
	/// Holds 1 while wall "Bricks" + i stands and 0 once destroyed, index 0 unused; the matching
	/// wall is hBricks[i - 1], because that list starts at 0.
	/// </summary>
	private int[] iBricks;
	private Bar hBar;
	private ChatManager hChatManager;
	private GameObject hRankGroup;

	/// <summary>
	/// Indexed by order number, the same codes OnTankOrder uses: 0 to 3 move, 4 fires, 5 fires a
	/// rocket, 6 waits.
	/// </summary>
	private string[] sOrderNames = { "left", "right", "up", "down", "fire!", "rocket!", "wait" };

	void Awake()
	{
		_instance = this;
	}

	void Start()
	{
		iTeam = GetTeam();
		// The level number is whatever follows the fifth character of the scene name: "Level03"
		// gives 3; a name in another form makes int.Parse throw.
		iLevel = int.Parse(Application.loadedLevelName.Substring(5));
		iScores = new int[3];
		hTanks = new TankController[3];
		sBestVoter = string.Empty;
		sLastBalloon = string.Empty;

		hBar = GameObject.Find("Bar").GetComponent<Bar>();
		hChatManager = GameObject.Find("ChatManager").GetComponent<ChatManager>();
		hRankGroup = GameObject.Find("RankGroup");

		hBricks = new List<BrickWall>();
		// Counts walls from Bricks1 upward and stops at the first missing number, so a gap hides
		// every later wall.
		for (int i = 1; GameObject.Find("Bricks" + i) != null; i++)
		{
			hBricks.Add(GameObject.Find("Bricks" + i).GetComponent<BrickWall>());
		}
		iBricks = new int[hBricks.Count + 1];
		for (int i = 1; i < iBricks.Length; i++) { iBricks[i] = 1; }

		OnRefreshRank(false);
		OnRefreshScores();

		StartCoroutine(OnSpawnTank(1, 0.0f));
		StartCoroutine(OnSpawnTank(2, 0.0f));
		StartCoroutine(OnSetBarTeam());

		SoundManager.instance.PlayGameAmbient();
		Achievements.instance.OnMapPlayed(iLevel);
		NetworkManager.instance.OnConnectToLevel();
	}

	public int GetTeam()
	{
		return PlayerPrefs.GetInt("team");
	}

	public int GetPlayerRank()
	{
		return GetRank(iPlayerExperience);
	}

	public static int GetRank(int iExperience)
	{
		// The division is integer and happens first: 1000 experience gives 8, square root 2.83,
		// rank 2; anything under 240 clamps to rank 1, and rank 50 is reached at 300000.
		return (int)Mathf.Clamp(Mathf.Floor(Mathf.Sqrt(iExperience / 120)), 1.0f, 50.0f);
	}

	// Bar and tanks start before us or after us, so wait a frame for them
	IEnumerator OnSetBarTeam()
	{
		yield return null;
		hBar.OnSetTeam(iTeam);
	}

	IEnumerator OnSpawnTank(int iTank, float fDelay)
	{
		yield return new WaitForSeconds(fDelay);

		Transform hSpawn = GameObject.Find("Tank" + iTank + "Spawn").transform;
		GameObject hTank = (GameObject)Instantiate(Resources.Load("Tank" + iTank, typeof(GameObject)));
		hTank.transform.position = hSpawn.position;
		hTanks[iTank] = hTank.GetComponent<TankController>();
		// Waiting one frame lets the new tank's own Start run before it is given its side and
		// transform.
		yield return null;

		hTanks[iTank].OnSetEnemy(iTank != iTeam);
		// Spawn position and angle are rounded to whole numbers, the same form GetTankTransform
		// reports.
		hTanks[iTank].OnSetTransform(Mathf.RoundToInt(hSpawn.position.x), Mathf.RoundToInt(hSpawn.position.z), Mathf.RoundToInt(hSpawn.eulerAngles.y), true);
		hTanks[iTank].OnSpawn();
	}

	/************************************ turns ***********************************************/
	public void OnSetTurn(int iNewTurn, int iNewSeconds, int iPlayers1, int iPlayers2, int iTurnsLeft)
	{
		iTurn = iNewTurn;
		iSeconds = iNewSeconds;
		// Cleared each turn so that a best vote repeating last turn's text still gets a balloon.
		sLastBalloon = string.Empty;

		SetText("TurnText", iSeconds + " s");
		SetText("TurnsLeftText", iTurnsLeft + " turns left");
		SetText("Team1PlayersText", iPlayers1 + (iPlayers1 == 1 ? " player" : " players"));
		SetText("Team2PlayersText", iPlayers2 + (iPlayers2 == 1 ? " player" : " players"));

		// The round ends only on the turn whose count of turns left is exactly zero.
		if (iTurnsLeft == 0)
		{
			StartCoroutine(OnRoundEnd());
		}
	}

	public void OnSetModerator(int iModerator)
	{
		bModerator = (iModerator == 1);
		if (bModerator)
		{
			StartCoroutine(OnSendEnvironment());
		}
	}

	// report the level once this turn's orders have played out
	IEnumerator OnSendEnvironment()
	{
		// Half the turn's seconds: with a 10 s turn the state is sent after 5 s.
		yield return new WaitForSeconds(iSeconds * 0.5f);

		int[] iTank1 = GetTankTransform(1);
		int[] iTank2 = GetTankTransform(2);
		string sBricks = string.Empty;
		for (int i = 1; i < iBricks.Length; i++) { sBricks += iBricks[i]; }

		// Slash-separated groups: tank positions, then scores and angles, then one digit per wall,
		// then level and round, as in "3,4,7,8/10,20,90,270/101/2,1".
		string sEnvironment = iTank1[0] + "," + iTank1[1] + "," + iTank2[0] + "," + iTank2[1] + "/" +
		                      iScores[1] + "," + iScores[2] + "," + iTank1[2] + "," + iTank2[2] + "/" +
		                      sBricks + "/" + iLevel + "," + iRound;
		NetworkManager.instance.OnSendEnvironment(iTurn, sEnvironment);
	}

	int[] GetTankTransform(int iTank)
	{
		// A tank that is not spawned, for example while waiting to respawn, is reported at its
		// spawn point.
		if (hTanks[iTank] != null)
		{
			return hTanks[iTank].OnGetTransform();
		}
		Transform hSpawn = GameObject.Find("Tank" + iTank + "Spawn").transform;
		return new int[] { Mathf.RoundToInt(hSpawn.position.x), Mathf.RoundToInt(hSpawn.position.z), Mathf.RoundToInt(hSpawn.eulerAngles.y) };
	}

	public void OnSetLevel(int iX1, int iZ1, int iX2, int iZ2, int iScore1, int iScore2, int iRotation1, int iRotation2, int[] iFlags, int iNewLevel, int iNewRound)
	{
		// The moderator is the one that sent this state, so it keeps its own.
		if (bModerator)
		{
			return;
		}

		iRound = iNewRound;

		if (hTanks[1] != null) { hTanks[1].OnSetTransform(iX1, iZ1, iRotation1, false); }
		if (hTanks[2] != null) { hTanks[2].OnSetTransform(iX2, iZ2, iRotation2, false); }

		// Stops at whichever runs out first, walls or flags; walls are shown or hidden only when
		// their state changes.
		for (int i = 1; i < iBricks.Length && i <= iFlags.Length; i++)
		{
			if (iFlags[i - 1] == 0 && iBricks[i] == 1) { hBricks[i - 1].OnHide(); }
			if (iFlags[i - 1] == 1 && iBricks[i] == 0) { hBricks[i - 1].OnShow(); }
			iBricks[i] = iFlags[i - 1];
		}

		if (iScores[1] != iScore1 || iScores[2] != iScore2)
		{
			iScores[1] = iScore1;
			iScores[2] = iScore2;
			OnRefreshScores();
		}
	}

	public void OnTankOrders(int iOrder1, int iOrder2)
	{
		OnTankOrder(1, iOrder1);
		OnTankOrder(2, iOrder2);
	}

	void OnTankOrder(int iTank, int iOrder)
	{
		if (hTanks[iTank] == null)
		{
			return;
		}

		// Codes 0 to 3 are moves and go straight to the tank; the two fire orders go by message;
		// 6, wait, moves nothing.
		if (iOrder < 4)
		{
			hTanks[iTank].OnMoveOrder(iOrder);
		}
		else if (iOrder == 4)
		{
			hTanks[iTank].gameObject.SendMessage("OnFireOrder");
		}
		else if (iOrder == 5)
		{
			hTanks[iTank].gameObject.SendMessage("OnFireRocketOrder");
		}

		// Only orders for the player's own tank play a sound, wait excepted, and a shot adds a
		// reload sound one second later.
		if (iTank == iTeam && iOrder != 6)
		{
			SoundManager.instance.PlayOrder();
			if (iOrder == 4 || iOrder == 5)
			{
				StartCoroutine(OnReload(iOrder));
			}
		}
	}

	IEnumerator OnReload(int iOrder)
	{
		yield return new WaitForSeconds(1.0f);

		if (iOrder == 4)
		{
			SoundManager.instance.PlayNormalReload();
		}
		else
		{
			SoundManager.instance.PlayRocketReload();
		}
	}

	/************************************ votes ***********************************************/
	public void OnVoteButtonPressed(int iOrder)
	{
		// These two flags decide the pacifist achievement at round end: voted at least once but
		// never for a shot.
		bVoted = true;
		if (iOrder == 4 || iOrder == 5)
		{
			bFired = true;
		}
		NetworkManager.instance.OnSendOrder(iTeam, iTurn, iOrder, GetPlayerRank(), iRoundScore);
	}

	public void OnRefreshVotes(int iTank, int iVotes0, int iVotes1, int iVotes2, int iVotes3, int iVotes4, int iVotes5, int iVotes6)
	{
		if (iTank == iTeam)
		{
			// Counts are shown only for the player's own team, in Vote0Text to Vote6Text.
			int[] iVotes = { iVotes0, iVotes1, iVotes2, iVotes3, iVotes4, iVotes5, iVotes6 };
			for (int i = 0; i < 7; i++)
			{
				SetText("Vote" + i + "Text", iVotes[i].ToString());
			}
		}
	}

	public void OnBestVote(int iVoterRank, string sVoterName, int iOrder)
	{
		sBestVoter = sVoterName;

		// An order outside 0 to 6 makes this lookup throw; the same text twice in a row launches
		// only one balloon.
		string sText = sVoterName + ": " + sOrderNames[iOrder];
		if (sText != sLastBalloon)
		{
			sLastBalloon = sText;
			OnLaunchBalloon(iTeam, sText);
		}
	}

	void OnLaunchBalloon(int iTank, string sText)
	{
		TankController hTank = hTanks[iTank];
		// No balloon over a missing tank, or over an enemy tank hidden in grass.
		if (hTank == null || (iTank != iTeam && hTank.IsInGrass()))
		{
			return;
		}

		GameObject hBalloon = (GameObject)Instantiate(Resources.Load("PopBalloon", typeof(GameObject)));
		hBalloon.GetComponent<PopBalloon>().OnLaunch(0, iTank, hTank.gameObject, 0.0f, sText, 1.0f, 2.0f, 1.0f, 0.0f);
	}

	/************************************ chat ************************************************/
	public void OnChatButtonPressed(string sMessage)
	{
		NetworkManager.instance.OnChat(iTeam, GetPlayerRank(), PlayerPrefs.GetString("player_name"), sMessage);
	}

	public void OnReceiveChat(string sMessage)
	{
		hChatManager.OnReceiveChat(sMessage);
	}

	public void OnChangeName(string sName)
	{
		PlayerPrefs.SetString("player_name", sName);
		PlayerPrefs.Save();
		NetworkManager.instance.OnChangeName(sName);
	}

	/************************************ score ***********************************************/
	public void OnAddScore(int iHitTeam, int iScore, Vector3 vPosition)
	{
		// Teams are 1 and 2, so a hit on team 1 scores for team 2 and the reverse.
		int iScoringTeam = 3 - iHitTeam;
		iScores[iScoringTeam] += iScore;
		OnRefreshScores();

		if (iScoringTeam == iTeam)
		{
			iRoundScore += iScore;
			// Experience grows here, but the rank text and saving wait for OnRefreshRank.
			iPlayerExperience += iScore;

			GameObject hExperience = (GameObject)Instantiate(Resources.Load("PopExperience", typeof(GameObject)));
			hExperience.transform.SetParent(GameObject.Find("InterfaceBalloonsGroup").transform, false);
			hExperience.GetComponent<PopExperience>().OnLaunch(iScore, vPosition, hRankGroup.transform.position, 1.0f, 1.0f, 1);
		}

		// Launches a balloon with empty text over the scoring team's tank.
		OnLaunchBalloon(iScoringTeam, string.Empty);
	}

	void OnRefreshScores()
	{
		SetText("Team1ScoreText", iScores[1].ToString());
		SetText("Team2ScoreText", iScores[2].ToString());
		// Skipped while both scores are zero to avoid dividing by zero; the bar shows team 1's
		// share, so 30 to 10 gives 0.75.
		if (iScores[1] + iScores[2] > 0)
		{
			hBar.SetValue((float)iScores[1] / (iScores[1] + iScores[2]));
		}
	}

	public void OnRefreshRank(bool bGained)
	{
		int iNewRank = GetPlayerRank();
		SetText("RankText", "rank " + iNewRank);
		SetText("ExperienceText", iPlayerExperience + " EXP");

		// Only a gain saves experience and plays sounds; the level-up check compares with the rank
		// from the last call, and Start's call with false sets that rank silently.
		if (bGained)
		{
			PlayerPrefs.SetInt("player_experience", iPlayerExperience);
			Preloader.AcceptManager();
			SoundManager.instance.PlayGainEXP();
			if (iNewRank > iRank)
			{
				SoundManager.instance.PlayLevelUp(0.3f);
				Achievements.instance.OnLevelAchieved(iNewRank);
			}
		}
		iRank = iNewRank;
	}

	public void OnTankDestroyed(int iTank)
	{
		if (iTank != iTeam)
		{
			Achievements.instance.OnTankDestroyed();
		}
		StartCoroutine(OnSpawnTank(iTank, 3.0f));
	}

	public void OnBrickDestroyed(int iID)
	{
		// The id is the wall's 1-based number, the same index iBricks uses.
		iBricks[iID] = 0;
		Achievements.instance.OnPlatformScored();
	}

	/************************************ round end *******************************************/
	IEnumerator OnRoundEnd()
	{
		int iWinner = 0;
		if (iScores[1] > iScores[2]) { iWinner = 1; }
		// A tie leaves 0, so neither win sound plays.
		if (iScores[2] > iScores[1]) { iWinner = 2; }

		if (iWinner == 1) { SoundManager.instance.PlayDemocracyWin(); }
		if (iWinner == 2) { SoundManager.instance.PlayFreedomWin(); }

		if (iWinner == iTeam) { Achievements.instance.OnRoundWon(); }
		if (sBestVoter == PlayerPrefs.GetString("player_name")) { Achievements.instance.OnFinishedFirst(); }
		if (bVoted && !bFired) { Achievements.instance.OnFinishedAsPacifist(); }

		Ads hAds = GameObject.Find("Ads").GetComponent<Ads>();
		// Chartboost is shown when it has an ad ready, AdMob otherwise, and the same network is
		// asked for the next ad right after.
		if (hAds.IsChartboostPrepared())
		{
			hAds.OnShowChartboost();
			hAds.OnPrepareChartboost();
		}
		else
		{
			hAds.OnShowAdmob();
			hAds.OnPrepareAdmob();
		}

		iRound++;

		// the moderator of this last turn is known a frame later
		yield return null;
		if (bModerator)
		{
			// Levels cycle from 1 to 6: level 3 asks for 4, level 6 for 1.
			NetworkManager.instance.OnResetLevel(iLevel % 6 + 1);
		}

		yield return new WaitForSeconds(2.0f);
		NetworkManager.instance.OnGetGameInfo();
		NetworkManager.instance.OnGetRankings();
	}

	public void OnSetLevelNumber(int iNewLevel)
	{
		// Builds names like "Level04" for 4, and loads only when that scene is not already open.
		if (Application.loadedLevelName != "Level0" + iNewLevel)
		{
			Application.LoadLevel("Level0" + iNewLevel);
		}
	}

	public void SetStats(int iVictories1, int iVictories2, int iNewLevel, int iGames)
	{
		hChatManager.SetStats(iVictories1, iVictories2, iGames);
		SetText("StatsText", "democracy " + iVictories1 + " - " + iVictories2 + " freedom, " + iGames + " games");
	}

	public void SetRankings(int iGlobalCount, int iDayCount, string[,] sGlobalRankings, string[,] sDayRankings)
	{
		SetText("GlobalRankingsText", GetRankingsText("all time", iGlobalCount, sGlobalRankings));
		SetText("DayRankingsText", GetRankingsText("today", iDayCount, sDayRankings));
	}

	string GetRankingsText(string sTitle, int iCount, string[,] sRankings)
	{
		string sText = sTitle + " (" + iCount + " players)";
		// One line per row, numbered from 1, with the row's first and second columns.
		for (int i = 0; i < sRankings.GetLength(0); i++)
		{
			sText += "\n" + (i + 1) + ". " + sRankings[i, 0] + " " + sRankings[i, 1];
		}
		return sText;
	}

	public void OnGameDisconnected()
	{
		NetworkManager.instance.OnDisconnect();
		SoundManager.instance.StopGameAmbient();
		Application.LoadLevel("Menu");
	}

	void SetText(string sName, string sText)
	{
		// A name that finds no active object makes this throw.
		GameObject.Find(sName).GetComponent<Text>().text = sText;
	}
}
