/*
 * Holds all game audio. Start reads three volume settings and creates child sources: one looping
 * 2D ambient source, a pool of six mostly 3D scene sources and a pool of four 2D HUD sources. Each
 * Play method maps to fixed indices in effectClips, often with a random variant, and gives the
 * clip to the first idle source of its pool. When every source in that pool is busy, the sound is
 * dropped. Indices 0 to 41 are used, so effectClips needs at least 42 entries. instance is set
 * only in Start, so calls made earlier find null.
 */
using UnityEngine;
using System.Collections;

public class SoundManager : MonoBehaviour 
{
	private static SoundManager _instance;
	public 	 static SoundManager instance 
	{
		get {return _instance;}
	}
	
	private AudioSource[] 	sceneEffectsSources;
	private AudioSource[] 	hudEffectsSources;
	private AudioSource 	ambientSource;
	private float 			ambientVolume;
	private float 			effectsVolume;
	private float 			hudVolume;
	
	// AUDIO CLIPS
	public AudioClip[] 	effectClips;   	// goes through a list of effect sounds
	public AudioClip 	menuMusicClip;
	public AudioClip 	gameAmbientClip;

	/// <summary>
	/// Holds the index, 0 to 3, of the last tank ride variant and starts at 0.
	/// </summary>
	private int		lastTankRide;		// for preventing same choice
	// METHODS
	void Start () 
	{
		_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
		// Keeps this object and its child sources alive across scene loads.
		DontDestroyOnLoad(_instance.gameObject);

		// The defaults 0.7, 1 and 0.65 apply when a key was never saved; these settings are read
		// only here.
		ambientVolume = PlayerPrefs.GetFloat("Settings.AmbientVolume", 0.7f);
		effectsVolume = PlayerPrefs.GetFloat("Settings.EffectsVolume", 1.0f);
		hudVolume 	  = PlayerPrefs.GetFloat("Settings.HudVolume", 0.65f);

		// SETTING THE AUDIO SOURCES
		SetAmbientAudioSource();
		SetSceneEffectsAudioSources();
		SetHudEffectsAudioSources();
	}
	
	void SetAmbientAudioSource ()
	{
		GameObject ambientGameObject = new GameObject("ambientGameObject");
		ambientGameObject.AddComponent<AudioSource>();
		ambientGameObject.transform.parent = this.transform;
		this.ambientSource = ambientGameObject.GetComponent<AudioSource>();
		this.ambientSource.playOnAwake = false;
		this.ambientSource.spatialBlend = 0.0f;
		this.ambientSource.volume = this.ambientVolume;
		this.ambientSource.loop = true;
	}
	
	void SetSceneEffectsAudioSources ()
	{
		
		this.sceneEffectsSources = new AudioSource[6];
		for (int i = 0; i < this.sceneEffectsSources.Length; i++)
		{
			GameObject sceneEffectGameObject = new GameObject("sceneEffect" + i + "GameObject");
			sceneEffectGameObject.AddComponent<AudioSource>();
			sceneEffectGameObject.transform.parent = this.transform;
			this.sceneEffectsSources[i] = sceneEffectGameObject.GetComponent<AudioSource>();
			this.sceneEffectsSources[i].playOnAwake = false;
			// A blend of 0.9 keeps scene effects mostly positional with a little 2D mix, and a
			// spread of 60 widens them in speaker space.
			this.sceneEffectsSources[i].spatialBlend = 0.9f;		// sound is 3D L=-1.0f
			this.sceneEffectsSources[i].spread = 60.0f;
			this.sceneEffectsSources[i].volume = this.effectsVolume;
		}
	}

	void SetHudEffectsAudioSources ()
	{
		
		this.hudEffectsSources = new AudioSource[4];
		for (int i = 0; i < this.hudEffectsSources.Length; i++)
		{
			GameObject hudEffectGameObject = new GameObject("hudEffect" + i + "GameObject");
			hudEffectGameObject.AddComponent<AudioSource>();
			hudEffectGameObject.transform.parent = this.transform;
			this.hudEffectsSources[i] = hudEffectGameObject.GetComponent<AudioSource>();
			this.hudEffectsSources[i].playOnAwake = false;
			this.hudEffectsSources[i].spatialBlend = 0f;
			this.hudEffectsSources[i].volume = this.hudVolume;
		}
	}

	// PLAYING AMBIENT MUSIC
	public void PlayMenuMusic()
	{
		this.ambientSource.clip = this.menuMusicClip;
		this.ambientSource.Play();
	}
	
	public void StopMenuMusic()
	{
		if (this.ambientSource != null)
		{
			StartCoroutine(StopMenuMusicGradually());
		}
	}
	
	IEnumerator StopMenuMusicGradually()
	{
		float fading_time = 0.6f;
		float init_volume = this.ambientSource.volume;
		while (fading_time > 0.0f)
		{
			fading_time -= Time.deltaTime;
			
			// Lerp clamps t, so of the 0.6 s fade the volume holds for the first 0.2 s and then
			// falls linearly. At 0.2 s left, t is 0.5 and the volume is half; at zero it is
			// silent.
			this.ambientSource.volume = Mathf.Lerp(init_volume, 0.0f, 1.0f - fading_time*2.5f);
			yield return null;
		}
		
		this.ambientSource.Stop();
	}
	
	public void PlayGameAmbient()
	{
		StartCoroutine("StartGameAmbientWithDelay");
	}
	
	IEnumerator StartGameAmbientWithDelay()
	{
		yield return new WaitForSeconds(0.7f);

		// Restores the saved volume, since a StopMenuMusicGradually fade leaves it at zero.
		this.ambientSource.volume = this.ambientVolume;
		this.ambientSource.clip = this.gameAmbientClip;
		this.ambientSource.Play();
	}
	
	public void StopGameAmbient()
	{
		if (this.ambientSource != null)
		{
			// Cancels a pending delayed start so the ambient cannot begin after it was stopped;
			// stopping by name works because PlayGameAmbient started it by name.
			StopCoroutine("StartGameAmbientWithDelay");

			this.ambientSource.Stop();
		}
	}


	/// <summary>
	/// Scans from index 0, so lower sources are reused first; if all six are playing, this clip is
	/// not played.
	/// </summary>
	private void PlayOnFirstSpareSceneEffectSource(AudioClip sound, Vector3 position)
	{
		for (int i = 0; i < this.sceneEffectsSources.Length; i++)
		{
			if (!this.sceneEffectsSources[i].isPlaying)
			{
				sceneEffectsSources[i].clip = sound;
				sceneEffectsSources[i].gameObject.transform.position = position;
				sceneEffectsSources[i].Play();
				break;
			}
		}
	}

	private void PlayOnFirstSpareHudEffectSource(AudioClip sound)
	{
		for (int i = 0; i < this.hudEffectsSources.Length; i++)
		{
			if (!this.hudEffectsSources[i].isPlaying)
			{
				hudEffectsSources[i].clip = sound;
				hudEffectsSources[i].Play();
				break;
			}
		}
	}

	public void PlayAchievement()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[0]);
	}

	public void PlayBrickHit(Vector3 hitPosition)
	{
		int random_hit = Random.Range(0, 2);
		// The int overload of Random.Range excludes its upper bound, so this picks clip 1 or 2.
		PlayOnFirstSpareSceneEffectSource (this.effectClips[1 + random_hit], hitPosition);

		StartCoroutine(PlayBrickHitEnd(hitPosition));
	}

	IEnumerator PlayBrickHitEnd(Vector3 hitPosition)
	{
		// The follow-up, clip 38 or 39, plays 0.45 to 0.55 s later at the same position.
		yield return new WaitForSeconds(0.45f + Random.Range(0f, 0.1f));

		int random_hit = Random.Range(0, 2);
		PlayOnFirstSpareSceneEffectSource (this.effectClips[38 + random_hit], hitPosition);
	}

	public void PlayBushHit(Vector3 hitPosition)
	{
		int random_hit = Random.Range(0, 3);
		PlayOnFirstSpareSceneEffectSource (this.effectClips[3 + random_hit], hitPosition);
	}
	
	public void PlayClick1()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[6]);
	}
	
	public void PlayClick2()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[7]);
	}
	
	public void PlayClick2OnScene(Vector3 clickPosition)
	{
		PlayOnFirstSpareSceneEffectSource (this.effectClips[7], clickPosition);
	}	
	
	public void PlayClick3()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[8]);
	}
	
	public void PlayExplosion(Vector3 explosionPosition)
	{
		int random_hit = Random.Range(0, 4);
		PlayOnFirstSpareSceneEffectSource (this.effectClips[9 + random_hit], explosionPosition);
	}

	public void PlayNormalReload()
	{
		int random_reload = Random.Range(0, 2);
		PlayOnFirstSpareHudEffectSource (this.effectClips[13 + random_reload]);
	}

	public void PlayRocketReload()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[15]);
	}

	public void PlaySpawn(Vector3 spawnPosition)
	{
		PlayOnFirstSpareSceneEffectSource (this.effectClips[16], spawnPosition);
	}

	public void PlayFireNormal(Vector3 firePosition)
	{
		int random_fire = Random.Range(0, 3);
		PlayOnFirstSpareSceneEffectSource (this.effectClips[17 + random_fire], firePosition);
	}

	public void PlayFireRocket(Vector3 firePosition)
	{
		int random_fire = Random.Range(0, 2);
		PlayOnFirstSpareSceneEffectSource (this.effectClips[20 + random_fire], firePosition);
	}

	public void PlayTankHit(Vector3 hitPosition)
	{
		int random_fire = Random.Range(0, 3);
		PlayOnFirstSpareSceneEffectSource (this.effectClips[22 + random_fire], hitPosition);
	}

	public void PlayTankRide(Vector3 ridePosition)
	{
		int random_ride = Random.Range(0, 4);

		if (random_ride == lastTankRide)
		{
			// A repeat of the last variant moves to the next one and wraps from 3 to 0. For
			// example, last 2 and a roll of 2 plays 3, and the first call treats 0 as the last
			// choice.
			random_ride = (random_ride + 1) % 4;	
		}
		PlayOnFirstSpareSceneEffectSource (this.effectClips[25 + random_ride], ridePosition);

		lastTankRide = random_ride;
	}

	public void PlayAlert1()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[29]);
	}

	public void PlayAlert2()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[30]);
	}

	public void PlayDemocracyWin()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[31]);
	}

	public void PlayFreedomWin()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[32]);
	}

	public void PlayGainEXP()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[33]);
	}

	/// <summary>
	/// The level-up clip, index 34, plays after delay seconds of scaled time.
	/// </summary>
	public void PlayLevelUp(float delay)
	{
		StartCoroutine(LevelUpCoroutine(delay));
	}

	IEnumerator LevelUpCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);

		PlayOnFirstSpareHudEffectSource (this.effectClips[34]);
	}

	public void PlaySlide1()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[35]);
	}

	public void PlaySlide2()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[36]);
	}

	public void PlayTraining()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[37]);
	}

	public void PlayOrder()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[40]);
	}

	public void PlayVoiceOver()
	{
		PlayOnFirstSpareHudEffectSource (this.effectClips[41]);
	}
}
