/*
 * Drives the menu scene's interface: the status bar shows the stored name with the rank and
 * experience from GameplayManager's shared counter, StatsGroup shows server stats and rankings,
 * and the menu panel slides in and out with iTween. Bought experience packs are added to that
 * counter, saved to preferences and shown again.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

public class MenuInterface : MonoBehaviour
{
	private GameObject hMenuPanel;

	void Start()
	{
		// Transform.Find searches by path and also finds inactive children, so the panel can start
		// hidden.
		hMenuPanel = transform.Find("MenuPanel").gameObject;

		OnRefreshPlayerData(GameplayManager.GetRank(GameplayManager.iPlayerExperience));
	}

	private void SetText(string sPath, string sText)
	{
		transform.Find(sPath).GetComponent<Text>().text = sText;
	}

	public void SetStats(int victories_1, int victories_2, int level, int games, int online)
	{
		SetText("StatsGroup/DemocracyVictoriesText", victories_1 + " victories");
		SetText("StatsGroup/FreedomVictoriesText", victories_2 + " victories");
		SetText("StatsGroup/LevelText", "Level " + level);
		SetText("StatsGroup/GamesText", games + " games played");
		SetText("StatsGroup/OnlineText", online + " players online");
	}

	public void SetRankings(int global_count, int day_count, string[,] global, string[,] day)
	{
		string sGlobal = "All time (" + global_count + " players)";
		string sDay = "Today (" + day_count + " players)";
		// Each table needs at least four rows, or indexing throws, unlike the level scene's
		// version, which prints however many rows arrive.
		for (int i = 0; i < 4; i++)
		{
			sGlobal += "\n" + (i + 1) + ". " + global[i, 0] + " " + global[i, 1];
			sDay += "\n" + (i + 1) + ". " + day[i, 0] + " " + day[i, 1];
		}
		SetText("StatsGroup/GlobalRankingsText", sGlobal);
		SetText("StatsGroup/DayRankingsText", sDay);
	}

	public void OnRefreshPlayerData(int rank)
	{
		SetText("StatusBar/PlayerNameText", PlayerPrefs.GetString("player_name"));
		SetText("StatusBar/PlayerRankText", "Rank " + rank);
		SetText("StatusBar/PlayerExpText", GameplayManager.iPlayerExperience + " EXP");
	}

	public void OnOpenMenuButtonPressed()
	{
		hMenuPanel.SetActive(true);
		// The panel is activated first, then slides to the local origin after 0.2 s, taking 0.3 s.
		iTween.MoveTo(hMenuPanel, iTween.Hash("delay", 0.2f, "islocal", true, "position", new Vector3(0.0f, 0.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.3f));

		SoundManager.instance.PlaySlide1();
		Achievements.instance.OnRefreshList();
	}

	public void OnCloseMenuButtonPressed()
	{
		// It slides out to x = -1400 and is deactivated only when the tween completes and calls
		// OnMenuPanelClosed, so it stays visible while moving.
		iTween.MoveTo(hMenuPanel, iTween.Hash("islocal", true, "position", new Vector3(-1400.0f, 0.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.3f, "oncompletetarget", gameObject, "oncomplete", "OnMenuPanelClosed"));

		SoundManager.instance.PlaySlide2();
		GameObject.Find("Menu").SendMessage("CloseMenuButtonPressed");
	}

	private void OnMenuPanelClosed()
	{
		hMenuPanel.SetActive(false);
	}

	public void OnExpPackReceived(string itemId)
	{
		// An unknown item id leaves the amount at 0, yet the clamp, save and thanks message still
		// run.
		VirtualCurrencyPack[] hPacks = { StoreAssets.TEN_K_PACK, StoreAssets.THIRTYFIVE_K_PACK, StoreAssets.ONEFIFTY_K_PACK };
		int iAmount = 0;
		for (int i = 0; i < hPacks.Length; i++)
		{
			if (hPacks[i].ItemId == itemId)
			{
				iAmount = hPacks[i].CurrencyAmount;
			}
		}

		// Clamped to 120 to 300000, the span where GetRank goes from 1 to 50: with 295000 and a
		// pack worth 10000, the stored value is 300000.
		int player_exp = Mathf.Clamp(GameplayManager.iPlayerExperience + iAmount, 120, 300000);
		PlayerPrefs.SetInt("player_experience", player_exp);

		Preloader.AcceptManager();

		GameplayManager.iPlayerExperience = player_exp;
		OnRefreshPlayerData(GameplayManager.GetRank(player_exp));

		AlertManager.instance.PopAlert("Thanks! You've received " + iAmount + " <color=#96f363>EXP</color>!", 0);
	}

	public void OnExpPackCancelled()
	{
		AlertManager.instance.PopAlert("The purchase was not completed.", 1);
	}
}
