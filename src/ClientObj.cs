/*
 * Player object that, on the server, assigns each connecting player a team and passes the hacker's
 * actions into the shared SyncDB singleton, and on clients reacts to team and state changes. The
 * first player to report WaitForClients becomes Hacker and the second becomes Security. The team
 * SyncVar then reaches every client through OnChangePlayerTeam, which registers the object in
 * SyncDB and, for the local player, subscribes OnStateChange. When that player's own state reaches
 * PreGame, the role-specific object and component are enabled.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ClientObj : NetworkBehaviour
{
    public enum PlayerTeam { None, Hacker, Security }

    /// <summary>
    /// Because a hook is set, the hook has to store the new value itself, which OnChangePlayerTeam
    /// does.
    /// </summary>
    [SyncVar(hook="OnChangePlayerTeam")] public PlayerTeam team;

    public GameObject hackerOnly;
    public GameObject securityOnly;
    public GameObject camPrefab;

    [Command]
    public void Cmd_ChangeStatus(SyncDB.CurrentState state)
    {
        SyncDB data = SyncDB.singleton;
        if(state == SyncDB.CurrentState.WaitForClients)
        {
            // nrOfPlayers is counted by the network manager on connect, so the first player to
            // report gets Hacker and the second gets Security; any other count leaves the team
            // unchanged.
            if (data.nrOfPlayers == 1)
            {
                team = PlayerTeam.Hacker;
                data.hackerObj = this;
            }
            if (data.nrOfPlayers == 2)
            {
                team = PlayerTeam.Security;
                data.securityObj = this;
            }
        }
        // Any team other than Hacker, including None, writes to securityState.
        if (team == PlayerTeam.Hacker)
            data.hackerState = state;
        else data.securityState = state;
    }

    [Command]
    public void Cmd_RefreshHackerPos(Vector3 pos)
    {
        SyncDB data = SyncDB.singleton;
        data.hackerPos = pos;
        if(data.hackerCharacter!=null)
        {
            data.hackerCharacter.transform.position = pos;
        }

    }

    [Command]
    public void Cmd_ChangeHackerStand(int posture)
    {
        SyncDB.singleton.hackerPosture = posture;
    }
    [Command]
    public void Cmd_HackTerminal()
    {
        SyncDB.singleton.nrOfTerminalsHacked += 1;
        ServerInGameStats.AddToTerminals();
    }

    [Command]
    public void Cmd_HackerExit()
    {
        SyncDB data = SyncDB.singleton;
        data.serverState = SyncDB.CurrentState.HackerWin;
        data.hackerState = SyncDB.CurrentState.HackerWin;
        data.securityState = SyncDB.CurrentState.HackerWin;
    }

    [Command]public void Cmd_SpawnCam(Vector3 pos, Quaternion rot)
    {
        GameObject spawnedCam = Instantiate(camPrefab, pos, rot);
        NetworkServer.Spawn(spawnedCam);
        // These components are added to the server's instance after it is spawned, so they exist
        // on the server copy only.
        spawnedCam.AddComponent<CCTVCamRotation>();
        spawnedCam.AddComponent<CCTVRaycasting>();
    }

    [Command]
    public void Cmd_SpawnDrone(Vector3 pos)
    {
        DroneManager.singleton.SpawnDrone(pos);
    }

    /// <summary>
    /// deviceID must refer to a Drone, since the device is cast without a check.
    /// </summary>
    [Command]
    public void Cmd_ChangeDroneTarget(int deviceID, Vector3 pos)
    {
        ((Drone)Device.GetDevice(deviceID)).droneMovement.SetTarget(pos);
    }

    //CLIENT-SIDE-----------------------------

    void OnChangePlayerTeam(PlayerTeam _team)
    {
        SyncDB data = SyncDB.singleton;
        team = _team;
        if (team == PlayerTeam.Hacker)
            data.hackerObj = this;
        if (team == PlayerTeam.Security)
            data.securityObj = this;
        
        // Only the owning client listens for state changes, so role setup happens once, on that
        // player's machine.
        if (isLocalPlayer)
        {
            data.onStateChange.AddListener(OnStateChange);
        }
    }

    void OnStateChange()
    {
        if(team == PlayerTeam.None)
        {
            Debug.Log("'None' team invoke");
            return;
        }
        SyncDB data = SyncDB.singleton;
        bool hacker = (team == PlayerTeam.Hacker);
        // Each player checks its own team's state, so the hacker and security can enter PreGame
        // independently.
        if((hacker ? data.hackerState : data.securityState) == SyncDB.CurrentState.PreGame)
        {
            if(hacker)
            {
                hackerOnly.SetActive(true);
                gameObject.AddComponent<HackerObj>();
                CanvasSwitch.ChangePanel("HackerPreGame", true);
            }
            else
            {
                securityOnly.SetActive(true);
                gameObject.AddComponent<SecurityObj>();
            }
        }
    }




    // Start is called before the first frame update
    void Start()
    {
        // The local player asks the server for a team; other players' copies that already carry a
        // team replay the hook, because it does not fire for the value received on spawn.
        if (isLocalPlayer)
            Cmd_ChangeStatus(SyncDB.CurrentState.WaitForClients);
        else if (team != PlayerTeam.None)
            OnChangePlayerTeam(team);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
