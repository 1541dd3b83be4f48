using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    public float time;
    
    void _Destroy()
    {
        Destroy(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        // Time counts from Start, not from when the component was created.
        Invoke("_Destroy", time);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
