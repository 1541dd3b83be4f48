/*
 * Moves the hacker character from axis input relative to the camera focus, and toggles running and
 * crouching with Shift and Control. Each toggle reports the posture to the server as 0 for
 * standing, 1 for running and 2 for crouching. Movement stops while moveEnabled is false or
 * outOfFocus is true.
 */
using UnityEngine;

public class PlayerControls : MonoBehaviour
{
    public float speed;
    public float runningSpeed, crouchingSpeed;
    public Animator sarahAnimator;
    public Transform camFocus;
    public bool moveEnabled, outOfFocus;

    private bool running, crouching;
    private Rigidbody rbody;
    // Start is called before the first frame update
    void Start()
    {
        running = false;
        crouching = false;
        moveEnabled = true;
        outOfFocus = false;
        rbody = gameObject.GetComponent<Rigidbody>();
    }

    void MovementInput()
    {
        // Crouching overrides running, so crouching while running uses crouchingSpeed.
        float currentSpeed = (crouching) ? crouchingSpeed : ((running) ? runningSpeed : speed);
        Vector3 movementInput = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        if(movementInput.magnitude > 0)
        {
            Vector3 focusingAngle = camFocus.rotation.eulerAngles;
            // Lerping at 0.3 each frame turns the body gradually toward the camera's yaw instead
            // of snapping.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, focusingAngle.y, 0), 0.3f); //Player rotation
            camFocus.rotation = Quaternion.Euler(focusingAngle);
            // The model turns to face the input direction relative to the body, blended halfway
            // with its previous rotation.
            sarahAnimator.transform.rotation = Quaternion.Lerp(transform.rotation * Quaternion.LookRotation(movementInput, Vector3.up), sarahAnimator.transform.rotation, 0.5f); //Exclusive character rotation
        }
        sarahAnimator.SetFloat("Speed", movementInput.magnitude);
        sarahAnimator.SetBool("Sprint", running);
        sarahAnimator.SetBool("Crouch", crouching);
        // Holds the model at its parent's origin so it stays on the body.
        sarahAnimator.transform.localPosition = Vector3.zero;
        // Normalizing keeps diagonal input as fast as straight input, and zero input yields zero
        // velocity.
        movementInput = transform.TransformDirection(movementInput.normalized * currentSpeed);
        // The 0.3 blend eases velocity toward the target over several frames rather than setting
        // it at once.
        rbody.velocity = Vector3.Lerp(rbody.velocity, movementInput, 0.3f);
    }

    // Update is called once per frame
    void Update()
    {
        if (moveEnabled && !outOfFocus)
        {
            MovementInput();

            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                running = !running;
                // Both keys compute the posture the same way, with crouching taking priority over
                // running.
                SyncDB.singleton.hackerObj.Cmd_ChangeHackerStand(crouching ? 2 : (running ? 1 : 0));
            }
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                crouching = !crouching;
                SyncDB.singleton.hackerObj.Cmd_ChangeHackerStand(crouching ? 2 : (running ? 1 : 0));
            }
        }
        else
            rbody.velocity = Vector3.zero;
    }
}
