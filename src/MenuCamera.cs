using UnityEngine;

public class MenuCamera : MonoBehaviour 
{
	float fFactor;
	float fTargetFactor;
	
	// Use this for initialization
	void Start() 
	{
		fTargetFactor = 1.0f;
	}
	
	// Update is called once per frame
	void Update() 
	{
		// Eases 10% per frame, so the sway fades in from zero and fades out after StopWiggling.
		fFactor = Mathf.Lerp(fFactor, fTargetFactor, 0.1f);
		
		float time = Time.time;
		transform.position = new Vector3( Mathf.Sin(time) * 0.7f * fFactor, Mathf.Sin(time * 0.75f) * 0.5f * fFactor, -10.0f);
	}
	
	public void StopWiggling()
	{
		fTargetFactor = 0.0f;
	}
}
