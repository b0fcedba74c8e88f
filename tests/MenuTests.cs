/*
 * Checks the menu scene: the intro's prompt, the sliding menu panel with its achievements, the
 * sharing bonuses and the store packs. Most tests start from Menu(), which waits for the scene and
 * hands the Game to the caller's using block to dispose.
 */
using Soomla.Store;
using UnityEngine;
using Xunit;

public class MenuTests
{
	static Game Menu()
	{
		Game g = new Game();
		Assert.True(g.RunUntil(() => Application.loadedLevelName == "Menu", 2.0f));
		return g;
	}

	[Fact]
	public void ChooseYourSideAppearsAfterTheIntro()
	{
		using (Game g = Menu())
		{
			Assert.True(g.RunUntil(() => GameObject.Find("MenuGroup").transform.childCount > 0, 5.0f));
			Assert.Equal("Choose your side!", Game.Text("PopText(Clone)/Text"));
		}
	}

	[Fact]
	public void TheMenuPanelOpensWithTheUnlockedAchievementsAndCloses()
	{
		using (Game g = Menu())
		{
			// This is set before the panel opens, so the panel lists the achievement as unlocked.
			// Unlocked entries lack an Unlocker child, while locked ones such as AVM.5Tank keep
			// it.
			PlayerPrefs.SetInt("AVM.1Tank", 1);
			g.Run(5.0f);
			Vector3 vOpenMenu = GameObject.Find("OpenMenuTarget").transform.localPosition;
			Assert.Equal(vOpenMenu, GameObject.Find("OpenMenuGroup").transform.localPosition);
			Game.Tap("Menu", "OpenMenuButtonPressed");
			Assert.NotNull(GameObject.Find("MenuPanel"));
			Assert.Null(GameObject.Find("AVM.1Tank/Unlocker"));
			Assert.NotNull(GameObject.Find("AVM.5Tank/Unlocker"));
			Assert.True(g.WaitFor("Sound: slide1"));
			g.Run(1.0f);
			// The group slides away from its target once the panel opens and returns to it after
			// the panel closes.
			Assert.NotEqual(vOpenMenu, GameObject.Find("OpenMenuGroup").transform.localPosition);
			Game.Tap("MenuCanvas", "OnCloseMenuButtonPressed");
			Assert.True(g.WaitFor("Sound: slide2"));
			Assert.True(g.RunUntil(() => GameObject.Find("MenuPanel") == null && GameObject.Find("OpenMenuGroup").transform.localPosition == vOpenMenu, 3.0f));
		}
	}

	[Fact]
	public void SharingGivesItsBonusOnceAndSavesItChecked()
	{
		string sPrefs = System.IO.Path.GetTempFileName();
		using (Game g = new Game(sPrefs: sPrefs))
		{
			g.Run(4.5f);
			Game.Tap("Menu", "OnFacebookButtonPressed");
			Assert.Equal("Thanks! You've received 500 <color=#96f363>EXP</color>!", Game.Text("MainText"));
			// The bonus adds 500 to the starting 120, which moves the rank from 1 to 2.
			Assert.Equal(620, GameplayManager.iPlayerExperience);
			Assert.True(g.RunUntil(() => Game.Text("PlayerExpText") == "620 EXP" && Game.Text("PlayerRankText") == "Rank 2", 1.0f));
			Game.Tap("PopAlert(Clone)", "ButtonPressed");
			g.Run(1.0f);
			Game.Tap("Menu", "OnFacebookButtonPressed");
			g.Run(0.5f);
			// A second Facebook share shows no alert because its bonus was already given.
			// Twitter's share still adds 500, reaching 1120 and rank 3.
			Assert.Null(GameObject.Find("PopAlert(Clone)"));
			Game.Tap("Menu", "OnTwitterButtonPressed");
			Assert.True(g.RunUntil(() => GameplayManager.iPlayerExperience == 1120, 2.0f));
			Assert.NotNull(GameObject.Find("PopAlert(Clone)"));
			Assert.True(g.RunUntil(() => Game.Text("PlayerExpText") == "1120 EXP" && Game.Text("PlayerRankText") == "Rank 3", 1.0f));
		}
		using (Game g = new Game(false, sPrefs: sPrefs))
		{
			g.Run(0.1f);
			Assert.Equal(1120, GameplayManager.iPlayerExperience);
		}
	}

	[Fact]
	public void AnUnpaidPackGivesNothingAndAPaidOneItsAmount()
	{
		using (Game g = Menu())
		{
			g.Run(1.0f);
			Game.Tap("Store", "Purchase10kPack");
			Assert.Equal("The purchase was not completed.", Game.Text("MainText"));
			Assert.Equal(120, GameplayManager.iPlayerExperience);
			Game.Tap("PopAlert(Clone)", "ButtonPressed");
			g.Run(1.0f);
			StoreInventory.bTestPaid = true;
			Game.Tap("Store", "Purchase35kPack");
			// With bTestPaid set, the pack adds 35000 to 120, saves the total and shows rank 17.
			Assert.Equal(35120, GameplayManager.iPlayerExperience);
			Assert.Equal(35120, PlayerPrefs.GetInt("player_experience"));
			Assert.Equal("35120 EXP", Game.Text("PlayerExpText"));
			Assert.Equal("Rank 17", Game.Text("PlayerRankText"));
		}
	}
}
