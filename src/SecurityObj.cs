/*
 * Runs on the security player's object. At start it loads the hacker canvas, and it switches to
 * the security game panel once, when the shared server state reaches PreGame. During Game it
 * spawns a hacker puppet at the synced position whenever SyncDB holds none.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SecurityObj : NetworkBehaviour
{
    ClientObj client;
    SyncDB data;
    bool inGame;

    void SpawnHacker()
    {
        var puppetPrefab = Resources.Load("Hacker/HackerPuppet") as GameObject;
        data.hackerCharacter = Instantiate(puppetPrefab, data.hackerPos, Quaternion.identity).GetComponent<HackerPuppet>();
    }
    void Start()
    {

        client = GetComponent<ClientObj>();
        data = SyncDB.singleton;
        inGame = false;
        Instantiate((GameObject)Resources.Load("Hacker/HackerCanvas"), Vector3.zero, Quaternion.identity);
    }

    // Update is called once per frame
    void Update()
    {
        if (!inGame && data.serverState == SyncDB.CurrentState.PreGame)
        {
            CanvasSwitch.ChangePanel("SecurityGame", false);
            inGame = true;
        }
        if (data.serverState == SyncDB.CurrentState.Game && data.hackerCharacter == null)
        {
            SpawnHacker();
        }
    }
}
