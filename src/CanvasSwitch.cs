/*
 * Keeps one child panel visible at a time: Awake stores the instance so static ChangePanel can
 * forward to it, and each switch hides every child, then re-enables the "Cam" child if asked and
 * the named panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasSwitch : MonoBehaviour {
    public static CanvasSwitch singleton;

    public static void ChangePanel(string name, bool withCam = false)
    {
        singleton._ChangePanel(name, withCam);
    }
    public void _ChangePanel(string name, bool withCam = false)
    {
        foreach(Transform t in transform)
                {
            t.gameObject.SetActive(false);
        }
        transform.Find("Cam").gameObject.SetActive(withCam);
        // An empty name leaves every panel hidden, with only "Cam" shown when withCam is true.
        if(name == "")
        {
            return;
        }
        transform.Find(name).gameObject.SetActive(true);
    }

	// Use this for initialization
	void Awake () {
        singleton = this;
    }
	
	void Start () {
        _ChangePanel(transform.GetChild(0).name, true);
    }
	void Update () {
		
	}
}
