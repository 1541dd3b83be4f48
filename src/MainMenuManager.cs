/*
 * Menu button handlers that start a dedicated server, join the host typed into the address field
 * as a client, or quit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MainMenuManager : MonoBehaviour {

    public InputField address;

    public void StartServer()
    {
        NetworkManager.singleton.StartServer();
    }

    public void Connect()
    {
        NetworkManager.singleton.networkAddress = address.text;
        NetworkManager.singleton.StartClient();
    }

    public void ExitTheGame()
    {
        Application.Quit();
    }
}
