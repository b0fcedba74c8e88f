/*
 * Popup for one unlocked achievement. It starts at zero scale and, once OnSetAchievement fills its
 * title, description and cup colour, grows in with iTween, stays for 3 s, then shrinks and
 * destroys itself.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class AchievementsBalloon : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        transform.localScale = new Vector3(0f, 0f, 0f);
	}

    public void OnSetAchievement(string title, string description, Color cupColor)
    {
        GameObject mainTitle = transform.Find("BalloonGroup/MainBalloon/Title").gameObject;
        GameObject mainDescription = transform.Find("BalloonGroup/MainBalloon/Description").gameObject;
        GameObject mainCup = transform.Find("BalloonGroup/MainBalloon/Cup").gameObject;

        mainTitle.GetComponent<Text>().text = title;
        mainDescription.GetComponent<Text>().text = description;
        mainCup.GetComponent<Image>().color = cupColor;

        StartCoroutine(OnFadeIn());
    }

    IEnumerator OnFadeIn()
    {
        iTween.ScaleTo(gameObject, Vector3.one, 0.3f);
        yield return new WaitForSeconds(3f);
        StartCoroutine(OnFadeOutAndDestroy());
    }

    IEnumerator OnFadeOutAndDestroy()
    {
        // Frees its slot in the Achievements stagger count as soon as the fade-out begins, not
        // when the object is gone.
        Achievements.instance.OnAchievementBalloonDestroyed();
        iTween.ScaleTo(gameObject, Vector3.zero, 0.4f);
        // Waits a little longer than the 0.4 s shrink so the tween finishes before the object is
        // destroyed.
        yield return new WaitForSeconds(0.6f);
        Destroy(gameObject);
    }
}
