/*
 * Runs the side-selection menu. Start finds the scene objects by name and shows a share balloon
 * for each social network not yet posted to. It then plays either the full first-run intro or a
 * short one, opens the network socket and requests game info and rankings. Input is gated by
 * bButtonsActive: a delayed coroutine turns it on once the intro has mostly played, and choosing a
 * team turns it off, so only one side can be picked. Each movable group rests at its matching
 * Target object's local position and hides 110 units to one side of it, and Intro, ShortIntro,
 * Outro and the open/close menu handlers all recompute these positions. Picking a side saves the
 * team, runs Outro and requests a level 1.5 seconds later, while the network callbacks reconnect
 * the socket, restore the interface or grant the one-time share bonus.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour 
{

	/// <summary>
	/// Static, so it survives scene reloads. Start plays the full Intro only while it is true and
	/// then clears it, so every later visit to the menu in the same run gets ShortIntro; it stays
	/// false unless other code sets it.
	/// </summary>
	public  static  bool bFirstTime;
	
	/// <summary>
	/// Gate for every button handler except CloseMenuButtonPressed. It starts false,
	/// OnActivateInterface sets it after the intro delay, and a team button clears it.
	/// </summary>
	private bool bButtonsActive;
	
	/// <summary>
	/// Hidden while either intro plays and shown again by Outro when the menu leaves.
	/// </summary>
	private GameObject  hHints;
	
	/// <summary>
	/// Each Group here has a matching Target object whose local position is its on-screen resting
	/// spot. The Target itself is only read, never moved.
	/// </summary>
	private GameObject FacebookGroup;
	private GameObject TwitterGroup;
	private GameObject OpenMenuGroup;
	private GameObject StatusBar;
	private GameObject FacebookTarget;
	private GameObject TwitterTarget;
	private GameObject OpenMenuTarget;
	private GameObject BlueBackground;
	private GameObject RedBackground;
	private GameObject DemocracyEagle;
	private GameObject FreedomStar;
	private GameObject VsGroup;
	private GameObject DemocracyGroup;
	private GameObject FreedomGroup;
	
	/// <summary>
	/// Deactivated at start when the matching "posted_to_…" preference is already 1, and
	/// deactivated again by the share buttons or once the hide coroutine finishes.
	/// </summary>
	private GameObject FacebookBalloon;
	private GameObject TwitterBalloon;
	
	void Start() 
	{
		bButtonsActive = false;
		
		// GameObject.Find only returns active objects, so every name below must match an active
		// scene object when Start runs, or the later uses of that field will fail.
		hHints = GameObject.Find("Hints");

		FacebookGroup = GameObject.Find("FacebookGroup");
		TwitterGroup = GameObject.Find("TwitterGroup");
		OpenMenuGroup = GameObject.Find("OpenMenuGroup");
		StatusBar = GameObject.Find("StatusBar");
		FacebookTarget = GameObject.Find("FacebookTarget");
		TwitterTarget = GameObject.Find("TwitterTarget");
		OpenMenuTarget = GameObject.Find("OpenMenuTarget");
		BlueBackground = GameObject.Find("BlueBackground");
		RedBackground = GameObject.Find("RedBackground");
		DemocracyEagle = GameObject.Find("DemocracyEagle");
		FreedomStar = GameObject.Find("FreedomStar");
		VsGroup = GameObject.Find("VsGroup");
		DemocracyGroup = GameObject.Find("DemocracyGroup");
		FreedomGroup = GameObject.Find("FreedomGroup");
		FacebookBalloon = GameObject.Find("FacebookBalloon");
		TwitterBalloon = GameObject.Find("TwitterBalloon");
		
		// Only the animated groups are passed to iTween.Init. The balloons are tweened later
		// without it.
		iTween.Init(FacebookGroup);
		iTween.Init(TwitterGroup);
		iTween.Init(OpenMenuGroup);
		iTween.Init(StatusBar);
		iTween.Init(FacebookTarget);
		iTween.Init(TwitterTarget);
		iTween.Init(OpenMenuTarget);
		iTween.Init(BlueBackground);
		iTween.Init(RedBackground);
		iTween.Init(DemocracyEagle);
		iTween.Init(FreedomStar);
		iTween.Init(VsGroup);
		iTween.Init(DemocracyGroup);
		iTween.Init(FreedomGroup);

		// Unshared networks get a balloon flattened to zero height that pops open after 6 s (6.15
		// s for the second one, so they stagger). It stays fully open from 6.15 s until the hide
		// coroutine starts shrinking it at 9.85 s, about 3.7 s. The second balloon follows the
		// same pattern from 6.3 s to 10.0 s.
		int iPostedToFacebook = PlayerPrefs.GetInt("posted_to_facebook", 0);
		if (iPostedToFacebook == 0)
		{
			FacebookBalloon.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
			iTween.ScaleTo(FacebookBalloon, iTween.Hash("delay", 6.0f, "scale", new Vector3(1.0f, 1.0f, 1.0f), "easetype", iTween.EaseType.easeOutSine, "time", 0.15f));
			
			StartCoroutine(OnHideSocialBalloon(FacebookBalloon, 9.85f));
		}
		else
		{
			FacebookBalloon.SetActive(false);
		}

		int iPostedToTwitter = PlayerPrefs.GetInt("posted_to_twitter", 0);
		if (iPostedToTwitter == 0)
		{
			TwitterBalloon.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
			iTween.ScaleTo(TwitterBalloon, iTween.Hash("delay", 6.15f, "scale", new Vector3(1.0f, 1.0f, 1.0f), "easetype", iTween.EaseType.easeOutSine, "time", 0.15f));

			StartCoroutine(OnHideSocialBalloon(TwitterBalloon, 10.0f));
		}
		else
		{
			TwitterBalloon.SetActive(false);
		}	
		
		// Both paths arm the buttons and the "Choose your side!" text with the same delay. That is
		// 3.16 s after the full intro, which itself waits 0.2 s before tweening, or 0.75 s after
		// the short one.
		if (bFirstTime)
		{
			StartCoroutine(Intro());
			StartCoroutine(OnActivateInterface(3.16f));
			StartCoroutine(LaunchChooseText(3.16f));
			bFirstTime = false;
		}
		else
		{
			ShortIntro();
			StartCoroutine(OnActivateInterface(0.75f));
			StartCoroutine(LaunchChooseText(0.75f));
		}		

		// The socket is opened before the game-info and ranking requests are sent.
		// OnApplicationPause repeats the same three calls on resume.
		NetworkManager.instance.OpenSocket();
		NetworkManager.instance.OnGetGameInfo();
		NetworkManager.instance.OnGetRankings();
	}

	/// <summary>
	/// Waits, then collapses the balloon vertically at 10 units per second before deactivating it.
	/// The starting value is read from the x scale, which Start set to 1. From 1.0, the loop needs
	/// the value to drop to 0.05 or below, about 0.095 s of frames. If a share button has already
	/// deactivated the balloon, the coroutine still runs on this component and deactivates it
	/// again.
	/// </summary>
	private System.Collections.IEnumerator OnHideSocialBalloon(GameObject balloon, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		float fXScale = balloon.transform.localScale.x;
		
		while (fXScale > 0.05f)
		{
			fXScale -= Time.deltaTime * 10.0f;
			
			balloon.transform.localScale = new Vector3(1.0f, fXScale, 1.0f);
			
			yield return null;
		}
		
		balloon.SetActive(false);
	}
	
	/// <summary>
	/// Accepts at most one team choice. bButtonsActive is cleared even when the press is ignored,
	/// and StartLevel and the background flash only run while it was still true.
	/// </summary>
	public void OnDemocracyButtonPressed()
	{
		if (bButtonsActive)
		{
			SoundManager.instance.PlayClick1();
			
			PlayerPrefs.SetInt("team", 1);
			
			// StartLevel is started by name, which is a valid way to start an IEnumerator method
			// on a MonoBehaviour.
			StartCoroutine("StartLevel");	

			// Flashes the blue background to the given colour for 0.2 s and then restores whatever
			// colour it had before the flash.
			StartCoroutine(OnEnlightImage(GameObject.Find("BlueBackground").GetComponent<Image>(), new Color(0.478f, 0.564f, 0.898f, 1.0f)));
		}
		
		bButtonsActive = false;
	}
	
	/// <summary>
	/// Same flow as OnDemocracyButtonPressed, but it stores team 2 and flashes the red background.
	/// </summary>
	public void OnFreedomyButtonPressed()
	{
		if (bButtonsActive)
		{
			SoundManager.instance.PlayClick1();
			
			PlayerPrefs.SetInt("team", 2);
			
			StartCoroutine("StartLevel");

			StartCoroutine(OnEnlightImage(GameObject.Find("RedBackground").GetComponent<Image>(), new Color(1.0f, 0.384f, 0.274f, 1.0f)));
		}
		
		bButtonsActive = false;
	}
	
	/// <summary>
	/// Menu music is stopped whenever this component is destroyed, for example when the scene is
	/// unloaded for the level.
	/// </summary>
	void OnDestroy()
	{
		SoundManager.instance.StopMenuMusic();
	}
	
	/// <summary>
	/// The balloon is hidden as soon as the player shares. The bonus itself is only recorded later,
	/// in OnReceiveSocialBonusExp, so the balloon reappears on the next menu visit if that callback
	/// never arrives.
	/// </summary>
	public void OnFacebookButtonPressed()
	{
		if (bButtonsActive)
		{
			FacebookBalloon.SetActive(false);
			SoundManager.instance.PlayClick1();
			Soomla.Profile.SocialManager.instance.OnShareToFB();
			
			// Uses the alpha-boost overload of OnEnlightImage, so after the flash the icon is left
			// grey at its original alpha.
			StartCoroutine(OnEnlightImage(GameObject.Find("FacebookImage").GetComponent<Image>()));
		}
	}

	public void OnTwitterButtonPressed()
	{
		if (bButtonsActive)
		{
			TwitterBalloon.SetActive(false);
			SoundManager.instance.PlayClick1();
			Soomla.Profile.SocialManager.instance.OnShareToTwitter();
			
			StartCoroutine(OnEnlightImage(GameObject.Find("TwitterImage").GetComponent<Image>()));
		}
	}
	
	/// <summary>
	/// Outro's longest tween, the backgrounds with a 0.25 s delay plus 0.3 s, ends at 0.55 s. The
	/// 1.5 s wait lets the exit animation finish before the level is requested.
	/// </summary>
	private System.Collections.IEnumerator StartLevel()
	{
		Outro();
		
		FacebookBalloon.SetActive(false);
		TwitterBalloon.SetActive(false);
		
		// SendMessage reaches any component on the main camera with this method. If a MenuCamera
		// is attached, it eases its sway amplitude toward zero.
		Camera.main.SendMessage("StopWiggling");
		
		yield return new WaitForSeconds(1.5f);
		
		NetworkManager.instance.OnRequestLevel();
	}
	
	/// <summary>
	/// Arms the buttons once the given delay has passed. Presses made before then are ignored by
	/// every guarded handler.
	/// </summary>
	private System.Collections.IEnumerator OnActivateInterface(float fTime)
	{
		yield return new WaitForSeconds(fTime);
		
		bButtonsActive = true;
	}

	/// <summary>
	/// The singular word is used only for exactly 1. For example, 0 gives "0 players" and 1 gives
	/// "1 player".
	/// </summary>
	public void SetPlayersCount(int team_1, int team_2)
	{
		string sPlayersPostfix = " players";
		if (team_1 == 1)
		{
			sPlayersPostfix = " player";
		}
		GameObject.Find("DemocracyPlayersText").GetComponent<Text>().text = team_1 + sPlayersPostfix;

		sPlayersPostfix = " players";
		if (team_2 == 1)
		{
			sPlayersPostfix = " player";
		}
		GameObject.Find("FreedomPlayersText").GetComponent<Text>().text = team_2 + sPlayersPostfix;
	}

	private System.Collections.IEnumerator LaunchChooseText(float fTime)
	{
		yield return new WaitForSeconds(fTime);
	
		// Loads the PopText prefab from Resources. Passing false to SetParent keeps the prefab's
		// local layout under MenuGroup instead of preserving its world position.
		GameObject popText = (GameObject)Instantiate(Resources.Load("PopText", typeof(GameObject)));
		popText.transform.SetParent(GameObject.Find("MenuGroup").transform, false);
		popText.GetComponent<PopText>().OnLaunch("Choose your side!", new Vector3(0.0f, 256.0f, 0.0f), 1.0f, 0.0f);
	}

	/// <summary>
	/// Full first-run intro. It snaps everything to off-screen start positions, waits 0.2 s, then
	/// starts a voice-over, music, a logo fade and a staged series of tweens.
	/// </summary>
	private System.Collections.IEnumerator Intro()
	{
		// Scales the side groups to the screen aspect. An aspect equal to 1.77812 gives a ratio of
		// 1. An aspect of 1.33 gives (1.33 / 1.77812)^0.7, which is 0.748^0.7, or about 0.816, so
		// narrower screens get smaller groups.
		float scale_ratio = Mathf.Pow(Camera.main.aspect / 1.77812f, 0.7f);
		
		BlueBackground.transform.localPosition = new Vector3(-6000.0f, 0.0f, 3000.0f);
		RedBackground.transform.localPosition = new Vector3(6000.0f, 0.0f, 3000.0f);

		DemocracyEagle.transform.localPosition = new Vector3(-1856.0f, 188.0f, 400.0f);
		FreedomStar.transform.localPosition = new Vector3(1804.0f, -82.0f, 400.0f);

		VsGroup.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		FreedomGroup.transform.localPosition = new Vector3(800.0f, -120.0f, 0.0f);
		DemocracyGroup.transform.localPosition = new Vector3(-800.0f, 120.0f, 0.0f);
		
		// Multiplies the scale already on the objects. ShortIntro instead assigns an absolute
		// scale of scale_ratio.
		FreedomGroup.transform.localScale *= scale_ratio;
		DemocracyGroup.transform.localScale *= scale_ratio;
		
		// OpenMenuGroup hides 110 units to the left of its target, and the Twitter and Facebook
		// groups hide 110 units to the right. The on-screen target positions are kept in locals
		// for the return tweens below.
		Vector3 OpenMenuGroupPosition = OpenMenuTarget.transform.localPosition;
		Vector3 OpenMenuGroupOffscreenPosition = OpenMenuGroupPosition;
		OpenMenuGroupOffscreenPosition.x -= 110.0f;
		OpenMenuGroup.transform.localPosition = OpenMenuGroupOffscreenPosition;

		Vector3 TwitterGroupPosition = TwitterTarget.transform.localPosition;
		Vector3 TwitterGroupOffscreenPosition = TwitterGroupPosition;
		TwitterGroupOffscreenPosition.x += 110.0f;
		TwitterGroup.transform.localPosition = TwitterGroupOffscreenPosition;

		Vector3 FacebookGroupPosition = FacebookTarget.transform.localPosition;
		Vector3 FacebookGroupOffscreenPosition = FacebookGroupPosition;
		FacebookGroupOffscreenPosition.x += 110.0f;
		FacebookGroup.transform.localPosition = FacebookGroupOffscreenPosition;
		
		StatusBar.transform.localPosition = new Vector3(0.0f, -405.0f, 0.0f);

		hHints.gameObject.SetActive(false);
		
		// Every iTween delay below counts from after this wait. For example, the status bar starts
		// at 0.2 + 3.8 = 4.0 s after Start and lands 0.15 s later.
		yield return new WaitForSeconds(0.2f);

		SoundManager.instance.PlayVoiceOver();
		SoundManager.instance.PlayMenuMusic();
		
		StartCoroutine(OnFadeImage(GameObject.Find("DvFLogo").GetComponent<Image>(), 0.0f, 0.25f));

		// The staged order is: backgrounds at 0.4 s, the democracy side at 1.05 s, the VS badge at
		// 2.1 s, the freedom side at 2.86 s, then the status bar and side buttons together at 3.8
		// s. Each group slides in 0.2 s, and its emblem overshoots with an elastic ease over 0.5
		// s.
		iTween.MoveTo(DemocracyGroup, iTween.Hash("delay", 1.05f, "islocal", true, "position", new Vector3(0.0f, 120.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.2f));
		iTween.MoveTo(DemocracyEagle, iTween.Hash("delay", 1.05f, "islocal", true, "position", new Vector3(-656.0f, 188.0f, 400.0f), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));
		
		iTween.ScaleTo(VsGroup, iTween.Hash("delay", 2.1f, "scale", (new Vector3(1.0f, 1.0f, 1.0f) * scale_ratio), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));

		iTween.MoveTo(FreedomGroup, iTween.Hash("delay", 2.86f, "islocal", true, "position", new Vector3(0.0f, -120.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.2f));
		iTween.MoveTo(FreedomStar, iTween.Hash("delay", 2.86f, "islocal", true, "position", new Vector3(604.0f, -82.0f, 400.0f), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));

		iTween.MoveTo(RedBackground, iTween.Hash("delay", 0.4f, "islocal", true, "position", new Vector3(0.0f, 0.0f, 3000.0f), "easetype", iTween.EaseType.easeOutBounce, "time", 0.3f));
		iTween.MoveTo(BlueBackground, iTween.Hash("delay", 0.4f, "islocal", true, "position", new Vector3(0.0f, 0.0f, 3000.0f), "easetype", iTween.EaseType.easeOutBounce, "time", 0.3f));

		iTween.MoveTo(StatusBar, iTween.Hash("delay", 3.8f, "islocal", true, "position", new Vector3(0.0f, -350.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
		iTween.MoveTo(OpenMenuGroup, iTween.Hash("delay", 3.8f, "islocal", true, "position", OpenMenuGroupPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
		iTween.MoveTo(TwitterGroup, iTween.Hash("delay", 3.8f, "islocal", true, "position", TwitterGroupPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
		iTween.MoveTo(FacebookGroup, iTween.Hash("delay", 3.8f, "islocal", true, "position", FacebookGroupPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
	}
	
	/// <summary>
	/// Same start state and end positions as Intro, but it runs synchronously. It has no voice-over
	/// and no initial wait, and every tween starts after 0.25 s (0.35 s for the status bar and
	/// buttons).
	/// </summary>
	private void ShortIntro()
	{
		float scale_ratio = Mathf.Pow(Camera.main.aspect / 1.77812f, 0.7f);

		BlueBackground.transform.localPosition = new Vector3(-6000.0f, 0.0f, 3000.0f);
		RedBackground.transform.localPosition = new Vector3(6000.0f, 0.0f, 3000.0f);
		
		DemocracyEagle.transform.localPosition = new Vector3(-1856.0f, 188.0f, 400.0f);
		FreedomStar.transform.localPosition = new Vector3(1804.0f, -82.0f, 400.0f);
		
		VsGroup.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		
		FreedomGroup.transform.localPosition = new Vector3(800.0f, -120.0f, 0.0f);
		DemocracyGroup.transform.localPosition = new Vector3(-800.0f, 120.0f, 0.0f);
		
		FreedomGroup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * scale_ratio;
		DemocracyGroup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f) * scale_ratio;

		Vector3 OpenMenuGroupPosition = OpenMenuTarget.transform.localPosition;
		Vector3 OpenMenuGroupOffscreenPosition = OpenMenuGroupPosition;
		OpenMenuGroupOffscreenPosition.x -= 110.0f;
		OpenMenuGroup.transform.localPosition = OpenMenuGroupOffscreenPosition;
		
		Vector3 TwitterGroupPosition = TwitterTarget.transform.localPosition;
		Vector3 TwitterGroupOffscreenPosition = TwitterGroupPosition;
		TwitterGroupOffscreenPosition.x += 110.0f;
		TwitterGroup.transform.localPosition = TwitterGroupOffscreenPosition;
		
		Vector3 FacebookGroupPosition = FacebookTarget.transform.localPosition;
		Vector3 FacebookGroupOffscreenPosition = FacebookGroupPosition;
		FacebookGroupOffscreenPosition.x += 110.0f;
		FacebookGroup.transform.localPosition = FacebookGroupOffscreenPosition;
		
		StatusBar.transform.localPosition = new Vector3(0.0f, -405.0f, 0.0f);
		
		hHints.gameObject.SetActive(false);
		
		SoundManager.instance.PlayMenuMusic();
		
		// The logo is switched off outright rather than faded.
		GameObject.Find("DvFLogo").GetComponent<Image>().enabled = false;

		iTween.MoveTo(DemocracyGroup, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(0.0f, 120.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.2f));
		iTween.MoveTo(DemocracyEagle, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(-656.0f, 188.0f, 400.0f), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));
		
		iTween.ScaleTo(VsGroup, iTween.Hash("delay", 0.25f, "scale", (new Vector3(1.0f, 1.0f, 1.0f) * scale_ratio), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));

		iTween.MoveTo(FreedomGroup, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(0.0f, -120.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.2f));
		iTween.MoveTo(FreedomStar, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(604.0f, -82.0f, 400.0f), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));

		iTween.MoveTo(RedBackground, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(0.0f, 0.0f, 3000.0f), "easetype", iTween.EaseType.easeOutBounce, "time", 0.3f));
		iTween.MoveTo(BlueBackground, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(0.0f, 0.0f, 3000.0f), "easetype", iTween.EaseType.easeOutBounce, "time", 0.3f));

		iTween.MoveTo(StatusBar, iTween.Hash("delay", 0.35f, "islocal", true, "position", new Vector3(0.0f, -350.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
		iTween.MoveTo(OpenMenuGroup, iTween.Hash("delay", 0.35f, "islocal", true, "position", OpenMenuGroupPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
		iTween.MoveTo(TwitterGroup, iTween.Hash("delay", 0.35f, "islocal", true, "position", TwitterGroupPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
		iTween.MoveTo(FacebookGroup, iTween.Hash("delay", 0.35f, "islocal", true, "position", FacebookGroupPosition, "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
	}
	
	public	void	Outro()
	{
		// Pause currently playing tweens, we don't need them anymore.
		iTween.Pause(BlueBackground);
		iTween.Pause(RedBackground);
		iTween.Pause(DemocracyEagle);
		iTween.Pause(FreedomStar);
		iTween.Pause(VsGroup);
		iTween.Pause(DemocracyGroup);
		iTween.Pause(FreedomGroup);
		iTween.Pause(FacebookGroup);
		iTween.Pause(TwitterGroup);
		iTween.Pause(OpenMenuGroup);
		iTween.Pause(StatusBar);

		// The hidden positions match those used by the intros. The status bar here goes to -400
		// rather than the -405 the intros start it from.
		Vector3 OpenMenuGroupPosition = OpenMenuTarget.transform.localPosition;
		OpenMenuGroupPosition.x -= 110.0f;
		
		Vector3 TwitterGroupPosition = TwitterTarget.transform.localPosition;
		TwitterGroupPosition.x += 110.0f;
		
		Vector3 FacebookGroupPosition = FacebookTarget.transform.localPosition;
		FacebookGroupPosition.x += 110.0f;
		
		// Side groups leave in 0.2 s and emblems and the VS badge in 0.5 s, all immediately. The
		// backgrounds wait 0.25 s before sliding 6000 units out.
		hHints.gameObject.SetActive(true);
		iTween.MoveTo(DemocracyGroup, iTween.Hash("delay", 0.0f, "islocal", true, "position", new Vector3(-800.0f, 120.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.2f));
		iTween.MoveTo(DemocracyEagle, iTween.Hash("delay", 0.0f, "islocal", true, "position", new Vector3(-1856.0f, 188.0f, 400.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));
		
		iTween.ScaleTo(VsGroup, iTween.Hash("delay", 0.0f, "scale", (new Vector3(0.0f, 0.0f, 0.0f)), "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));

		iTween.MoveTo(FreedomGroup, iTween.Hash("delay", 0.0f, "islocal", true, "position", new Vector3(800.0f, -120.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.2f));
		iTween.MoveTo(FreedomStar, iTween.Hash("delay", 0.0f, "islocal", true, "position", new Vector3(1804.0f, -82.0f, 400.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.5f));

		iTween.MoveTo(RedBackground, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(6000.0f, 0.0f, 3000.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.3f));
		iTween.MoveTo(BlueBackground, iTween.Hash("delay", 0.25f, "islocal", true, "position", new Vector3(-6000.0f, 0.0f, 3000.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.3f));

		iTween.MoveTo(StatusBar, iTween.Hash("delay", 0.0f, "islocal", true, "position", new Vector3(0.0f, -400.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		iTween.MoveTo(OpenMenuGroup, iTween.Hash("delay", 0.0f, "islocal", true, "position", OpenMenuGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		iTween.MoveTo(TwitterGroup, iTween.Hash("delay", 0.0f, "islocal", true, "position", TwitterGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		iTween.MoveTo(FacebookGroup, iTween.Hash("delay", 0.0f, "islocal", true, "position", FacebookGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
	}
	
	/// <summary>
	/// Notifies MenuCanvas, flashes the open-menu icon white and then sets it to the given grey. It
	/// also slides the status bar and side buttons off-screen after 0.2 s. CloseMenuButtonPressed
	/// brings them back.
	/// </summary>
	public	void	OpenMenuButtonPressed()
	{
		if (bButtonsActive)
		{
			GameObject.Find("MenuCanvas").SendMessage("OnOpenMenuButtonPressed");
			SoundManager.instance.PlayClick1();
			
			StartCoroutine(OnEnlightImage(GameObject.Find("OpenMenuImage").GetComponent<Image>(), new Color(0.5f, 0.5f, 0.5f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f)));
			
			// Hide buttons
			Vector3 OpenMenuGroupPosition = OpenMenuTarget.transform.localPosition;
			OpenMenuGroupPosition.x -= 110.0f;
			
			Vector3 TwitterGroupPosition = TwitterTarget.transform.localPosition;
			TwitterGroupPosition.x += 110.0f;
			
			Vector3 FacebookGroupPosition = FacebookTarget.transform.localPosition;
			FacebookGroupPosition.x += 110.0f;
			
			iTween.MoveTo(OpenMenuGroup, iTween.Hash("delay", 0.2f, "islocal", true, "position", OpenMenuGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
			iTween.MoveTo(TwitterGroup, iTween.Hash("delay", 0.2f, "islocal", true, "position", TwitterGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
			iTween.MoveTo(FacebookGroup, iTween.Hash("delay", 0.2f, "islocal", true, "position", FacebookGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
			iTween.MoveTo(StatusBar, iTween.Hash("delay", 0.2f, "islocal", true, "position", new Vector3(0.0f, -400.0f, 0.0f), "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		}
	}

	/// <summary>
	/// The status background flashes and is then restored to its previous colour. The call below
	/// checks bButtonsActive again, which is still true here, so the open-menu flow runs as well.
	/// </summary>
	public	void	OpenMenuStatusButtonPressed()
	{
		if (bButtonsActive)
		{
			StartCoroutine(OnEnlightImage(GameObject.Find("ProgressStatusBackground").GetComponent<Image>(), new Color(0.75f, 0.75f, 0.75f, 1.0f)));
			
			OpenMenuButtonPressed();
		}
	}

	/// <summary>
	/// Has no bButtonsActive check. It returns the three groups to their target positions and the
	/// status bar to -350 after a 0.7 s delay.
	/// </summary>
	public void CloseMenuButtonPressed()
	{
		// Show buttons
		Vector3 OpenMenuGroupPosition = OpenMenuTarget.transform.localPosition;
		
		Vector3 TwitterGroupPosition = TwitterTarget.transform.localPosition;
		
		Vector3 FacebookGroupPosition = FacebookTarget.transform.localPosition;
		
		
		iTween.MoveTo(OpenMenuGroup, iTween.Hash("delay", 0.7f, "islocal", true, "position", OpenMenuGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		iTween.MoveTo(TwitterGroup, iTween.Hash("delay", 0.7f, "islocal", true, "position", TwitterGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		iTween.MoveTo(FacebookGroup, iTween.Hash("delay", 0.7f, "islocal", true, "position", FacebookGroupPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.15f));
		iTween.MoveTo(StatusBar, iTween.Hash("delay", 0.7f, "islocal", true, "position", new Vector3(0.0f, -350.0f, 0.0f), "easetype", iTween.EaseType.easeOutCubic, "time", 0.15f));
	}
	
	/// <summary>
	/// The image is flashed to enlightColor and then set to startColor, not to the colour it had
	/// before the call.
	/// </summary>
	private System.Collections.IEnumerator OnEnlightImage(Image targetImage, Color startColor, Color enlightColor)
	{
		Color normal_color = startColor;
		
		targetImage.color = enlightColor;
		
		yield return new WaitForSeconds(0.2f);
		
		targetImage.color = normal_color;
	}

	/// <summary>
	/// Saves the image's current colour, shows enlightColor for 0.2 s and then puts the saved
	/// colour back.
	/// </summary>
	private System.Collections.IEnumerator OnEnlightImage(Image targetImage, Color enlightColor)
	{
		Color normal_color = targetImage.color;
		
		targetImage.color = enlightColor;
		
		yield return new WaitForSeconds(0.2f);
		
		targetImage.color = normal_color;
	}

	/// <summary>
	/// Flashes white with alpha multiplied by 5 and clamped, so an alpha of 0.2 becomes 1.0.
	/// Afterwards it sets the colour to mid-grey with the original alpha, whatever RGB the image
	/// had before.
	/// </summary>
	private System.Collections.IEnumerator OnEnlightImage(Image targetImage)
	{
		float alpha = targetImage.color.a;
		targetImage.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Clamp01(alpha * 5.0f));

		yield return new WaitForSeconds(0.2f);
		
		targetImage.color = new Color(0.5f, 0.5f, 0.5f, alpha);
	}

	/// <summary>
	/// If the interface is not currently armed, it arms it and replays ShortIntro. It then
	/// reconnects the socket. Only platform values 1 and 2 open a store page; any other value opens
	/// nothing.
	/// </summary>
	public void GameNotUpDoDate()
	{
		if (bButtonsActive == false)
		{
			bButtonsActive = true;
			ShortIntro();
		}
		
		NetworkManager.instance.OnDisconnect();
		NetworkManager.instance.OpenSocket();
		
		int iPlatform = PlayerPrefs.GetInt("platform");
		if (iPlatform == 1)
		{
			Application.OpenURL("market://play.google.com/store/apps/details?id=com.example.democracyvsfreedom");
		}
		else if(iPlatform == 2)
		{
			Application.OpenURL("https://itunes.apple.com/us/app/democracy-vs-freedom/id000000000");
		}
		
		print("I'm not up to date!");
	}

	/// <summary>
	/// Type 0 and type 1 each pay 500 EXP at most once, guarded by their PlayerPrefs flag. Any
	/// other type, or a repeat, pays nothing.
	/// </summary>
	public void OnReceiveSocialBonusExp(int type)
	{
		int player_exp = GameplayManager.iPlayerExperience;
		
		if ((type == 0)&&(PlayerPrefs.GetInt("posted_to_facebook", 0) == 0))
		{
			AlertManager.instance.PopAlert("Thanks! You've received 500 <color=#96f363>EXP</color>!", 0);
			
			PlayerPrefs.SetInt("posted_to_facebook", 1);
			
			player_exp += 500;
		}
		else if ((type == 1)&&(PlayerPrefs.GetInt("posted_to_twitter", 0) == 0))
		{
			AlertManager.instance.PopAlert("Thanks! You've received 500 <color=#96f363>EXP</color>!", 0);
			
			PlayerPrefs.SetInt("posted_to_twitter", 1);
			
			player_exp += 500;
		}

		// The clamp and the save run even when no bonus was paid. For example, 299800 + 500 =
		// 300300 is stored as 300000, and a value below 120 is raised to 120.
		player_exp = Mathf.Clamp(player_exp, 120, 300000);
		int rank = GameplayManager.GetRank(player_exp);
		PlayerPrefs.SetInt("player_experience", player_exp);

		Preloader.AcceptManager();

		GameplayManager.iPlayerExperience = player_exp;
		GameObject.Find("MenuCanvas").SendMessage("OnRefreshPlayerData", rank);
	}
	
	/// <summary>
	/// Restores a usable menu with ShortIntro if the buttons were locked, for example after a team
	/// was chosen. It then drops and reopens the socket.
	/// </summary>
	public	void OnGameDisconnected()
	{
		if (bButtonsActive == false)
		{
			bButtonsActive = true;
			ShortIntro();
		}

		NetworkManager.instance.OnDisconnect();
		NetworkManager.instance.OpenSocket();
	}
	
	/// <summary>
	/// Re-enables the image, then lerps its alpha from the current value to the target while
	/// forcing RGB to white. The fade reaches the target when elapsed time equals fadingTime. For
	/// example, from 1 to 0 over 0.25 s, alpha is 0.5 at 0.125 s. A target of 0 disables the image
	/// at the end.
	/// </summary>
	private System.Collections.IEnumerator OnFadeImage(Image targetImage, float targetOpacity, float fadingTime)
	{
		targetImage.enabled = true;
		
		float startOpacity = targetImage.color.a;

		float time = 0.0f;
		float current_opacity = startOpacity;
		while (current_opacity != targetOpacity)
		{
			time += Time.deltaTime;
			
			current_opacity = Mathf.Lerp(startOpacity, targetOpacity, Mathf.Clamp01(time / fadingTime));
			targetImage.color = new Color(1.0f, 1.0f, 1.0f ,current_opacity);
			
			yield return null;
		}
		
		if (targetOpacity == 0.0f)
		{
			targetImage.enabled = false;
		}
	}

	/// <summary>
	/// Going to the background disconnects the socket. Returning reopens it and requests game info
	/// and rankings again, in the same order as Start.
	/// </summary>
	void OnApplicationPause( bool pauseStatus ) 
	{
		if (pauseStatus == false)
		{
			NetworkManager.instance.OpenSocket();
			NetworkManager.instance.OnGetGameInfo();
			NetworkManager.instance.OnGetRankings();
		}
		else
		{
			NetworkManager.instance.OnDisconnect();
		}
	}
}
