/*
 * Breaks a tank apart once when hit. The hull's collider and rigidbody are removed, and every
 * child of "TankParts" gets its own collider and rigidbody. Each piece is then thrown by an
 * explosion force near the hit point, with random jitter. After 15 seconds the pieces shrink away
 * over half a second and the whole object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class TankBreaker : MonoBehaviour {
	private bool isTankDestroyed;

	void Start () {
		isTankDestroyed = false;
	}

	public void OnBulletHit (Vector3 hitPosition) {
		if (!isTankDestroyed){
			isTankDestroyed = true;

			Destroy(GetComponent<BoxCollider>());
			Destroy(GetComponent<Rigidbody>());

			Transform parts = transform.Find ("TankParts");
			for (int i = 0; i < parts.childCount; i++){
				GameObject element = parts.GetChild(i).gameObject;
				element.AddComponent<BoxCollider>();
				element.AddComponent<Rigidbody>();

				element.GetComponent<BoxCollider>().material.dynamicFriction = 0.2f;

				element.GetComponent<Rigidbody>().AddExplosionForce(Random.Range(180f, 210f), hitPosition 
				                                          + new Vector3(Random.Range (-.5f, .5f), 0, Random.Range (-.5f, .5f))
				                                          , 1.5f, 2f);
			}

			StartCoroutine(OnFadeOut());
		}
	}

	IEnumerator OnFadeOut(){
		yield return new WaitForSeconds(15f);

		float loopingTime = .5f;
		Transform parts = transform.Find ("TankParts");
		while (loopingTime > 0){
			loopingTime -= Time.deltaTime;
			
			for (int i = 0; i < parts.childCount; i++){
				// Scale is twice the remaining time, so it falls from about 1 toward 0; with 0.25
				// seconds left it is 0.5.
				parts.GetChild(i).transform.localScale = new Vector3(loopingTime*2f, loopingTime*2f, loopingTime*2f);
			}

			yield return null;
		}

		Destroy(gameObject);
	}

}
