/*
 * Mirrors a remotely controlled character. It eases toward the last position given to Move, turns
 * to face its direction of travel, and feeds posture and an estimated speed into the child
 * Animator. In serverMode, Update does nothing.
 */
using UnityEngine;

public class HackerPuppet : MonoBehaviour
{
    private Vector3 pos;
    private int posture;
    private float speed;
    private Animator sarah;
    public bool serverMode;

    public void Move(Vector3 newPos)
    {
        pos = newPos;
    }

    public void ChangeStand(int stand)
    {
        posture = stand;
    }

    void Start()
    {
        sarah = gameObject.GetComponentInChildren<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        if (serverMode)
            return;
        // The speed is a running average: each frame adds the squared gap divided by deltaTime,
        // then halves the total, so 0.4 followed by a new 0.2 gives 0.3.
        speed += (transform.position - pos).sqrMagnitude / Time.deltaTime;
        speed /= 2;
        sarah.SetBool("Sprint", posture == 1);
        sarah.SetBool("Crouch", posture == 2);
        sarah.SetFloat("Speed", speed);
        sarah.transform.localPosition = Vector3.zero;
        transform.position = Vector3.Lerp(transform.position, pos, 0.1f);
        // The puppet turns only while its speed is above the threshold, so a stopped puppet keeps
        // its facing.
        if(speed > 0.1f)
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(pos - transform.position), 0.1f);
    }
}
