/*
 * Lets a camera or drone spot the hacker puppet: once a target is found, a check runs every 0.3
 * seconds that tests range, horizontal field of view and line of sight, cheapest test first. When
 * all three pass, it raises an alert on every drone through DroneManager. A drone also switches to
 * Shooting, turns to face the target and gets a one-in-four roll to neutralise the hacker.
 */
using UnityEngine;

public class CCTVRaycasting : MonoBehaviour
{
    Transform target;
    Device device;
    SyncDB data;
    Camera cam;
    bool shoot;

    bool CheckDistance(Vector3 trg, float distance)
    {
        // Compares squared lengths so no square root is needed; a range of 10 means the squared
        // offset must be under 100.
        return (trg - transform.position).sqrMagnitude < distance * distance;
    }
    bool CheckWithCam(Vector3 trg)
    {
        float camRot = transform.rotation.eulerAngles.y;
        float rayRot = Quaternion.LookRotation(trg - transform.position).eulerAngles.y;
        // Folds the yaw difference into 0 to 180; for a camera yaw of 350 and a ray yaw of 10,
        // Repeat(-340, 360) gives 20.
        rayRot = Mathf.Repeat(rayRot - camRot, 360f);
        rayRot = rayRot > 180 ? 360 - rayRot : rayRot;
        float camAngle = cam.fieldOfView * Mathf.Deg2Rad;
        // Turns the vertical field of view into a horizontal one: for 60 degrees at 16:9, tan(30)
        // × 1.778 ≈ 1.026, so atan gives about 45.7 and the full width is about 91.5 degrees.
        // Pitch is never tested.
        camAngle = 2f * Mathf.Atan(Mathf.Tan(camAngle / 2f) * cam.aspect) * Mathf.Rad2Deg;

        return Mathf.Abs(rayRot) < camAngle / 2f;
    }

    bool CheckWithRaycast(Vector3 trg)
    {
        float dist = Vector3.Distance(trg, transform.position);
        // No layer mask is used, so any collider on the segment blocks sight.
        if (Physics.Raycast(transform.position, trg - transform.position, dist)) return false;
        return true;
    }


    void CheckForHacker()
    {
        Vector3 HackerPos = target.position + Vector3.up;
        // A posture of 0 gives range 10, 1 gives 15, and any other value gives 5.
        float checkDistance = data.hackerPosture == 0 ? 10 : (data.hackerPosture == 1 ? 15 : 5);

        if (!CheckDistance(HackerPos, checkDistance)) return;
        if (!CheckWithCam(HackerPos)) return;
        if (!CheckWithRaycast(HackerPos)) return;

        // GoAgro itself ignores calls that arrive during its cooldown.
        DroneManager.singleton.GoAgro(HackerPos);

        if (shoot)
        {
            // The turn and the random roll happen only when the drone enters Shooting, not on
            // every tick while it stays there.
            if(((Drone)device).state != DroneMovement.AIState.Shooting)
            {
                ((Drone)device).droneMovement.ChangeState(DroneMovement.AIState.Shooting);
                
                float newRot = Quaternion.LookRotation(HackerPos - transform.position).eulerAngles.y;
                transform.rotation = Quaternion.Euler(0f, newRot, 0f);

                // The integer overload excludes its upper bound, so values run from 0 to 3, a 1 in
                // 4 chance.
                if(Random.Range(0,4) == 0)
                    data.NeutraliseHacker();
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        data = SyncDB.singleton;
        device = gameObject.GetComponent<Device>();
        // A null device gives false, so plain cameras never shoot.
        shoot = device is Drone;
        if (device == null || device.cam == null)
            cam = gameObject.GetComponentInChildren<Camera>();
        else
            cam = device.cam;
    }

    // Update is called once per frame
    void Update()
    {
        if(target == null)
        {
            HackerPuppet p = FindObjectOfType<HackerPuppet>();
            if (p == null)
                return;

            target = p.transform;
            // Starts the check by name with a 0.3 second delay and interval.
            InvokeRepeating("CheckForHacker", 0.3f, 0.3f);
        }
        // Retries the Device lookup when none was found at Start.
        if(device == null)
        {
            device = gameObject.GetComponent<Device>();
            shoot = device is Drone;
        }
    }
}
