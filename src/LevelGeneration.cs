/*
 * Builds a random level in Awake. GenerateLevel lays out a HOR_SIZE by VERT_SIZE grid of linked
 * LevelBlocks centred on the origin, may add one extra block above or below each column, marks the
 * entrance, server and two exits, then cuts some horizontal links. SpawnLevel chooses a prefab and
 * rotation for each block from its linked sides and places it at 30-unit spacing. SpawnTerminals
 * then picks three spots from TerminalPoint-tagged objects in the spawned rooms. Blocks are keyed
 * by "x,y" strings throughout.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelGeneration : MonoBehaviour
{
    public List<GameObject> blocks_1d;
    public List<GameObject> blocks_2d_i;
    public List<GameObject> blocks_2d_l;
    public List<GameObject> blocks_3d;
    public List<GameObject> blocks_4d;
    public List<GameObject> blocks_ent;
    public List<GameObject> blocks_serv;

    public GameObject terminalPrefab;
    public GameObject hackerPrefab;
    public GameObject exitDoorPrefab;

    public Material redMaterial;

    /// <summary>
    /// Awake adds 0 or 1 to HOR_SIZE, so the grid is 5 or 6 columns wide.
    /// </summary>
    private int HOR_SIZE = 5;
    private int VERT_SIZE = 3;

    /// <summary>
    /// A sentinel neighbour placed off the grid. Exit blocks link to it, so they count an extra
    /// open side toward the outside.
    /// </summary>
    private LevelBlock dummyBlock;
    private Dictionary<string, LevelBlock> blocks;

    /// <summary>
    /// Links the new block both ways with any existing neighbours. Dictionary.Add throws if the
    /// coordinate is already taken.
    /// </summary>
    void AddBlock(int x, int y)
    {
        LevelBlock block = new LevelBlock(x, y);
        if (blocks.ContainsKey((x - 1) + "," + y))
        {
            block.left = blocks[(x - 1) + "," + y];
            blocks[(x - 1) + "," + y].right = block;
        }
        if (blocks.ContainsKey((x + 1) + "," + y))
        {
            block.right = blocks[(x + 1) + "," + y];
            blocks[(x + 1) + "," + y].left = block;
        }
        if (blocks.ContainsKey(x + "," + (y - 1)))
        {
            block.down = blocks[x + "," + (y - 1)];
            blocks[x + "," + (y - 1)].up = block;
        }
        if (blocks.ContainsKey(x + "," + (y + 1)))
        {
            block.up = blocks[x + "," + (y + 1)];
            blocks[x + "," + (y + 1)].down = block;
        }
        blocks.Add(x + "," + y, block);
    }

    void AddExit(bool up)
    {
        // Picks a column in the right half. With HOR_SIZE 5, Range(3, 5) gives 3 or 4, which
        // becomes 1 or 2 after the shift. With 6, it gives 1 to 3.
        int x = Random.Range((HOR_SIZE + 1) / 2, HOR_SIZE);
        x -= (HOR_SIZE - 1) / 2;
        // With VERT_SIZE 3, this gives 1 for the top row and -1 for the bottom row.
        int y = up ? VERT_SIZE - 1 : 0;
        y -= (VERT_SIZE - 1) / 2;
        // If an extra block was added beyond that edge of the column, the exit moves onto it
        // so it stays on the outermost row.
        if (up)
        {
            if (blocks.ContainsKey(x + "," + (y + 1)))
                y++;
        }
        else
        {
            if (blocks.ContainsKey(x + "," + (y - 1)))
                y--;
        }
        string s = x + "," + y;
        // Type 3 marks an exit.
        blocks[s].type = 3;
        if (up)
            blocks[s].up = dummyBlock;
        else
            blocks[s].down = dummyBlock;
    }

    void GenerateLevel()
    {
        blocks = new Dictionary<string, LevelBlock>();

        dummyBlock = new LevelBlock(-100, -100);

        for (int i = 0; i < HOR_SIZE; i++)
        {
            // Centres the columns: 5 gives -2..2 and 6 gives -2..3.
            int j = i - (HOR_SIZE - 1) / 2;

            for (int k = 0; k < VERT_SIZE; k++)
            {
                int l = k - (VERT_SIZE - 1) / 2;
                
                AddBlock(j, l);
            }

            // Half the columns get one extra block, equally likely above or below. With VERT_SIZE
            // 3, that is row -2 or row 2.
            if (Random.Range(0, 2) == 1)
            {
                if (Random.Range(0, 2) == 1)
                {
                    AddBlock(j, (1 - VERT_SIZE) / 2 - 1);
                }
                else
                {
                    AddBlock(j, VERT_SIZE / 2 + 1);
                }
            }
        }

        // The entrance is the leftmost column at row 0. Integer division truncates toward zero, so
        // (1 - 5) / 2 and (1 - 6) / 2 both give -2, the key "-2,0".
        blocks[(1 - HOR_SIZE) / 2 + ",0"].type = 1;
        // The server sits at the centre block.
        blocks["0,0"].type = 2;
        // The two exits are chosen independently, so they may fall in the same column.
        AddExit(true);
        AddExit(false);
        
        // Cut some connections
        for (int i = 1; i < HOR_SIZE; i++)
        {
            int j = i - (HOR_SIZE - 1) / 2;
            
            // Range(-1, 2) gives a row from -1 to 1 for VERT_SIZE 3, so only base rows are picked.
            int k = Random.Range((1 - VERT_SIZE) / 2, (VERT_SIZE) / 2 + 1);

            LevelBlock block1 = blocks[j + "," + k];
            LevelBlock block2 = blocks[(j - 1) + "," + k];

            // A link is cut only between two normal blocks, so the entrance, server and exits keep
            // their connections.
            if (block2.type == 0 && block1.type == 0)
            {
                block2.right = null;
                block1.left = null;
            }
        }
    }

    void SpawnLevel()
    {
        foreach (KeyValuePair<string, LevelBlock> b in blocks)
        {
            LevelBlock block = b.Value;
            GameObject prefab = null;
            int rotation = 0;
            // Normal and exit blocks choose a piece by how many neighbours they link to.
            if (block.type == 0 || block.type == 3)
            {
                int sides = (block.left == null ? 0 : 1)
                          + (block.right == null ? 0 : 1)
                          + (block.up == null ? 0 : 1)
                          + (block.down == null ? 0 : 1);
                if (sides == 1)
                {
                    // With one open side, orientation is up 0, right 1, down 2 or left 3. The
                    // rotation is 90 * orientation + 90, so an opening on the left gives 360.
                    int orientation = (block.right == null ? 0 : 1)
                                    + (block.down == null ? 0 : 2)
                                    + (block.left == null ? 0 : 3);
                    prefab = blocks_1d[Random.Range(0, blocks_1d.Count)];
                    rotation = 90 * orientation + 90;
                }
                if (sides == 2)
                {
                    // A bitmask of open sides: up 1, right 2, down 4, left 8.
                    int orientation = (block.up == null ? 0 : 1)
                                    + (block.right == null ? 0 : 2)
                                    + (block.down == null ? 0 : 4)
                                    + (block.left == null ? 0 : 8);
                    // A mask of 5 (up and down) or 10 (left and right) is a straight piece. The
                    // random extra 180 degrees flips it without changing the openings.
                    if (orientation == 5 || orientation == 10)
                    {
                        prefab = blocks_2d_i[Random.Range(0, blocks_2d_i.Count)];
                        rotation = (orientation == 5 ? 0 : 90) + Random.Range(0, 2) * 180;
                    }
                    else
                    {
                        // Corner masks map to 1..4: 3 gives 1, 6 gives 2, 12 gives (21 - 12) / 3 =
                        // 3, and 9 gives 4.
                        int orientation_2 = orientation > 6 ? (21 - orientation) / 3 : orientation / 3;
                        prefab = blocks_2d_l[Random.Range(0, blocks_2d_l.Count)];
                        rotation = 90 * orientation_2;
                    }
                }
                if (sides == 3)
                {
                    // With three open sides, orientation names the closed side: up 0, right 1,
                    // down 2, left 3. So a closed top gives a rotation of -90.
                    int orientation = (block.right == null ? 1 : 0)
                                    + (block.down == null ? 2 : 0)
                                    + (block.left == null ? 3 : 0);
                    prefab = blocks_3d[Random.Range(0, blocks_3d.Count)];
                    rotation = 90 * orientation - 90;
                }
                if (sides == 4)
                {
                    prefab = blocks_4d[Random.Range(0, blocks_4d.Count)];
                    rotation = 90 * Random.Range(0, 4);
                }
            }
            // Entrance and server rooms ignore links and keep a rotation of 0.
            if (block.type == 1)
                prefab = blocks_ent[Random.Range(0, blocks_ent.Count)];
            if (block.type == 2)
                prefab = blocks_serv[Random.Range(0, blocks_serv.Count)];
            if (prefab != null)
            {
                // Grid units are multiplied by 30 for world placement. Grid y is stored in z.
                GameObject instance = Instantiate(prefab, block.position * 30, Quaternion.Euler(new Vector3(0, rotation, 0)), transform);
                if (block.type == 3)
                {
                    // The door sits 15 units, half a block, toward the outer edge: +z for a top
                    // exit, -z for a bottom one, turned 180 degrees at the bottom.
                    Vector3 exitPos = block.position * 30 + Vector3.forward * (block.position.z > 0 ? 15 : -15);
                    Instantiate(exitDoorPrefab, exitPos, Quaternion.Euler(0, block.position.z > 0 ? 0 : 180, 0), instance.transform);

                    // Searches the whole scene and acts only on tagged floors inside this exit
                    // room. Each one's parent renderer gets redMaterial and the tagged object is
                    // destroyed.
                    foreach (GameObject go in GameObject.FindGameObjectsWithTag("BlueprintFloor"))
                    {
                        if (go.transform.IsChildOf(instance.transform))
                        {
                            go.transform.parent.gameObject.GetComponentInChildren<MeshRenderer>().material = redMaterial;
                            Destroy(go);
                        }
                    }

                    // FindGameObjectsWithTag returns only active objects, so disabling these
                    // points keeps SpawnTerminals out of exit rooms.
                    instance.transform.Find("TerminalPoints").gameObject.SetActive(false);
                }
            }
            else
            {
                // Reached when no branch picked a prefab, for example a normal block with no
                // linked sides.
                Debug.Log("Empty block at " + block.position);
            }
        }
    }

    void SpawnTerminals()
    {
        GameObject[] termPoints = GameObject.FindGameObjectsWithTag("TerminalPoint");

        List<GameObject> chosenPoints = new List<GameObject>();

        // Places exactly three terminals.
        for (int i = 0; i < 3; i++)
        {
            bool valid = false;
            GameObject terminalPoint = null;

            while (!valid)
            {
                terminalPoint = termPoints[Random.Range(0, termPoints.Length)];
                // Keeps drawing until a point is more than 60 units from the origin (squared,
                // 3600) and at least 50 units from every point already chosen.
                if (terminalPoint.transform.position.sqrMagnitude > 30 * 30 * 4)
                {
                    valid = true;
                    foreach (GameObject go in chosenPoints)
                    {
                        if (Vector3.Distance(go.transform.position, terminalPoint.transform.position) < 50)
                            valid = false;
                    }
                }
            }

            chosenPoints.Add(terminalPoint);

            // Each terminal is parented to its chosen point.
            Instantiate(terminalPrefab, terminalPoint.transform.position, terminalPoint.transform.rotation, terminalPoint.transform);
        }
    }

    void SpawnHacker(int spawnPointIndex)
    {
        // The index refers to the order FindGameObjectsWithTag returns.
        GameObject hackerSpawn = GameObject.FindGameObjectsWithTag("SpawnPoint")[spawnPointIndex];
        Instantiate(hackerPrefab, hackerSpawn.transform.position, hackerSpawn.transform.rotation);
    }

    void SpawnHacker()
    {
        SpawnHacker(Random.Range(0, GameObject.FindGameObjectsWithTag("SpawnPoint").Length));
    }

	void Awake()
    {
        HOR_SIZE += Random.Range(0, 2);
        GenerateLevel();
        SpawnLevel();
        // These run in this order because the terminal search needs the rooms spawned and the exit
        // points disabled first.
        SpawnTerminals();
    }

    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// A grid node. type is 0 for normal, 1 for entrance, 2 for server and 3 for exit. A null
    /// neighbour link means no opening on that side.
    /// </summary>
    class LevelBlock
    {
        public LevelBlock left, right, up, down;
        public Vector3 position;
        public int type;

        public LevelBlock(float x, float y)
        {
            // Grid y is stored in z so that position * 30 gives the world placement directly.
            position = new Vector3(x, 0, y);
            left = null;
            right = null;
            up = null;
            down = null;
            type = 0;
        }

        public override string ToString()
        {
            string[] typeString = { "Normal", "Entrance", "Server" };
            return "Position: " + position
                + "\n- Type: " + typeString[type]
                + "\n- Left: " + (left == null ? "NONE" : left.ShortString())
                + "\n- Right: " + (right == null ? "NONE" : right.ShortString())
                + "\n- Up: " + (up == null ? "NONE" : up.ShortString())
                + "\n- Down: " + (down == null ? "NONE" : down.ShortString());
        }

        public string ShortString()
        {
            return "Position: " + position;
        }
    }
}
