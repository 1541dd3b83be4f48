/*
 * Added to the hacker's client object once it enters PreGame. When the server state becomes Game,
 * it spawns the hacker character locally and then sends that character's position to the server
 * every frame.
 */
using UnityEngine;
using UnityEngine.Networking;

public class HackerObj : NetworkBehaviour
{
    ClientObj client;
    GameObject hackerCharacter;
    SyncDB data;

    void SpawnHacker(int spawnPointIndex)
    {
        GameObject hackerPrefab = (GameObject)Resources.Load("Hacker/HackerPlayer");
        GameObject spawnPoint = GameObject.FindGameObjectsWithTag("SpawnPoint")[spawnPointIndex];
        hackerCharacter = Instantiate(hackerPrefab, spawnPoint.transform.position, spawnPoint.transform.rotation);
    }

    /// <summary>
    /// A hackerSpawnPoint of -1 picks a random choice from 0 to one less than the number of spawn
    /// points. Choice 0 matches a point with absolute z under 1, choice 1 a point with z above 30,
    /// and choice 2 a point with z below -30. If several points match, the last one in the list
    /// wins.
    /// </summary>
    void SpawnHacker()
    {
        int spawnChoice = data.hackerSpawnPoint;
        int spawnPointIndex = -1;
        GameObject[] activeSpawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
        if (spawnChoice == -1)
            spawnChoice = Random.Range(0, activeSpawnPoints.Length);
        for (int x=0;x<activeSpawnPoints.Length;x++)
        {
            Vector3 spawnPos = activeSpawnPoints[x].transform.position;
            if (spawnChoice == 0 && Mathf.Abs(spawnPos.z) < 1)
                spawnPointIndex = x;
            if (spawnChoice == 1 && spawnPos.z > 30)
                spawnPointIndex = x;
            if (spawnChoice == 2 && spawnPos.z < -30)
                spawnPointIndex = x; 
        }
        SpawnHacker(spawnPointIndex);
    }
    
    // Start is called before the first frame update
    void Start()
    {
        client = GetComponent<ClientObj>();
        data = SyncDB.singleton;
    }

    // Update is called once per frame
    void Update()
    {
        if (data.serverState == SyncDB.CurrentState.Game)
        {
            // The character is spawned on the first Game frame only; later frames just report its
            // position.
            if (hackerCharacter == null)
                SpawnHacker();
            client.Cmd_RefreshHackerPos(hackerCharacter.transform.position);

        }
        
    }
}
