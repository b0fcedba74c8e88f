/*
 * Shows a "+N" popup that rises by fUpScale in z and settles back by a tenth of it. A type 0 popup
 * then shrinks away, while a type 1 popup flies to a target point and triggers a rank refresh.
 * Each tween's completion calls OnContinue, and the state counter picks the next step.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopExperience : MonoBehaviour
{
	private int type;
	private int state;
	private float fUpScale;
	private Vector3 vTargetPosition;
	
	public void OnLaunch(int iValue, Vector3 vPosition, Vector3 vTarget, float fScale, float fUpNewScale, int iType) // 0-Tank, 1-Interface
	{
		state = 0;
		type = iType;
		vTargetPosition = vTarget;
		transform.localScale = Vector3.one * fScale;
		fUpScale = fUpNewScale;
		
		GetComponentInChildren<Text>().text = "+" + iValue;
		transform.position = vPosition;
		vPosition.z += 1.0f * fUpScale;

		iTween.MoveTo(gameObject, iTween.Hash("position", vPosition, "easetype", iTween.EaseType.easeOutQuart, "time", 0.25f, "oncomplete", "OnContinue"));
	}
	
	private void OnContinue()
	{
		if (state == 0)
		{
			Vector3 vNextPosition = transform.position;
			vNextPosition.z -= 0.1f * fUpScale;
			iTween.MoveTo(gameObject, iTween.Hash("position", vNextPosition, "easetype", iTween.EaseType.easeInOutSine, "time", 0.2f, "oncomplete", "OnContinue"));
		}
		else if (state == 1)
		{
			if (type == 0)
			{
				iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0.0f, 0.0f, 0.0f), "easetype", iTween.EaseType.linear, "time", 0.1f, "oncomplete", "OnContinue"));
			}
			else if (type == 1)
			{
				iTween.MoveTo(gameObject, iTween.Hash("position", vTargetPosition, "easetype", iTween.EaseType.easeInCubic, "time", 0.5f, "oncomplete", "OnContinue"));
			}
		}
		else if (state == 2)
		{
			// The rank refresh happens only for interface popups, once they reach their target.
			if (type == 1) { GameplayManager.instance.OnRefreshRank(true); }
			Destroy(gameObject);
		}
		state++;
	}
}
