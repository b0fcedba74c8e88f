/*
 * Animates a two-team tug bar. SetValue gives a target from 0 to 1, and Update eases the displayed
 * value toward it each frame, splitting the two fill images and sliding both arrows to match. The
 * side gaining ground gets its arrow shown and its fill pulsing for 4 s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Bar : MonoBehaviour {

    Image Tank1Progress;
    Image Tank2Progress;

    Image Team1Arrow;
    Image Team2Arrow;

    /// <summary>
    /// Displayed value and its target, both from 0 to 1 with 0.5 at the centre; higher values widen
    /// Tank1Progress and move the arrows toward +22.33.
    /// </summary>
    float fTargetValue;
    float fValue;


	// Use this for initialization
	void Start () {

        Tank1Progress = GameObject.Find("Tank1Progress").GetComponent<Image>();
        Tank2Progress = GameObject.Find("Tank2Progress").GetComponent<Image>();

        Team1Arrow = GameObject.Find("Team1Arrow").GetComponent<Image>();
        Team2Arrow = GameObject.Find("Team2Arrow").GetComponent<Image>();

        fValue = 0.5f;
        fTargetValue = 0.5f;
    }


    /// <summary>
    /// Team 1 hides team 2's arrow and team 2 hides team 1's; any other value leaves both arrows as
    /// they are.
    /// </summary>
    public void OnSetTeam(int iTeam)
    {
        if (iTeam == 1)
            Team2Arrow.enabled = false;
        else if (iTeam == 2)
            Team1Arrow.enabled = false;
    }

    public void SetValue(float fNewValue)
    {
        fTargetValue = fNewValue;
        if (fValue > fTargetValue)
        {
            Team1Arrow.enabled = false;
            Team2Arrow.enabled = true;
            StartCoroutine("OnShine", Tank2Progress);
        }
        else if (fValue < fTargetValue)
        {
            Team1Arrow.enabled = true;
            Team2Arrow.enabled = false;
            StartCoroutine("OnShine", Tank1Progress);
        }
    }
	
	// Update is called once per frame
	void Update () {

        if (fValue != fTargetValue)
        {
            // Move a little amount to create wiggle effect
            if (fValue > fTargetValue)
                fValue -= 0.001f;
            else if (fValue < fTargetValue)
                fValue += 0.001f;

            // Lerp by deltaTime closes a fraction of the gap each frame, and the extra 0.001 step
            // before it keeps the value moving. Once within 0.001 the value snaps to the target,
            // so the branch stops running.
            float fNewValue = Mathf.Lerp(fValue, fTargetValue, Time.deltaTime * 1f);

            if (Mathf.Abs(fValue - fTargetValue) > 0.001f)
                fValue = fNewValue;
            else
                fValue = fTargetValue;

            // Maps 0..1 onto 0.054..0.946 so neither fill ever fully empties: 0.5 gives 0.5 each,
            // and 1 gives 0.946 against 0.054.
            Tank1Progress.fillAmount = 0.054f + fValue * 0.892f;
            Tank2Progress.fillAmount = 1f - (0.054f + fValue * 0.892f);

            // Update position
            Team1Arrow.transform.localPosition = new Vector3(Mathf.Lerp(-22.33f, 22.33f, fValue), 28.7f, 0f);
            Team2Arrow.transform.localPosition = new Vector3(Mathf.Lerp(-22.33f, 22.33f, fValue), 28.7f, 0f);
        }
    }



    IEnumerator OnShine(Image hTarget)
    {
        float time = 0;
        while(time < 4)
        {
            time += Time.deltaTime;
            // One pulse per second that starts from no boost: shining ranges from 0 to 0.125, so
            // each colour channel swings between 0.5 and 0.625.
            float shining = Mathf.Sin(time * Mathf.PI * 2 - Mathf.PI * 0.5f) * 0.0625f + 0.0625f;
            hTarget.color = new Color(0.5f + shining, 0.5f + shining, 0.5f + shining, 1);
            yield return null;
        }
        hTarget.color = new Color(0.5f, 0.5f, 0.5f, 1);
    }
}
