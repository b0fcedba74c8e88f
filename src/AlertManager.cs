/*
 * Persistent singleton that spawns PopAlert prefabs. During gameplay they go under "AlertGroup",
 * otherwise under "MenuCanvas". The text, type and optional receiver tag and event are handed to
 * the alert's OnLaunch.
 */
using UnityEngine;

public class AlertManager : MonoBehaviour {

    private static AlertManager _instance;

    public static AlertManager instance
    {
        get
        {
            return _instance;
        }
    }

    // Use this for initialization
    void Start ()
    {
        _instance = FindObjectOfType(typeof(AlertManager)) as AlertManager;
        DontDestroyOnLoad(_instance.gameObject);
    }

    // Pop Alert
    public void PopAlert(string mainText, int type)
    {
        // Passes empty receiver strings when no object needs a reply.
        PopAlert(mainText, type, string.Empty, string.Empty);
    }

    public void PopAlert(string mainText, int type, string receiverTag, string receiverEvent)
    {
        string parent = "MenuCanvas";
        if (GameplayManager.instance != null)
            parent = "AlertGroup";
        
        GameObject objectParent = GameObject.Find(parent);

        // If the chosen parent is not in the scene, no alert is shown.
        if (objectParent != null)
        {
            GameObject popAlert = (GameObject)Instantiate(Resources.Load("PopAlert", typeof(GameObject)));
            popAlert.transform.SetParent(objectParent.transform, false);
            popAlert.GetComponent<PopAlert>().OnLaunch(mainText, type, receiverTag, receiverEvent);
        }
    }
}
