/*
 * Shows a team speech balloon that follows a target object and pops in and out. OnLaunch works out
 * a world position: for type 0 it casts a ray through the target's viewport point from the last
 * camera onto a horizontal plane, and for type 1 it takes the target's position. It then parents
 * the balloon. OnContinueLaunch picks the team artwork and fills the text, using a random brag
 * when empty. It waits a frame for layout, stretches the pieces to the text width, flips near the
 * top of the view and scales in. Update keeps following the target, and OnContinue holds, shrinks
 * and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopBalloon : MonoBehaviour
{ 	
	private int state;
	private int type; // 0-Scene, 1-Interface
	private float time;
	private float tank_v_correction;
	private float z_offset;
	private GameObject target;
	private Plane gamePlane;

	/// <summary>
	/// Static so the last brag per team survives across balloons, letting the next one avoid
	/// repeating it.
	/// </summary>
	private static int lastDemocracyBrag = 0;
	private static int lastFreedomBrag = 0;
	private string[] democracyBrags;
	private string[] freedomBrags;
	
	private void Awake()
	{
		transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);

		democracyBrags = new string[] { "Democracy Delivered", "1 Government 4Y", "Meet your new PM", "I vote 4 your Democracy", "Ok, now give me some oil!", "Peace & Democracy!", "Elections are tomorrow!", "I'm your President now!" };
		freedomBrags = new string[] { "Now you're free!", "1 Freedom for you", "Free like a bird!", "I've set you free!", "Want to break free?", "It's my peninsula now!", "You're free, give up!", "Peace & Love!", "So much Freedom!" };
	}
	
	public void OnLaunch(int iType, int iTeam, GameObject hTarget, float fDelay, string sText, float fGlobalScale, float fTime, float fTankVCorrection, float fVieportHCorrection)
	{
		type = iType;
		target = hTarget;
		
		// The last entry of Camera.allCameras is the camera used for every projection here and in
		// Update.
		Vector3 vViewportPosition = Camera.allCameras[Camera.allCamerasCount - 1].WorldToViewportPoint(target.transform.position);
		// A nonzero correction replaces the target's horizontal viewport coordinate.
		if (fVieportHCorrection != 0.0f) { vViewportPosition.x = fVieportHCorrection; }
		Vector3 vWordPosition = new Vector3(0.0f, 0.0f, 0.0f);
		
		if (type == 0)
		{		
			gameObject.transform.SetParent(GameObject.Find("SceneBalloonsGroup").transform, false);
			// A plane with an up normal and distance minus y lies at the RankGroup's height.
			gamePlane = new Plane(new Vector3(0, 1, 0), -GameObject.Find("RankGroup").transform.position.y);
				
			float rayDistance = 1000.0f;
			Ray ray = Camera.allCameras[Camera.allCamerasCount - 1].ViewportPointToRay(vViewportPosition);
			
			// If the ray misses the plane, the position stays at the origin.
			if (gamePlane.Raycast(ray, out rayDistance))
			{
				vWordPosition = ray.GetPoint(rayDistance);
			}
		}
		else if (type == 1)
		{ 
			vWordPosition = target.transform.position;
			gameObject.transform.SetParent(GameObject.Find("InterfaceBalloonsGroup").transform, false);
		}
		StartCoroutine(OnContinueLaunch(iTeam, vWordPosition, vViewportPosition, fDelay, sText, fGlobalScale, fTime, fTankVCorrection));
	}
	
	private string OnGetBalloonBrag(int iTeam)
	{
		if (iTeam == 1)
		{
			int new_brag = UnityEngine.Random.Range(0, democracyBrags.Length);
			// On a repeat the index steps to the next one and wraps. Example: with 8 brags, a
			// previous 7 and a roll of 7 gives (7+1)%8 = 0.
			if (lastDemocracyBrag == new_brag) { new_brag = (new_brag + 1) % (democracyBrags.Length); }
			lastDemocracyBrag = new_brag;
			return democracyBrags[lastDemocracyBrag];
		}
		else if (iTeam == 2)
		{
			int new_brag = UnityEngine.Random.Range(0, freedomBrags.Length);
			if (lastFreedomBrag == new_brag) { new_brag = (new_brag + 1) % (freedomBrags.Length); }
			lastFreedomBrag = new_brag;
			return freedomBrags[lastFreedomBrag];
		}

		return string.Empty;
	}
	
	IEnumerator OnContinueLaunch(int iTeam, Vector3 vPosition, Vector3 vVieportPosition, float fDelay, string sText, float fGlobalScale, float fTime, float fTankVCorrenction)
	{
		time = fTime;
		state = 0;
		tank_v_correction = fTankVCorrenction;
		
		string team_component = string.Empty;
		if (iTeam == 1)
		{
			team_component = "Tank1Balloon";
			gameObject.transform.Find("Tank2Balloon").gameObject.SetActive(false);
			
			// With no text supplied, a brag is used and the vertical correction is forced to 1.
			if (sText.Length == 0)
			{
				tank_v_correction = 1.0f;
				sText = OnGetBalloonBrag(iTeam);
			}
		}
		else if (iTeam == 2)
		{
			team_component = "Tank2Balloon";
			gameObject.transform.Find("Tank1Balloon").gameObject.SetActive(false);
				
			if (sText.Length == 0)
			{
				tank_v_correction = 1.0f;
				sText = OnGetBalloonBrag(iTeam);
			}
		}
		
		Text hText = gameObject.transform.Find(team_component + "/MainBalloon/Text").GetComponent<Text>();
		hText.text = sText;
		// One frame is yielded so the UI layout gives the text's rect its new width before it is
		// measured.
		yield return null;
		
		// h_scale is the text width relative to a fixed reference width, and it stretches the
		// middle and spaces the ends. Example: a width of 331.43 gives about 0.5.
		float h_scale = gameObject.transform.Find(team_component + "/MainBalloon/Text").GetComponent<RectTransform>().rect.width / 662.8659f;
		gameObject.transform.Find(team_component + "/MainBalloon/Middle").localScale = new Vector3(12.75f * h_scale, 0.6f, 1.0f);
		gameObject.transform.Find(team_component + "/MainBalloon/Right").localPosition = new Vector3(245.0f * h_scale * 1.0408163f, 30.3f, 0.0f);
		gameObject.transform.Find(team_component + "/MainBalloon/Left").localPosition = new Vector3(- 245.0f * h_scale * 1.0408163f, 30.3f, 0.0f);
		// The balloon body slides from +250·h_scale at viewport x 0 to -250·h_scale at x 1, moving
		// it toward the screen centre.
		gameObject.transform.Find(team_component + "/MainBalloon").localPosition = new Vector3(Mathf.Lerp(250.0f * h_scale, -250.0f * h_scale, vVieportPosition.x), 0.0f, 0.0f);
		
		float v_scale = 1.0f;
		// Scene balloons above 80% of view height are flipped upside down by a negative y scale.
		// The text is flipped back, tilted and raised, and the depth offset goes the other way.
		if ((vVieportPosition.y > 0.8f) && (type == 0))
		{
			v_scale = -1.0f;
			hText.transform.localScale = new Vector3(0.75f, 0.75f * v_scale, 0.75f);
			hText.transform.Rotate(new Vector3(40.0f, 0.0f, 0.0f));
			Vector3 text_position = hText.transform.localPosition;
			text_position.y += 8.5f;
			hText.transform.localPosition = text_position;
			z_offset -= 0.4f * tank_v_correction;
		}
		else
		{
			z_offset += 0.4f * tank_v_correction;
		}
		
		vPosition.z += z_offset;
		transform.position = vPosition;
		
		// The flip is carried into the final scale so the pop-in keeps it; completion calls
		// OnContinue with state 0.
		iTween.ScaleTo(gameObject, iTween.Hash("delay", fDelay, "scale", new Vector3(1.0f, v_scale, 1.0f) * fGlobalScale, "easetype", iTween.EaseType.easeOutElastic, "time", 0.5f, "oncomplete", "OnContinue"));
	}
	
	private void Update()
	{
		if (target != null) // target might be destroyed by then
		{
			// This repeats the launch placement every frame, but without the horizontal override,
			// so the balloon tracks the target's actual projection.
			Vector3 vViewportPosition = Camera.allCameras[Camera.allCamerasCount - 1].WorldToViewportPoint(target.transform.position);
			Vector3 vWordPosition = new Vector3(0.0f, 0.0f, 0.0f);
			
			if (type == 0)
			{		
				float rayDistance = 1000.0f;
				Ray ray = Camera.allCameras[Camera.allCamerasCount - 1].ViewportPointToRay(vViewportPosition);
				
				if (gamePlane.Raycast(ray, out rayDistance))
				{
					vWordPosition = ray.GetPoint(rayDistance);
				}
			}
			else if (type == 1)
			{ 
				vWordPosition = target.transform.position;
			}		
			vWordPosition.z += z_offset;
			transform.position = vWordPosition;
		}
	}

	/// <summary>
	/// State 0 holds for the stored time and then shrinks; state 1, reached when the shrink ends,
	/// destroys the balloon.
	/// </summary>
	private void OnContinue()
	{
		if (state == 0)
		{
			iTween.ScaleTo(gameObject, iTween.Hash("delay", time, "scale", new Vector3(0.0f, 0.0f, 0.0f), "easetype", iTween.EaseType.easeInExpo, "time", 0.25f, "oncomplete", "OnContinue"));
		}
		else if (state == 1)
		{
			Destroy(gameObject);
		}
		state++;
	}
}
