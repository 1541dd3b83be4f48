using UnityEngine;
using UnityEngine.Networking;

public class IconCollider : MonoBehaviour
{
    [HideInInspector]
    public Device device;

    // Start is called before the first frame update
    void Start()
    {
        // Expects the parent object to carry the Device this icon stands for.
        device = transform.parent.gameObject.GetComponent<Device>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
