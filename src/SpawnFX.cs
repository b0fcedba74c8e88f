/*
 * Plays a tank spawn effect. OnSetupSpawnFX stores the tank to follow, tints the aura by team and
 * starts SpawnProcess, which grows, holds and shrinks the aura and destroys the effect about 2.8 s
 * after setup. Update follows the tank each frame, so OnSetupSpawnFX must run before the first
 * Update. Awake requires children named Tank_Aura and Smoke.
 */
using UnityEngine;
using System.Collections;

public class SpawnFX : MonoBehaviour 
{
	private GameObject tankAura;
	private GameObject smoke;

	private Transform spawnedTankTransform;

	void Awake()
	{
		tankAura  = this.transform.Find("Tank_Aura").gameObject;
		smoke 	  = this.transform.Find("Smoke").gameObject;
	}

	public void OnSetupSpawnFX(Transform tankTransform, int teamNumber)
	{
		spawnedTankTransform = tankTransform;
		tankAura.transform.localScale = Vector3.zero;

		this.transform.position 	  	= tankTransform.position;

		if (teamNumber == 1)
		{
			// Team 1 gets a bluish half-transparent tint, and any other team number gets a reddish
			// one.
			tankAura.GetComponent<MeshRenderer>().material.SetColor("_MainColor", new Color(0.54f, 0.545f, 1f, 0.5f));
		}
		else 
		{
			tankAura.GetComponent<MeshRenderer>().material.SetColor("_MainColor", new Color(1f, 0.47f, 0.43f, 0.5f));
		}

		StartCoroutine(SpawnProcess());
	}

	void Update()
	{
		// Adds 120 degrees per second around the vertical axis and keeps the x and z tilt at zero.
		tankAura.transform.rotation = Quaternion.Euler(0f, tankAura.transform.rotation.eulerAngles.y + 120f * Time.deltaTime, 0f);
		this.transform.position 	= spawnedTankTransform.position;
	}
	
	IEnumerator SpawnProcess()
	{
		smoke.GetComponent<ParticleSystem>().Play();

		iTween.ScaleTo (tankAura, iTween.Hash ("scale", Vector3.one, "time", 0.3f, "easetype", iTween.EaseType.easeOutBack));

		yield return new WaitForSeconds(2.4f);

		iTween.ScaleTo (tankAura, iTween.Hash ("scale", Vector3.zero, "time", 0.3f, "easetype", iTween.EaseType.easeInBack));
		
		yield return new WaitForSeconds(0.4f);
		Destroy(this.gameObject);
	}
}
