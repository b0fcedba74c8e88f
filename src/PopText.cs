/*
 * Shows text that grows in with an elastic ease to fScale, holds for 2 s, shrinks over 0.25 s and
 * destroys itself; state counts the tween completions.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopText : MonoBehaviour
{
	private int state;
	
	private void Awake()
	{
		// Starting at zero scale lets the pop-in grow from nothing.
		transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
	}
	
	public void OnLaunch(string sText, Vector3 vPosition, float fScale, float fAngle)
	{
		state = 0;
		Text hText = GetComponentInChildren<Text>();
		hText.text = sText;
		transform.localPosition = vPosition;
		hText.transform.localRotation = Quaternion.Euler(fAngle, 0.0f, 0.0f);
		iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f) * fScale, "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f, "oncomplete", "OnContinue"));
	}
	
	private void OnContinue()
	{
		if (state == 0)
		{
			iTween.ScaleTo(gameObject, iTween.Hash("delay", 2.0f, "scale", new Vector3(0f, 0f, 0f), "easetype", iTween.EaseType.easeInExpo, "time", 0.25f, "oncomplete", "OnContinue"));
		}
		else if (state == 1)
		{
			Destroy(gameObject);
		}
		state++;
	}
}
