/*
 * Shows an animated modal alert and, once it is dismissed, tells a named scene object. OnLaunch
 * finds the child parts, collapses them, clears the backdrop and sets the text. It then hides the
 * colour group that does not match the type, plays a sound, and animates the parts open while the
 * backdrop fades in. ButtonPressed plays this in reverse, flashes the button and destroys the
 * object after 0.5 s. When the button group's collapse finishes, OnComplete sends the stored event
 * to the object found by name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopAlert : MonoBehaviour
{
	private Image hFader;
	private GameObject hMainGroup;
	private GameObject hButtonGroup;
	private string sReceiverTag;
	private string sReceiverEvent;
	
	public void OnLaunch(string mainText, int type, string receiverTag, string receiverEvent)
	{ 
		// These references are cached here, so ButtonPressed works only after OnLaunch has run.
		hFader = transform.FindChild("Fader").GetComponent<Image>();
		hMainGroup = transform.FindChild("MainGroup").gameObject;
		hButtonGroup = transform.FindChild("ButtonGroup").gameObject;
		hFader.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		hMainGroup.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
		hButtonGroup.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);

		sReceiverTag = receiverTag;
		sReceiverEvent = receiverEvent;
		
		gameObject.transform.Find("MainGroup/MainText").GetComponent<Text>().text = mainText;
		
		// Type 0 keeps the info colours and type 1 the error colours; any other value keeps both
		// groups and plays no sound.
		if (type == 0)
		{
			gameObject.transform.Find("MainGroup/ErrorColorGroup").gameObject.SetActive(false);
			gameObject.transform.Find("ButtonGroup/ErrorColorGroup").gameObject.SetActive(false);
			SoundManager.instance.PlayAlert1();
		}
		else if (type == 1)
		{
			gameObject.transform.Find("MainGroup/InfoColorGroup").gameObject.SetActive(false);
			gameObject.transform.Find("ButtonGroup/InfoColorGroup").gameObject.SetActive(false);
			SoundManager.instance.PlayAlert2();
		}

		iTween.ScaleTo(hMainGroup, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));
		iTween.ScaleTo(hButtonGroup, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f));
		StartCoroutine(OnFadeImage(hFader, 0.5f, 0.2f));
	}
	
	public void ButtonPressed()
	{
		iTween.ScaleTo(hMainGroup, iTween.Hash("scale", new Vector3(1.0f, 0.0f, 1.0f), "easetype", iTween.EaseType.easeInExpo, "time", 0.25f));
		// Only the button group tween carries the oncomplete callback, so the receiver is notified
		// once.
		iTween.ScaleTo(hButtonGroup, iTween.Hash("scale", new Vector3(1.0f, 0.0f, 1.0f), "easetype", iTween.EaseType.easeInExpo, "time", 0.25f, "oncompletetarget", gameObject, "oncomplete", "OnComplete"));
		
		StartCoroutine(OnFadeImage(hFader, 0.0f, 0.5f));
		// The 0.5 s destroy delay outlasts the 0.25 s collapse, so OnComplete runs before the
		// object goes away.
		StartCoroutine("Destroy");
		StartCoroutine("OnEnlightImage", gameObject.transform.Find("ButtonGroup/ButtonBackground").GetComponent<Image>());
	}
	
	void OnComplete()
	{
		// An empty receiver name or event skips the notification; the name is looked up with
		// GameObject.Find, not as a tag.
		if ((sReceiverTag.Length > 0) && (sReceiverEvent.Length > 0))
		{
			GameObject hReceiver = GameObject.Find(sReceiverTag);
			if (hReceiver != null)
			{
				hReceiver.SendMessage(sReceiverEvent, false);
			}
		}	
	}
	
	IEnumerator Destroy()
	{
		yield return new WaitForSeconds(0.5f);
		Destroy(gameObject);
	}
	
	IEnumerator OnEnlightImage(Image targetImage)
	{
		targetImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		yield return new WaitForSeconds(0.15f);
		targetImage.color = new Color(0.13f, 0.13f, 0.13f, 1.0f);
	}
	
	/// <summary>
	/// Lerps alpha from its current value to the target over fadingTime; Clamp01 makes the last
	/// step land exactly on the target so the loop ends. Example: 0 to 0.5 over 0.2 s gives 0.25
	/// after 0.1 s. The colour is forced to black, and the image is disabled when faded to 0.
	/// </summary>
	IEnumerator OnFadeImage(Image targetImage, float targetOpacity, float fadingTime)
	{
		targetImage.enabled = true;
		
		float startOpacity = targetImage.color.a;
		float time = 0.0f;
		float current_opacity = startOpacity;
				
		while (current_opacity != targetOpacity)
		{
			time += Time.deltaTime;
			current_opacity = Mathf.Lerp(startOpacity, targetOpacity, Mathf.Clamp01(time / fadingTime));		
			targetImage.color = new Color(0.0f, 0.0f, 0.0f, current_opacity);
			yield return null;
		}
		
		if (targetOpacity == 0.0f)
		{
			targetImage.enabled = false;
		}
	}
}
