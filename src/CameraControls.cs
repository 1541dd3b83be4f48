/*
 * Runs a third-person camera. Mouse movement rotates the focus transform, with pitch clamped and
 * yaw accumulated. Each frame a raycast from the focus toward the targetCamPos anchor checks for
 * geometry in the way and shortens the camera's distance and shoulder offset to match. The camera
 * then eases toward that local position. Mouse input and the shoulder swap are skipped while
 * camEnabled is false or outOfFocus is true, but the clipping check and easing still run.
 */
using UnityEngine;

public class CameraControls : MonoBehaviour
{
    /*
     * Responsible for 3rd person camera control
     * Utilizes an anchor to determine the camera's position within the world but maintains it's position on the player plane (x,z)
     */

    // Attributes

    public Transform focus;
    public Transform targetCamPos;
    public Camera cam;
    public float mouseSpeed;

    /// <summary>
    /// The unobstructed distance behind the focus, which is also the raycast length.
    /// </summary>
    const float CAM_DISTANCE = 3.0f;
    const float CAM_OFFSET = 0.5f;
    const float minVert = -20.0f;
    const float maxVert = 20.0f;

    /// <summary>
    /// Pitch is kept in degrees here rather than read back from the focus rotation, so the clamp
    /// works on the -20..20 range and not on wrapped 0..360 Euler values.
    /// </summary>
    private float curVert;
    private float camDistance;
    private float actOffset;
    private bool rightOffset;

    public bool camEnabled, outOfFocus;
    // Functions

    // Use this for initialization
    void Start()
    {
        curVert = 0.0f;
        camDistance = CAM_DISTANCE;
        rightOffset = true;
        camEnabled = true;
        outOfFocus = false;
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        targetCamPos.localPosition = new Vector3(rightOffset ? CAM_OFFSET : -CAM_OFFSET, 0, -CAM_DISTANCE);
    }

    void CameraInput()
    {
        // Subtracting Mouse Y makes an upward mouse movement produce a negative pitch, which tilts
        // the view upward.
        curVert -= Input.GetAxis("Mouse Y") * mouseSpeed;
        curVert = Mathf.Clamp(curVert, minVert, maxVert);
        float horizRot = focus.localRotation.eulerAngles.y;
        horizRot += Input.GetAxis("Mouse X") * mouseSpeed;
        focus.localRotation = Quaternion.Euler(curVert, horizRot, 0);
    }

    void CheckForCamClip()
    {
        RaycastHit hit;
        // The mask is inverted so the ray hits every layer except layer 8.
        int mask = 1 << 8;
        mask = ~mask;
        if (Physics.Raycast(focus.position, targetCamPos.position - focus.position, out hit, CAM_DISTANCE, mask))
        {
            camDistance = hit.distance;
            actOffset = rightOffset ? CAM_OFFSET : -CAM_OFFSET;
            // The offset shrinks with the hit distance: a hit at 1.7 gives 0.5 * (1.7 - 0.2) / 3 =
            // 0.25.
            actOffset *= (hit.distance - 0.2f) / CAM_DISTANCE;
        }
        else
        {
            camDistance = CAM_DISTANCE;
            actOffset = rightOffset ? CAM_OFFSET : -CAM_OFFSET;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (camEnabled && !outOfFocus)
        {
            CameraInput();
            if (Input.GetKeyDown(KeyCode.Mouse2))
            {
                rightOffset = !rightOffset;
                targetCamPos.localPosition = new Vector3(rightOffset ? CAM_OFFSET : -CAM_OFFSET, 0, -CAM_DISTANCE);
            }
        }
        CheckForCamClip();
        // With no hit, z is -3 + 0.2 = -2.8, so the camera always stays 0.2 in front of the
        // measured distance.
        Vector3 camTargetPos = new Vector3(actOffset, 0, -camDistance + 0.2f);
        // Each frame the camera covers 30% of the remaining gap to the target position.
        cam.transform.localPosition = Vector3.Lerp(cam.transform.localPosition, camTargetPos, 0.3f);
    }
}
