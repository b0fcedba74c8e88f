/*
 * Plays the intro movie, briefly spawns effect and unit prefabs far off, sets platform, sleep,
 * frame-rate and camera options, and checks the saved experience against a stored SHA-1 checksum,
 * then loads the Menu scene half a second later through a coroutine. AcceptManager and the check
 * in Start build the hash the same way. Any code that changes player_experience must call
 * AcceptManager afterwards, or the next launch resets the value.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

public class Preloader : MonoBehaviour {


	void Awake ()
	{
		Handheld.PlayFullScreenMovie("RG_intro.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

	}

	// Use this for initialization
	void Start () 
	{
		// Set the platform type and app version
		int platformNum = 0;
		int versionNum = 2;

		ChartboostSDK.Chartboost.setAutoCacheAds(false);

		OnWarmUp();

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if(Application.platform == RuntimePlatform.Android)
		{
			platformNum = 1;
			versionNum = 2;
		}
		
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			platformNum = 2;
			versionNum = 2;
		}
		
		// Android writes platform 1, iPhone writes 2 and any other platform writes 0; version is 2
		// on every path.
		PlayerPrefs.SetInt("platform", platformNum);
		PlayerPrefs.SetInt("version", versionNum);

		// Initialize game options
		Menu.bFirstTime = true;			// first show optins

		string playerName = PlayerPrefs.GetString("player_name", "Guest");
		PlayerPrefs.SetString("player_name", playerName);

		int playerExperience = PlayerPrefs.GetInt("player_experience");

		// A value of 0, which GetInt also returns for a missing key, or a checksum mismatch resets
		// experience to 120 and rewrites the checksum. For example, a saved 500 changed without
		// updating player_manager fails this compare.
		if (playerExperience == 0 || PlayerPrefs.GetString("player_manager") != GetSha("t8sO1p77sQ1r" + playerExperience + "72d2lg6h"))
		{						
			PlayerPrefs.SetInt("player_experience", 120);

			AcceptManager();

			playerExperience = PlayerPrefs.GetInt("player_experience");
		}

		GameplayManager.iPlayerExperience = playerExperience;

		Application.targetFrameRate = 30;
		Camera.main.farClipPlane = 1000f;

		StartCoroutine(OnLoadMenu());
	}

	IEnumerator OnLoadMenu()
	{
		yield return new WaitForSeconds(0.5f);

		Application.LoadLevel("Menu");
	}

	public static void AcceptManager() 
	{
		PlayerPrefs.SetString("player_manager", GetSha("t8sO1p77sQ1r" + PlayerPrefs.GetInt("player_experience") + "72d2lg6h"));
		PlayerPrefs.Save();
	}

	static string GetSha(string text)
	{
		SHA1 crypt = SHA1.Create();
		
		// SHA-1 yields 20 bytes, and each is written as two lowercase hex digits, so the result is
		// 40 characters long.
		byte[] bytes = Encoding.ASCII.GetBytes(text);
		byte[] result = crypt.ComputeHash(bytes);
		
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < result.Length; i++)
		{
			builder.Append(result[i].ToString("x2"));
		}
		
		return builder.ToString();
	}

	void OnWarmUp()
	{
		// Each copy sits at z 600 to 800 and is destroyed after 0.45 s, so the prefabs' assets are
		// loaded before the menu.
		GameObject victimHitFXGO 	= Instantiate(Resources.Load("SpawnFX", typeof(GameObject))) as GameObject;
		// SpawnFX follows a tank that is given only through OnSetupSpawnFX, which this copy never
		// gets, so the component is removed.
		Destroy(victimHitFXGO.GetComponent <SpawnFX>());
		victimHitFXGO.transform.position = new Vector3(-100, 0, 600);

		GameObject bulletSmokesGO 	= Instantiate(Resources.Load("BrickDebris", typeof(GameObject))) as GameObject;
		bulletSmokesGO.transform.position = new Vector3(100, 0, 600);

		GameObject bullet1GO 	= Instantiate(Resources.Load("Bullet1", typeof(GameObject))) as GameObject;
		bullet1GO.transform.position = new Vector3(-220, -120, 650);

		GameObject bullet2GO 	= Instantiate(Resources.Load("Bullet2", typeof(GameObject))) as GameObject;
		bullet2GO.transform.position = new Vector3(220, -120, 660);

		GameObject rocket1GO 	= Instantiate(Resources.Load("Rocket1", typeof(GameObject))) as GameObject;
		rocket1GO.transform.position = new Vector3(-200, 150, 700);

		GameObject rocket2GO 	= Instantiate(Resources.Load("Rocket2", typeof(GameObject))) as GameObject;
		rocket2GO.transform.position = new Vector3(200, 150, 700);

		GameObject tank1GO 		= Instantiate(Resources.Load("Tank1", typeof(GameObject))) as GameObject;
		Destroy(tank1GO.GetComponent <TankController>());
		tank1GO.transform.position = new Vector3(-100, 40, 800);
		// Children 2 and 3 of the tank prefabs must hold particle systems; they are played so they
		// also show during the warm-up.
		tank1GO.transform.GetChild(2).GetComponent<ParticleSystem>().Play();
		tank1GO.transform.GetChild(3).GetComponent<ParticleSystem>().Play();

		GameObject tank2GO 		= Instantiate(Resources.Load("Tank2", typeof(GameObject))) as GameObject;
		Destroy(tank2GO.GetComponent <TankController>());
		tank2GO.transform.position = new Vector3(100, 40, 800);
		tank2GO.transform.GetChild(2).GetComponent<ParticleSystem>().Play();
		tank2GO.transform.GetChild(3).GetComponent<ParticleSystem>().Play();

		Destroy(victimHitFXGO, 0.45f);
		Destroy(bulletSmokesGO, 0.45f);
		Destroy(bullet1GO, 0.45f);
		Destroy(bullet2GO, 0.45f);
		Destroy(rocket1GO, 0.45f);
		Destroy(rocket2GO, 0.45f);
		Destroy(tank1GO, 0.45f);
		Destroy(tank2GO, 0.45f);
	}
}
