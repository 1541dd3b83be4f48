/*
 * Holds the networked match state shared by the server and players, and drives its progress. The
 * server's Update steps serverState from WaitForClients through WaitForReady and PreGame to Game,
 * using hackerState and securityState as each side's report. On peers, the SyncVar hooks react by
 * showing popups, switching menus or moving the hacker puppet. A PreGame countdown ticks once a
 * second through Invoke before play starts, and NeutraliseHacker ends the match for security.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.UI;

public class SyncDB : NetworkBehaviour
{

    public enum CurrentState { Loading, WaitForClients, WaitForReady, Ready, PreGame, Game, HackerWin, SecurityWin , ErrorEnd };

    /// <summary>
    /// Each hooked field is assigned inside its own hook, because under UNet a SyncVar with a hook
    /// leaves setting the local value to the hook.
    /// </summary>
    [SyncVar(hook = "OnChangeServerState")]
    public CurrentState serverState;
    [SyncVar(hook = "OnChangeHackerState")]
    public CurrentState hackerState;
    [SyncVar(hook = "OnChangeSecurityState")]
    public CurrentState securityState;
    [SyncVar]
    public int nrOfPlayers;
    [SyncVar(hook = "OnPreGameCounter")]
    public int preGameCounter;
    [SyncVar(hook = "OnTerminalHacked")]
    public int nrOfTerminalsHacked;

    /// <summary>
    /// -1 means no seed yet; it is set in Awake and checked in WaitForReady.
    /// </summary>
    [SyncVar(hook = "GenMap")]
    public int mapSeed;

    [SyncVar(hook = "OnHackerMove")]
    public Vector3 hackerPos;

    [SyncVar(hook = "OnHackerChangeStand")]
    public int hackerPosture;

    [SyncVar(hook = "OnAlert")]
    public bool isAlert;

    public int hackerSpawnPoint;

    public LevelGeneration facility;

    public static SyncDB singleton;
    public ClientObj hackerObj;
    public ClientObj securityObj;
    public HackerPuppet hackerCharacter;
    public DroneManager droneManager;
    public GameObject youHaveBeenSpottedPrefab, terminalHacked, hackerEntered;
    

    public UnityEvent onServerStateChange;
    public UnityEvent onStateChange, onPreGameCounterChange;



    void GenMap(int _seed)
    {
        mapSeed = _seed;
        // Seeding before the facility is activated makes later Random draws follow this seed's
        // sequence.
        Random.seed = _seed;
        facility.gameObject.SetActive(true);
    }


    void OnHackerMove(Vector3 _hackerPos)
    {
        hackerPos = _hackerPos;
        // The hook skips the peer whose hackerObj is local, and does nothing before a puppet
        // exists.
        if (hackerObj.isLocalPlayer)
            return;
        if (hackerCharacter == null)
            return;

        hackerCharacter.Move(_hackerPos);
    }
    void OnTerminalHacked(int nr)
    {
        nrOfTerminalsHacked = nr;
        if(securityObj.isLocalPlayer)
        {
            GameObject obj = Instantiate(terminalHacked, GameObject.Find("/Canvas").transform);
            // A count of four replaces the popup text with the main terminal message.
            if (nr == 4)
                obj.GetComponentInChildren<Text>().text = "The main terminal has been hacked";
        }
    }


    void OnHackerChangeStand(int posture)
    {
        hackerPosture = posture;
        if (hackerObj.isLocalPlayer)
            return;
        if (hackerCharacter == null)
            return;

        hackerCharacter.ChangeStand(posture);
    }

    void OnChangeServerState(CurrentState  _cs)
    {
        serverState = _cs;
        onServerStateChange.Invoke();
        if (_cs == CurrentState.SecurityWin)
        {
            FindObjectOfType<HackerMenuManager>().SwitchCurrentMenu(hackerObj.isLocalPlayer ? HackerMenuManager.Menu.Lose : HackerMenuManager.Menu.Win);

        }
        if (_cs == CurrentState.HackerWin)
        {
            FindObjectOfType<HackerMenuManager>().SwitchCurrentMenu(hackerObj.isLocalPlayer ? HackerMenuManager.Menu.Win : HackerMenuManager.Menu.Lose);
        }
        if (_cs == CurrentState.Game && securityObj.isLocalPlayer)
            Instantiate(hackerEntered, GameObject.Find("/Canvas").transform);
        // Entering PreGame clears the shared device list on each peer; the server also clears it
        // in Update.
        if (_cs == CurrentState.PreGame)
            Device.devices = new List<Device>();

    }
    void OnChangeHackerState(CurrentState _cs)
    {
        hackerState = _cs;
        // The null check lets the hook run before hackerObj has been assigned.
        if(hackerObj && hackerObj.isLocalPlayer)
            onStateChange.Invoke();
    }
    void OnChangeSecurityState(CurrentState _cs)
    {
        securityState = _cs;
        
        if (securityObj  && securityObj.isLocalPlayer)
            onStateChange.Invoke();
    }

    void OnPreGameCounter(int val)
    {
        preGameCounter = val;
        onPreGameCounterChange.Invoke();
    }
    void PreGameCountDown()
    {
        // Starting from 40, this reschedules itself every second, so play begins about 40 seconds
        // after PreGame; at zero it sets all three states to Game.
        preGameCounter -= 1;
        GameObject.Find("/Canvas/ServerPreGame/Countdown").GetComponent<Text>().text = "Countdown: " + preGameCounter;
        if (preGameCounter > 0)
            Invoke("PreGameCountDown", 1);
        else
        {
            serverState = CurrentState.Game;
            hackerState = CurrentState.Game;
            securityState = CurrentState.Game;

            CanvasSwitch.ChangePanel("ServerGame", true);
        }
    }

    void OnAlert(bool alert)
    {

        isAlert = alert;
        if (alert)
            if(hackerObj.isLocalPlayer)
                Instantiate(youHaveBeenSpottedPrefab, GameObject.Find("/Canvas").transform);
        // Security gets its status label set for both values, but gets a popup only on alert,
        // reusing the terminalHacked prefab with new text.
        if(securityObj.isLocalPlayer)
        {
            SecurityUIController.singleton.ChangeStatus(alert ? "Alert" : "Patrol");
            if (!alert)
                return;
            GameObject obj = Instantiate(terminalHacked, GameObject.Find("/Canvas").transform);
            obj.GetComponentInChildren<Text>().text = "The hacker has been spotted";
        }
            
    }

    public void NeutraliseHacker()
    {
        // Setting all three states lets OnChangeServerState show the win and lose menus on each
        // peer.
        serverState = CurrentState.SecurityWin;
        hackerState = CurrentState.SecurityWin;
        securityState = CurrentState.SecurityWin;
    }



    void Awake()
    {
        singleton = this;
        // Defaults set before Start: no seed, a 40 second countdown, and waiting for clients.
        mapSeed = -1;
        preGameCounter = 40;
        serverState = CurrentState.WaitForClients;
    }

    // Start is called before the first frame update
    void Start()
    {
        hackerSpawnPoint = -1;
    }

    // Update is called once per frame
    void Update()
    {
        if(isServer)
        {
            // Only the server advances the state machine; in Ready it returns early.
            switch (serverState)
            {
                case CurrentState.Ready:
                    return;
                case CurrentState.WaitForClients:
                    // Both sides must report WaitForClients before all three states move on
                    // together.
                    if (hackerState == CurrentState.WaitForClients && securityState == CurrentState.WaitForClients)
                        serverState = hackerState = securityState = CurrentState.WaitForReady;
                    break;
                case CurrentState.WaitForReady:
                    if(mapSeed == -1)
                    {
                        // GenMap is called directly here so the server builds the map too.
                        mapSeed = Random.Range(0, 10000);
                        GenMap(mapSeed);
                    }
                    if (hackerState == CurrentState.Ready && securityState == CurrentState.Ready)
                    {
                        serverState = hackerState = securityState = CurrentState.PreGame;
                        // Ready from both sides starts PreGame: the device list is reset, the
                        // first countdown tick is scheduled in one second, and the server panel
                        // and drone manager are shown.
                        Device.devices = new List<Device>();

                        Invoke("PreGameCountDown", 1);
                        CanvasSwitch.ChangePanel("ServerPreGame", true);
                        droneManager.gameObject.SetActive(true);
                    }
                    break;
                case CurrentState.PreGame:
                    // Return cuts a countdown above 5 down to 5, so PreGameCountDown reaches zero
                    // five ticks later.
                    if (Input.GetKeyDown(KeyCode.Return) && preGameCounter > 5)
                        preGameCounter = 5;
                    break;
                case CurrentState.Game:

                    // The server keeps its own puppet, loaded from a separate prefab, and
                    // recreates it whenever it is missing.
                    if(hackerCharacter == null)
                    {
                        var puppetPrefab = Resources.Load("Hacker/HackerPuppetServer") as GameObject;
                        hackerCharacter = Instantiate(puppetPrefab, hackerPos, Quaternion.identity).GetComponent<HackerPuppet>();
                    }
                    break;

            }
        }
    }
}
