using UnityEngine;

public class RemoveForHacker : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Requires hackerObj to be set when this starts; the security player keeps the object.
        if(SyncDB.singleton.hackerObj.isLocalPlayer)
        {
            Destroy(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
