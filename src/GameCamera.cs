/*
 * Shakes the camera around the position it held at Start: a hard or soft shake sets a strength and
 * duration, and each LateUpdate offsets the camera by a random vector whose size falls linearly to
 * zero, then puts it back.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
	private Vector3 vStartPosition;
	private float fShakeTime;
	private float fShakeDuration;
	private float fShakeStrength;

	void Start()
	{
		vStartPosition = transform.position;
	}

	void OnHardShake()
	{
		OnShake(0.15f, 0.4f);
	}

	void OnSoftShake()
	{
		OnShake(0.05f, 0.2f);
	}

	void OnShake(float fStrength, float fTime)
	{
		// a soft shake does not cut a stronger one short
		if (fShakeTime <= 0.0f || fStrength >= fShakeStrength * fShakeTime / fShakeDuration)
		{
			fShakeStrength = fStrength;
			fShakeDuration = fTime;
			fShakeTime = fTime;
		}
	}

	void LateUpdate()
	{
		if (fShakeTime > 0.0f)
		{
			fShakeTime -= Time.deltaTime;
			if (fShakeTime > 0.0f)
			{
				float fAmount = fShakeStrength * fShakeTime / fShakeDuration;
				transform.position = vStartPosition + new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)) * fAmount;
			}
			else
			{
				transform.position = vStartPosition;
			}
		}
	}
}
