using UnityEngine;

public class CCTVCamRotation : MonoBehaviour
{
    public float speed = 25;
    float offset;
    float startingRot;


    // Start is called before the first frame update
    void Start()
    {
        startingRot = transform.rotation.eulerAngles.y;
        // Random phase so cameras do not sweep in step.
        offset = Random.Range(-60f, 60f);
    }

    // Update is called once per frame
    void Update()
    {
        // Sweeps 180 degrees back and forth, and the clamp holds it at the ends so it pauses past
        // ±60.
        float angle = Mathf.PingPong(speed * Time.time + offset, 180) - 90;
        angle = Mathf.Clamp(angle, -60, 60);
        // Extra 180 turns the model to face opposite its placed rotation.
        transform.rotation = Quaternion.Euler(0, angle + startingRot + 180, 0);
    }
}
