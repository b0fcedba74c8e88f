/*
 * Connects the Facebook and Twitter share buttons to Soomla Profile and reports finished posts
 * back to the Menu object as a bonus. The first instance to start becomes a singleton that
 * survives scene loads, hooks three profile events and initializes the profile.
 * isProfileInitialized, set by the init event, gates both share paths. A payload string, FB or
 * TWITTER, travels with each login and post and comes back in OnPostActionFinished, where it picks
 * bonus index 0 or 1.
 */
using Soomla;
using Soomla.Profile;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Soomla.Profile
{
	public class SocialManager : MonoBehaviour 
	{
		private bool isProfileInitialized;

		private static SocialManager _instance;
		public static SocialManager instance {
			get {
				if (_instance == null) {
					_instance = FindObjectOfType(typeof(SocialManager)) as SocialManager;
				}
				return _instance;
			}
		}

		void Start () 
		{
			if (_instance == null) {
				
				isProfileInitialized = false;

				_instance = FindObjectOfType(typeof(SocialManager)) as SocialManager;
				DontDestroyOnLoad(_instance.gameObject);

				ProfileEvents.OnLoginFinished += OnLoginFinished;
				ProfileEvents.OnSoomlaProfileInitialized 	+= OnProfileInitialized;
				ProfileEvents.OnSocialActionFinished 		+= OnPostActionFinished;

				SoomlaProfile.Initialize ();

			}
		}

		void OnProfileInitialized()
		{
			isProfileInitialized = true;
		}

		/// <summary>
		/// If already logged in it posts at once; otherwise it logs in with payload FB, and
		/// OnLoginFinished posts when the login completes.
		/// </summary>
		public void OnShareToFB()
		{
			if (isProfileInitialized && FB.IsInitialized ) 
			{
				if (SoomlaProfile.IsLoggedIn(Provider.FACEBOOK))
				{
					OnPostToSocialMedia("FB");
				}
				else
				{
					SoomlaProfile.Login(Provider.FACEBOOK, "FB", null);
				}
			}
		}
		
		public void OnShareToTwitter()
		{
			if (isProfileInitialized)
			{
				if (!SoomlaProfile.IsLoggedIn(Provider.TWITTER))
				{
					SoomlaProfile.Login(Provider.TWITTER, "TWITTER", null);
				}
				
				StartCoroutine("OpenTwitterKeyboard");
			}
		}
		
		void OnLoginFinished (Soomla.Profile.UserProfile provider, string payLoad) 
		{
			// Only the FB payload posts here; a Twitter login passes through without effect,
			// because OpenTwitterKeyboard makes the Twitter post.
			OnPostToSocialMedia(payLoad);
		}
		
		void OnPostToSocialMedia(string payLoad)
		{
			if (string.Compare (payLoad, "FB") == 0) 
			{
				SoomlaProfile.UpdateStory(Provider.FACEBOOK, 
				                          "Give the people some Democracy or even Freedom! Join the fight!",
				                          "Democracy vs Freedom", 
				                          "#DemocracyVsFreedomTheGame",
				                          string.Empty,
				                          "goo.gl/Zd1QNC",
				                          string.Empty,
				                          payLoad, 
				                          null);
			}
		}
		
		public void OnPostActionFinished (Provider provider, SocialActionType action, string payLoad)
		{
			GameObject menu = GameObject.Find("Menu");
			
			if (menu)
			{
				if (string.Compare (payLoad, "FB") == 0) 
				{
					// Index 0 means Facebook and 1 means Twitter; any other payload sends nothing.
					menu.SendMessage("OnReceiveSocialBonusExp", 0, SendMessageOptions.DontRequireReceiver);
				} 
				else if (string.Compare (payLoad, "TWITTER") == 0) 
				{
					menu.SendMessage("OnReceiveSocialBonusExp", 1, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		
		IEnumerator OpenTwitterKeyboard()
		{
			yield return new WaitForSeconds(0.2f);

			float time = 0f;
			// Polls each frame for about 3 s of frame time after the 0.2 s pause, which covers a
			// login started just before. If still logged out, the coroutine ends without opening
			// the keyboard.
			while (time < 3f && !SoomlaProfile.IsLoggedIn(Provider.TWITTER)) 
			{
				time += Time.deltaTime;
				yield return null;
			}

			if (SoomlaProfile.IsLoggedIn(Provider.TWITTER)) 
			{
				TouchScreenKeyboard keyboard;
				
				keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false);
				keyboard.text = "By far it's the best game I ever played!";
				
				while (keyboard.active) 
				{
					yield return null;

					// Checked once per frame while the keyboard is open, this caps the typed
					// message at 75 characters before the hashtag suffix is appended.
					if (keyboard.text.Length > 75)
					{
						keyboard.text = keyboard.text.Substring(0, 75);
					}
				}

				if (keyboard.done && keyboard.text.Length > 0)
				{
					SoomlaProfile.UpdateStory(Provider.TWITTER, 
					                          keyboard.text + " #DemocracyVsFreedomTheGame Google Play:",
					                          string.Empty, 
					                          string.Empty, 
					                          string.Empty,
					                          "goo.gl/Zd1QNC",
					                          string.Empty,
					                          "TWITTER",
					                          null);
				}
			}
		}
	}
}
