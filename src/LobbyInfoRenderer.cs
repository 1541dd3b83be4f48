/*
 * Drives the lobby panel. Start labels the address depending on whether this process runs the
 * server, then polls RefreshCanvas every 0.3 seconds after a 0.1 second delay. RefreshCanvas shows
 * each role's connection and ready state from SyncDB and sets which buttons appear. ReadyButton
 * toggles the local role's state through a command on its player object, and the other two buttons
 * stop the client or the host.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LobbyInfoRenderer : MonoBehaviour
{
    public Text serverIPHolder;
    public Text hackerStatus;
    public Text securityStatus;
    public Button readyButton;
    public Button stopButton;
    public Button disconnectButton;

    private CustomNetworkManager nMngr;
    /// <summary>
    /// Assigned in Awake, so it holds the latest instance to wake; it is unset until then.
    /// </summary>
    public static LobbyInfoRenderer singleton;

    void Awake()
    {
        singleton = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        nMngr = FindObjectOfType<CustomNetworkManager>();

        // When NetworkServer is not active, this process is only a client, so networkAddress is
        // the address it connected to.
        if (!NetworkServer.active)
        {
            serverIPHolder.text = string.Format("Connected to {0}", nMngr.networkAddress);
        }
        else
        {
            serverIPHolder.text = string.Format("Dedicated server at {0}", nMngr.networkAddress);
        }

        InvokeRepeating("RefreshCanvas", 0.1f, 0.3f);
    }

    public void RefreshCanvas()
    {
        SyncDB data = SyncDB.singleton;

        if (NetworkServer.active) //Dedicated server
        {
            readyButton.gameObject.SetActive(false);
            disconnectButton.gameObject.SetActive(false);
        }
        else
        {
            // The hacker state is used only when hackerObj exists and is the local player; in
            // every other case, including a null hackerObj, the security state is read.
            SyncDB.CurrentState ownState = (data.hackerObj && data.hackerObj.isLocalPlayer) ? data.hackerState : data.securityState;
            // Both WaitForReady and Ready keep the button clickable so a player can toggle back; a
            // Loading state, for example, disables it.
            readyButton.interactable = ownState == SyncDB.CurrentState.WaitForReady || ownState == SyncDB.CurrentState.Ready;
            stopButton.gameObject.SetActive(false);
        }

        // A state past Loading is not enough: the player object must also exist before its
        // isLocalPlayer can be read.
        if (data.hackerState == SyncDB.CurrentState.Loading || data.hackerObj == null)
        {
            hackerStatus.color = Color.gray;
            hackerStatus.text = "Not yet connected";
        }
        else
        {
            hackerStatus.color = Color.white;
            hackerStatus.text = string.Format("Connected{0}{1}", data.hackerObj.isLocalPlayer ? " (You)" : "",
                data.hackerState == SyncDB.CurrentState.Ready ? " (Ready)" : "");
        }

        if (data.securityState == SyncDB.CurrentState.Loading || data.securityObj == null)
        {
            securityStatus.color = Color.gray;
            securityStatus.text = "Not yet connected";
        }
        else
        {
            securityStatus.color = Color.white;
            securityStatus.text = string.Format("Connected{0}{1}", data.securityObj.isLocalPlayer ? " (You)" : "",
                data.securityState == SyncDB.CurrentState.Ready ? " (Ready)" : "");
        }
    }

    public void ReadyButton()
    {
        SyncDB data = SyncDB.singleton;
        // Any client that does not own the hacker object acts on securityObj instead.
        if (data.hackerObj && data.hackerObj.isLocalPlayer)
        {
            if (data.hackerState == SyncDB.CurrentState.Ready)
            {
                data.hackerObj.Cmd_ChangeStatus(SyncDB.CurrentState.WaitForReady);
                // The label names what the next click will do: after going back to WaitForReady,
                // it offers Ready again.
                readyButton.GetComponentInChildren<Text>().text = "Ready";
            }
            else
            {
                data.hackerObj.Cmd_ChangeStatus(SyncDB.CurrentState.Ready);
                readyButton.GetComponentInChildren<Text>().text = "Not Ready";
            }
        }
        else
        {
            if (data.securityState == SyncDB.CurrentState.Ready)
            {
                data.securityObj.Cmd_ChangeStatus(SyncDB.CurrentState.WaitForReady);
                readyButton.GetComponentInChildren<Text>().text = "Ready";
            }
            else
            {
                data.securityObj.Cmd_ChangeStatus(SyncDB.CurrentState.Ready);
                readyButton.GetComponentInChildren<Text>().text = "Not Ready";
            }
        }
    }

    public void DisconnectButton()
    {
        nMngr.StopClient();
    }

    public void StopButton()
    {
        // The stop button is only left visible when NetworkServer is active, which is why the host
        // is stopped here.
        nMngr.StopHost();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
