/*
 * Keeps the player's achievement progress in PlayerPrefs and announces unlocks. A single
 * persistent instance loads every unlock flag and counter at Start. Gameplay code then calls the
 * matching On... event method. The method raises a counter, and when the counter lands exactly on
 * a threshold that is still locked, it writes the flag and passes the same key to
 * OnAchievementUnlocked. That method reads the popup content from the menu entry whose object name
 * equals the key, schedules a balloon behind any still pending, and refreshes the menu list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class Achievements : MonoBehaviour { 

	/// <summary>
	/// Set in Start from whichever Achievements object the scene holds, so the instance property
	/// returns null until that Start has run.
	/// </summary>
	private static Achievements _instance;

    /// <summary>
    /// Each dictionary maps a threshold (a level, a count or a map number) to whether it is
    /// unlocked. Only its keys can trigger an unlock, and key n pairs with the PlayerPrefs key
    /// built from n, e.g. 20 with "AVM.20Tank".
    /// </summary>
    Dictionary<int, bool> levelsAchieved;
    Dictionary<int, bool> tanksDestroyed;
    Dictionary<int, bool> roundsWon;
    Dictionary<int, bool> platformsScored;
    Dictionary<int, bool> finishedFirst;
    Dictionary<int, bool> mapsPlayed;

    /// <summary>
    /// Running totals loaded from PlayerPrefs and written back by the matching handler, so they
    /// survive restarts; thresholds are compared against them after incrementing.
    /// </summary>
    private int tanksDestroyedCount;
    private int roundsWonCount;
    private int platformsScoredCount;
    private int finishedFirstCount;
    private int pacifistCount;
    private int mapsPlayedCount;

    /// <summary>
    /// Number of balloons scheduled but not yet fading out. It multiplies the 3 s delay of the next
    /// popup so popups queue instead of overlapping, and it is not persisted and resets to zero in
    /// Start.
    /// </summary>
    private int achievementsCount;

    public static Achievements instance
    {
        get
        {
            return _instance;
        }
    }

    // Use this for initialization
    void Start () {
		// Registers this scene's instance and keeps its object alive across scene loads.
		_instance = FindObjectOfType(typeof(Achievements)) as Achievements;
		DontDestroyOnLoad(_instance.gameObject);

        ConstructData();
        
        achievementsCount = 0;
    }

    // Construct all achievements data
    void ConstructData()
    {
        // Level achievements
        levelsAchieved = new Dictionary<int, bool>();
        // A flag defaults to 0 (locked) when its key was never written; Convert.ToBoolean turns
        // any nonzero int into true.
        levelsAchieved.Add(2, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.2Level", 0)));
        levelsAchieved.Add(5, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.5Level", 0)));
        levelsAchieved.Add(10, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.10Level", 0)));
        levelsAchieved.Add(25, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.25Level", 0)));
        levelsAchieved.Add(50, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.50Level", 0)));
        
        // Tank destroy achievements
        tanksDestroyedCount = PlayerPrefs.GetInt("AVM.TankCount", 0);
        tanksDestroyed = new Dictionary<int, bool>();
        tanksDestroyed.Add(1, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.1Tank", 0)));
        tanksDestroyed.Add(5, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.5Tank", 0)));
        tanksDestroyed.Add(20, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.20Tank", 0)));
        tanksDestroyed.Add(50, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.50Tank", 0)));
        tanksDestroyed.Add(100, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.100Tank", 0)));
        tanksDestroyed.Add(200, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.200Tank", 0)));
        tanksDestroyed.Add(500, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.500Tank", 0)));

        // Rounds won achievements
        roundsWonCount = PlayerPrefs.GetInt("AVM.RoundsWonCount", 0);
        roundsWon = new Dictionary<int, bool>();
        roundsWon.Add(5, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.5RoundsWon", 0)));
        roundsWon.Add(10, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.10RoundsWon", 0)));
        roundsWon.Add(50, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.50RoundsWon", 0)));
        roundsWon.Add(100, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.100RoundsWon", 0)));

        // Platform scored achievements
        platformsScoredCount = PlayerPrefs.GetInt("AVM.PlatformsScoredCount", 0);
        platformsScored = new Dictionary<int, bool>();
        platformsScored.Add(10, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.10PlatformsScored", 0)));
        platformsScored.Add(25, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.25PlatformsScored", 0)));
        platformsScored.Add(50, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.50PlatformsScored", 0)));

        // Finished first achievements
        finishedFirstCount = PlayerPrefs.GetInt("AVM.FinishedFirstCount", 0);
        finishedFirst = new Dictionary<int, bool>();
        finishedFirst.Add(10, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.10FinishedFirst", 0)));
        finishedFirst.Add(25, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.25FinishedFirst", 0)));

        // Pacifist achievements
        pacifistCount = PlayerPrefs.GetInt("AVM.PacifistCount", 0);

        // Maps played achievements
        mapsPlayedCount = PlayerPrefs.GetInt("AVM.MapsPlayedCount", 0);
        mapsPlayed = new Dictionary<int, bool>();
        // Map numbers 1 to 6; mapsPlayedCount counts how many distinct ones are set, and reaching
        // 6 unlocks the separate Globetrekker entry.
        mapsPlayed.Add(1, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.1MapPlayed", 0)));
        mapsPlayed.Add(2, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.2MapPlayed", 0)));
        mapsPlayed.Add(3, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.3MapPlayed", 0)));
        mapsPlayed.Add(4, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.4MapPlayed", 0)));
        mapsPlayed.Add(5, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.5MapPlayed", 0)));
        mapsPlayed.Add(6, Convert.ToBoolean(PlayerPrefs.GetInt("AVM.6MapPlayed", 0)));
    }

    // Refresh achievements menu
    public void OnRefreshList()
    {
        // The menu entries are this object's children, and each child's name doubles as its
        // PlayerPrefs key. An unlocked entry has its "Unlocker" child hidden. GameObject.Find only
        // sees active objects, so the menu content must be present and active.
        GameObject scrollContent = GameObject.Find("AchievementsScrollContent");
        for (int i = 0; i < scrollContent.transform.childCount; i++)
        {
            Transform achievement = scrollContent.transform.GetChild(i);
            bool unlocked = Convert.ToBoolean(PlayerPrefs.GetInt(achievement.name, 0));
            if (unlocked)
            {
                achievement.transform.Find("Unlocker").gameObject.SetActive(false);
            }
        }
    }

    // Achievement on unlocked
    public void OnAchievementUnlocked(string achievementName)
    {
        // achievementName must equal the name of an active menu entry, because that entry's Title,
        // Description and Cup children supply the popup's text and colour.
        GameObject achievement = GameObject.Find(achievementName);
        string title = achievement.transform.Find("Title").GetComponent<Text>().text;
        string desc = achievement.transform.Find("Description").GetComponent<Text>().text;
        Color cupColor = achievement.transform.Find("Cup").GetComponent<Image>().color;
        // The delay is 3 s per balloon still pending: with two counted, the new one waits 6 s. The
        // count is raised only after scheduling, so an unlock with nothing pending shows at once.
        StartCoroutine(OnAchievementBallooonCreate(3f * achievementsCount, title, desc, cupColor));
        OnRefreshList();
        // Writes to disk the flag and counters the caller has just set.
        PlayerPrefs.Save();

        achievementsCount++;
    }

    // Achievements create achievements ballooon
    IEnumerator OnAchievementBallooonCreate(float delay, string title, string desc, Color cupColor)
    {
        yield return new WaitForSeconds(delay);
        GameObject achievementsBalloon = (GameObject)Instantiate(Resources.Load("AchievementsBalloon", typeof(GameObject)));
        // Scene index 1 parents the balloon to the menu canvas; any other scene uses the loading
        // canvas.
        if (Application.loadedLevel == 1)
            achievementsBalloon.transform.SetParent(GameObject.Find("MenuCanvas").transform, false);
        else
            achievementsBalloon.transform.SetParent(GameObject.Find("LoadingCanvas").transform, false);
        achievementsBalloon.GetComponent<AchievementsBalloon>().OnSetAchievement(title, desc, cupColor);
        SoundManager.instance.PlayAchievement();
    }

    /// <summary>
    /// Called by each balloon as it starts fading out; the guard keeps the stagger count from going
    /// negative.
    /// </summary>
    public void OnAchievementBalloonDestroyed()
    {
        if (achievementsCount > 0)
            achievementsCount--;
    }
    
    // Called when tank destroyed to check for achievements
    public void OnTankDestroyed()
    {
        // Example: with 4 stored, the fifth kill makes the count 5, which is a key still false, so
        // "AVM.5Tank" is set and announced. A sixth kill matches no key, so only the total is
        // saved.
        tanksDestroyedCount++;
        if (tanksDestroyed.ContainsKey(tanksDestroyedCount))
        {
            if (!tanksDestroyed[tanksDestroyedCount])
            {
                tanksDestroyed[tanksDestroyedCount] = true;
                PlayerPrefs.SetInt("AVM." + tanksDestroyedCount + "Tank", 1);
                OnAchievementUnlocked("AVM." + tanksDestroyedCount + "Tank");
            }
        }
        PlayerPrefs.SetInt("AVM.TankCount", tanksDestroyedCount);
    }

    // Called when levelup to check for achievements
    public void OnLevelAchieved(int level)
    {
        // Only exact level keys unlock, so a jump from level 4 straight to 6 does not unlock the
        // level 5 entry here.
        if (levelsAchieved.ContainsKey(level))
        {
            if (!levelsAchieved[level])
            {
                levelsAchieved[level] = true;
                PlayerPrefs.SetInt("AVM." + level + "Level", 1);
                OnAchievementUnlocked("AVM." + level + "Level");
            }
        }
    }

    // Called when the players won a round to save and check for achievements
    public void OnRoundWon()
    {
        roundsWonCount++;
        if (roundsWon.ContainsKey(roundsWonCount))
        {
            if (!roundsWon[roundsWonCount])
            {
                roundsWon[roundsWonCount] = true;
                PlayerPrefs.SetInt("AVM." + roundsWonCount + "RoundsWon", 1);
                OnAchievementUnlocked("AVM." + roundsWonCount + "RoundsWon");
            }
        }
        PlayerPrefs.SetInt("AVM.RoundsWonCount", roundsWonCount);
    }

    // Called when platform scored to check for achievements
    public void OnPlatformScored()
    {
        platformsScoredCount++;
        if (platformsScored.ContainsKey(platformsScoredCount))
        {
            if (!platformsScored[platformsScoredCount])
            {
                platformsScored[platformsScoredCount] = true;
                PlayerPrefs.SetInt("AVM." + platformsScoredCount + "PlatformsScored", 1);
                OnAchievementUnlocked("AVM." + platformsScoredCount + "PlatformsScored");
            }
        }
        PlayerPrefs.SetInt("AVM.PlatformsScoredCount", platformsScoredCount);
    }

    // Called when finished first to check for achievements
    public void OnFinishedFirst()
    {
        finishedFirstCount++;
        if (finishedFirst.ContainsKey(finishedFirstCount))
        {
            if (!finishedFirst[finishedFirstCount])
            {
                finishedFirst[finishedFirstCount] = true;
                PlayerPrefs.SetInt("AVM." + finishedFirstCount + "FinishedFirst", 1);
                OnAchievementUnlocked("AVM." + finishedFirstCount + "FinishedFirst");
            }
        }
        PlayerPrefs.SetInt("AVM.FinishedFirstCount", finishedFirstCount);
    }

    // Called when the player finishes a game as a pacifist
    public void OnFinishedAsPacifist()
    {
        // The count stops at 3: the third call unlocks the pacifist entry, and later calls change
        // nothing, so this unlock can fire only once.
        if (pacifistCount < 3)
        {
            pacifistCount++;
            if (pacifistCount == 3)
            {
                PlayerPrefs.SetInt("AVM.PacifistUnlocked", 1);
                OnAchievementUnlocked("AVM.PacifistUnlocked");
            }
            PlayerPrefs.SetInt("AVM.PacifistCount", pacifistCount);
        }
    }

    // Called when a map has been played
    public void OnMapPlayed(int nMap)
    {
        // Replaying a map already set, or a number outside 1 to 6, leaves the count unchanged, so
        // the count advances only on first plays of distinct maps.
        if (mapsPlayed.ContainsKey(nMap))
        {
            if (!mapsPlayed[nMap])
            {
                mapsPlayed[nMap] = true;
                PlayerPrefs.SetInt("AVM." + nMap + "MapPlayed", 1);
                mapsPlayedCount++;
                PlayerPrefs.SetInt("AVM.MapsPlayedCount", mapsPlayedCount);
                if (mapsPlayedCount == 6)
                {
                    PlayerPrefs.SetInt("AVM.GlobetrekkerUnlocked", 1);
                    OnAchievementUnlocked("AVM.GlobetrekkerUnlocked");
                }
            }
        }
    }
}
