/*
 * Keeps SyncDB's player count in step with server connections and ends the match when a player
 * leaves after the waiting phase.
 */
using UnityEngine;
using UnityEngine.Networking;

public class CustomNetworkManager : NetworkManager
{

    public override void OnServerConnect(NetworkConnection conn)
    {
        base.OnServerConnect(conn);
        SyncDB.singleton.nrOfPlayers += 1;
    }

    public override void OnServerDisconnect(NetworkConnection conn)
    {
        base.OnServerDisconnect(conn);
        SyncDB data = SyncDB.singleton;
        data.nrOfPlayers -= 1;
        // Example: with two players in Game, one disconnects and the count drops to 1, so every
        // state becomes ErrorEnd and the server stops; while still waiting, leaving changes only
        // the count.
        if(data.nrOfPlayers < 2 && data.serverState != SyncDB.CurrentState.WaitForClients)
        {
            data.serverState = SyncDB.CurrentState.ErrorEnd;
            data.hackerState = SyncDB.CurrentState.ErrorEnd;
            data.securityState = SyncDB.CurrentState.ErrorEnd;
            StopServer();
        }
    }


    // Use this for initialization
    void Start()
    {
       
    }
	
	// Update is called once per frame
	void Update()
    {
		
	}
}
