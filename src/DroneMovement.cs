/*
 * Runs each drone through a small state machine. Scanning spins in place for a random time, and
 * Moving follows an A* path to a random waypoint. Alerted follows a path to the shared alert
 * point, then to a jittered spot near it, and Shooting holds still for two seconds. ChangeState
 * resets the data for the new state and copies it onto the Drone component. SetTarget enters
 * Moving toward a chosen point instead, and Update advances the current state each frame, falling
 * back to Scanning when a path is missing or finished.
 */
using UnityEngine;
using UnityEngine.Networking;

public class DroneMovement : MonoBehaviour
{
    public float scanSpeed, moveSpeed, agroMoveSpeed;
    float scanTimer, shootingTimer;

    public Pathfinder pathfinder;
    public DroneManager manager;

    Pathfinder.Path path;
    Vector3 agroPos;

    public enum AIState { Scanning = 0, Moving = 1, Alerted = 2, Shooting = 3}
    public AIState state;

    Animator animator;

    public void ChangeState(AIState newState)
    {
        state = newState;
        // The copy on Drone is what the device list and CCTVRaycasting read.
        GetComponent<Drone>().state = newState;
        if (state == AIState.Scanning)
        {
            path = null;
            // 720 degrees at 120 degrees per second is 6 seconds; scaling by 0.5 to 1.5 gives 3 to
            // 9 seconds, one to three full turns.
            scanTimer = 720 / scanSpeed;
            scanTimer *= Random.Range(0.5f, 1.5f);
            animator.SetFloat("Speed", 0);
        }
        if (state == AIState.Moving)
        {
            // RandomPath can return null; Update then drops back to Scanning.
            path = pathfinder.RandomPath(transform.position);
            animator.SetFloat("Speed", 1);
        }
        if (state == AIState.Alerted)
        {
            agroPos = manager.agroPoint.position;
            // The path leads to the exact alert point; the jitter below only changes the last
            // approach.
            path = pathfinder.AStarThat(transform.position, agroPos);
            // These are integer ranges, so each offset is one of -2, -1, 0 or 1.
            agroPos += new Vector3(Random.Range(-2,2), 0, Random.Range(-2,2));
            animator.SetFloat("Speed", 1);
        }
        if (state == AIState.Shooting)
        {
            path = null;
            shootingTimer = 2.0f;
            animator.SetFloat("Speed", 0);
        }
    }
    public void SetTarget(Vector3 pos)
    {
        // Skips ChangeState so no random path is built; the path goes to pos.
        state = AIState.Moving;
        GetComponent<Drone>().state = AIState.Moving;
        path = pathfinder.AStarThat(transform.position, pos);
        animator.SetFloat("Speed", 1);
    }

    // Start is called before the first frame update
    void Start()
    {
        path = null;
        // These overwrite any values set in the editor.
        scanSpeed = 120;
        moveSpeed = 4;
        agroMoveSpeed = 8;
        // The animator has to be fetched before ChangeState, which sets its Speed.
        animator = gameObject.GetComponent<Animator>();
        ChangeState(AIState.Scanning);
    }

    bool GoThere(Vector3 targetPos)
    {
        Vector3 d = targetPos - transform.position;
        // Snaps into place once within about 0.22 units (the square root of 0.05).
        if(d.sqrMagnitude <= 0.05f)
        {
            transform.position = targetPos;
            return true;
        } 
        // Every state other than Moving uses the faster alert speed.
        float mSpeed = (state == AIState.Moving) ? moveSpeed : agroMoveSpeed;
        transform.position += d.normalized * Time.deltaTime * mSpeed;
        Quaternion newRotation = Quaternion.LookRotation(targetPos - transform.position);
        // Eases 10% of the way toward the new heading each frame, so turning speed depends on
        // frame rate.
        transform.rotation = Quaternion.Lerp(transform.rotation, newRotation, 0.1f);

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // The states are tested with separate ifs, so a change can run the next state's block in
        // the same frame; for example, Scanning turning to Moving starts moving at once.
        if(state == AIState.Scanning)
        {
            if(scanTimer > 0)
            {
                scanTimer -= Time.deltaTime;
                transform.Rotate(Vector3.up * Time.deltaTime * scanSpeed);
            }
            else
            {
                ChangeState(AIState.Moving);
            }
            
        } 
        if(state == AIState.Moving || state == AIState.Alerted)
        {
            // A null path means no route was found, so the drone scans again.
            if(path == null)
            {
                ChangeState(AIState.Scanning);
                Debug.Log("Error?");
                return;
            }
            PathPoint targetPoint = path.GetCurrentTarget();
            // A null target means every waypoint has been reached.
            if (targetPoint == null)
            {
                if (state == AIState.Moving)
                    ChangeState(AIState.Scanning);
                else if (state == AIState.Alerted)
                {
                    // Alerted only ends once the jittered point past the last waypoint is reached.
                    if (GoThere(agroPos))
                        ChangeState(AIState.Scanning);
                }
            }
            else
            {
                Vector3 targetPos = targetPoint.transform.position;
                if (GoThere(targetPos))
                {
                    // Moves on to the next waypoint.
                    path.currentIndex++;
                }
            }
        }
        if(state == AIState.Shooting)
        {
            if(shootingTimer > 0)
            {
                shootingTimer -= Time.deltaTime;
            }
            else
            {
                ChangeState(AIState.Scanning);
            }
        }
    }
}
