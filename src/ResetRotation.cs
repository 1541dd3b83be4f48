using UnityEngine;

public class ResetRotation : MonoBehaviour
{
    public Vector3 rotationToReset;
    // Start is called before the first frame update
    void Start()
    {
        // Sets a fixed world rotation once at start, whatever the parent's rotation.
        transform.rotation = Quaternion.Euler(rotationToReset);
    }
}
