/*
 * Gives a symbol a slow sway and keeps it beyond a fixed x edge. Update mixes a sine wobble with a
 * random offset that eases toward a new target every 5 s for type 0 or 7 s otherwise, and applies
 * the result on top of the rotation captured in Start. LateUpdate pushes local x back past -643
 * for type 0 or 531 otherwise, plus a random 0 to 9 units.
 */
using UnityEngine;

public class SymbolAnimation : MonoBehaviour {

	private Quaternion initRotation;
	private float randomTimer;
	private float randomRotationDestination;
	private float randomRotation;

	public int symbolType;	// 0 for snake, 1 for dove

	void Start()
	{
		randomTimer = 0f;
		initRotation = this.transform.localRotation;
	}

	void Update()
	{
		randomTimer += Time.deltaTime;

		if (symbolType == 0)
		{
			if (randomTimer > 5f)
			{
				randomTimer = 0f;
				randomRotationDestination = Random.Range(-2f, 2f);
			}

			// At 30 fps t is about 0.005, so the offset takes many seconds to near its target.
			randomRotation = Mathf.Lerp(randomRotation, randomRotationDestination, 0.15f * Time.deltaTime);
		
			this.transform.localRotation = initRotation * Quaternion.Euler(0f, randomRotation*2f, Mathf.Sin(Time.time * 0.3f) * 10f + randomRotation*2f);
		}
		else
		{
			if (randomTimer > 7f)
			{
				randomTimer = 0f;
				randomRotationDestination = Random.Range(-3f, 3f);
			}
			
			randomRotation = Mathf.Lerp(randomRotation, randomRotationDestination, 0.12f * Time.deltaTime);
			
			this.transform.localRotation = initRotation * Quaternion.Euler(0f, Mathf.Sin(Time.time * 0.2f) * 1f + randomRotation*3f, Mathf.Sin(Time.time * 0.15f) * 15f +  randomRotation);
		}
	}


	void LateUpdate()
	{
		if (symbolType == 0)
		{
			if (this.transform.localPosition.x > -643f) 
			{
				this.transform.localPosition = new Vector3(-643 - Random.Range(0, 10), this.transform.localPosition.y, this.transform.localPosition.z);
			}
		}
		else
		{		
			if (this.transform.localPosition.x < 531f) 
			{
				this.transform.localPosition = new Vector3(531 + Random.Range(0, 10), this.transform.localPosition.y, this.transform.localPosition.z);
			}
		}
	}
}
