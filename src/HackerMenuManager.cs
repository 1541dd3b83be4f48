/*
 * Tracks which overlay menu is open and shows only the matching pause, win or lose object. When
 * the hacker object is the local player, it also toggles the HUD, the input focus flags and the
 * cursor lock to match. Escape toggles Pause but cannot close Win or Lose.
 */
using UnityEngine;

public class HackerMenuManager : MonoBehaviour
{
    public GameObject pauseMenu;
    public GameObject winMenu;
    public GameObject loseMenu;
    
    CameraControls cameraControls;
    PlayerControls playerControls;

    public Menu currentMenu;

    public void CloseMenu()
    {
        SwitchCurrentMenu(Menu.None);
    }

    public void SwitchCurrentMenu(Menu newMenu)
    {
        // Asking for the menu that is already open closes it. This makes Escape a pause toggle,
        // and a request for None always ends on None.
        if (currentMenu == newMenu)
            currentMenu = Menu.None;
        else
            currentMenu = newMenu;

        pauseMenu.SetActive(currentMenu == Menu.Pause);
        winMenu.SetActive(currentMenu == Menu.Win);
        loseMenu.SetActive(currentMenu == Menu.Lose);

        // HUD, input and cursor changes apply only when the hacker object exists and is the local
        // player. Each FindObjectOfType call takes the first matching object.
        if(SyncDB.singleton.hackerObj != null && SyncDB.singleton.hackerObj.isLocalPlayer)
        {
            FindObjectOfType<HackerGUI>().GUIActive = currentMenu == Menu.None;
            FindObjectOfType<PlayerControls>().outOfFocus = currentMenu != Menu.None;
            FindObjectOfType<CameraControls>().outOfFocus = currentMenu != Menu.None;
            Cursor.visible = currentMenu != Menu.None;
            Cursor.lockState = currentMenu == Menu.None ? CursorLockMode.Locked : CursorLockMode.None;
        }
    }

    public void ExitToMenu()
    {
        FindObjectOfType<CustomNetworkManager>().StopClient();
    }
	// Use this for initialization
	void Start () {
        SwitchCurrentMenu(Menu.None);
    }
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape does nothing while Win or Lose is open.
            if (currentMenu == Menu.None || currentMenu == Menu.Pause)
                SwitchCurrentMenu(Menu.Pause);
        }
	}

    public enum Menu { None, Pause, Win, Lose }
}
