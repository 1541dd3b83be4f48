/*
 * Moves a cursor object under the mouse and pans and zooms the main orthographic camera each
 * frame. The camera is kept inside a fixed rectangle, and each new zoom is passed to the sibling
 * BlueprintRaycaster so its line width and preview size follow.
 */
using UnityEngine;

public class BlueprintCursor : MonoBehaviour
{
    /// <summary>
    /// The Rect's x range bounds the camera's x, and its y range bounds the camera's z.
    /// </summary>
    static Rect boundary = Rect.MinMaxRect(-75, -75, 105, 75);

    BlueprintRaycaster bpRaycaster;
    public float movementSpeed = 50.0f;

    void HandleZoom(float zoom)
    {
        // HandleInput passes 1 - wheel, so a wheel of 0.1 turns size 40 into 36 before the 10 to
        // 80 clamp; Start passes 1 so the starting size is clamped and the raycaster is sized to
        // match.
        zoom = Camera.main.orthographicSize * zoom;
        zoom = Mathf.Clamp(zoom, 10, 80);
        Camera.main.orthographicSize = zoom;
        bpRaycaster.HandleZoom(zoom);
    }

    void HandleInput()
    {
        float zoom = Input.GetAxis("Mouse ScrollWheel");

        if (zoom != 0)
            HandleZoom(1 - zoom);

        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos += Vector3.down * 5;
        transform.position = pos;


        Vector3 moveVector;
        if (Input.GetKey(KeyCode.Mouse2))
            moveVector = new Vector3(-Input.GetAxis("Mouse X"), 0, -Input.GetAxis("Mouse Y"));
        else
            moveVector = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
           
        Vector3 newPosition = Camera.main.transform.position + moveVector * Time.deltaTime * movementSpeed;

        Camera.main.transform.position = new Vector3(Mathf.Clamp(newPosition.x, boundary.xMin, boundary.xMax), -5, Mathf.Clamp(newPosition.z, boundary.yMin, boundary.yMax));
    }

    // Start is called before the first frame update
    void Start()
    {
        bpRaycaster = GetComponent<BlueprintRaycaster>();
        HandleZoom(1);
    }

    // Update is called once per frame
    void Update()
    {
        HandleInput();
    }
}
