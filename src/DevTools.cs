/*
 * Debug keys: Tab toggles a map camera and hands input focus between it and the player's GUI and
 * controls, Backspace toggles a vault camera, and K raises a drone alert at the player's position.
 */
using UnityEngine;

public class DevTools : MonoBehaviour
{
    public GameObject devMapCam;
    public GameObject devVaultCam;

    // Start is called before the first frame update
    void Start()
    {
        devMapCam.SetActive(false);
        devVaultCam.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Tab))
        {
            // act is the map camera's state before the toggle; turning the map on (act false)
            // hides the hacker GUI and marks both control scripts out of focus, and turning it off
            // reverses this.
            bool act = devMapCam.activeSelf;
            HackerGUI hackerGUI = FindObjectOfType<HackerGUI>();
            hackerGUI.GUIActive = act;
            PlayerControls playerControls = FindObjectOfType<PlayerControls>();
            playerControls.outOfFocus = !act;
            CameraControls cameraControls = FindObjectOfType<CameraControls>();
            cameraControls.outOfFocus = !act;
            devMapCam.SetActive(!act);
        }

        if(Input.GetKeyDown(KeyCode.Backspace))
        {
            devVaultCam.SetActive(!devVaultCam.activeSelf);
        }

        if (Input.GetKeyDown(KeyCode.K))
        {
            PlayerControls hacker = FindObjectOfType<PlayerControls>();
            DroneManager manager = FindObjectOfType<DroneManager>();
            // Going through GoAgro means its cooldown also applies to this key.
            manager.GoAgro(hacker.transform.position);
        }
    }
}
