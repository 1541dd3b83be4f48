/*
 * Checks where a camera or drone may be placed in a blueprint view and shows the result with a
 * tinted preview and a line. ChangeContext picks what is being placed, and Update then tests the
 * cursor position each frame. A drone needs only a tagged floor below, while a camera also needs a
 * surface within reach in one of four horizontal directions. isPositionValid and the preview
 * colour change only when the result flips, and HandleZoom scales the line and preview with the
 * camera.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueprintRaycaster : MonoBehaviour
{
    public enum BlueprintContext { None, SpawnCam, SpawnDrone};
    public PreviewHolder previewHolder;
    public BlueprintContext context = BlueprintContext.None;
    LineRenderer lineRend;
    Color colorOk = new Color(0.28f, 0.67f, 0.33f);
    Color colorBad = new Color(0.74f, 0.19f, 0.16f);

    public GameObject camIcon, droneIcon;

    public bool isPositionValid = false;

    public static BlueprintRaycaster singleton;

    void DrawLine(Vector3 start, Vector3 end, Color color)
    {

        lineRend.positionCount = 2;
        lineRend.startColor = color;
        lineRend.endColor = color;
        lineRend.SetPositions(new Vector3[] { start, end });
    }    
    void DrawLine(Vector3 start, Vector3 end)
    {
       DrawLine(start, end, colorOk);
    }

    void HideLine()
    {
        lineRend.positionCount = 0;
    }

    bool CalculateLineWithAllDirections()
    {

        RaycastHit hit;
        Vector3 rayDir = Vector3.forward;
        Vector3 correctDir = Vector3.zero;
        Vector3 endPos = Vector3.zero;
        float distance = Mathf.Infinity;
        // Four rays go out at 90 degree steps from world forward, each reaching up to 6 units; the
        // nearest hit beyond 1 unit wins, so hits at 0.5, 3 and 4.5 select 3.
        for (int i = 0; i < 4; i++)
        {
            if (Physics.Raycast(transform.position, rayDir, out hit, 6f))
            {
                if(hit.distance < distance)
                {
                    if(hit.distance > 1)
                    {
                        distance = hit.distance;
                        endPos = hit.point;
                        correctDir = rayDir;
                    }
                    
                }
            }
            rayDir = Quaternion.Euler(0, 90, 0) * rayDir;
        }

        if (correctDir != Vector3.zero)
        {
            DrawLine(transform.position, endPos);
            transform.rotation = Quaternion.LookRotation(correctDir);
            previewHolder.transform.localPosition = new Vector3(0, 0, distance);
            return true;
        }
        else
        {
            HideLine();
            previewHolder.transform.position = transform.position;
            return false;
        }
       
    }

    bool CalculateUnder()
    {
        RaycastHit hit;
        // The ray starts 1 unit above the cursor and reaches 2 units, so a floor within 1 unit
        // above or below counts.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2f) && hit.collider.tag == "BlueprintFloor")
            return true;
        else
        {
            HideLine();
            previewHolder.transform.position = transform.position;
            return false;
        }
    }

    void CalculateLine(bool justUnder)
    {
        // && short-circuits, so the four-way scan runs only after the floor check passes.
        bool good = justUnder ? CalculateUnder() : CalculateUnder() && CalculateLineWithAllDirections();
        

        // The colour is repainted only when validity changes; Start paints colorBad so the colour
        // agrees with the initial false.
        if(good != isPositionValid)
        {
            isPositionValid = good;
            previewHolder.ChangeColor(good ? colorOk : colorBad);
        }

    }

    public void HandleZoom(float zoom)
    {
        // The renderer is fetched here as well because BlueprintCursor.Start may call this before
        // this component's Start has assigned lineRend.
        if (!lineRend)
            lineRend = previewHolder.GetComponent<LineRenderer>();
        // At size 30 the line is 0.3 wide and the preview is scaled to 10 on x and z.
        lineRend.startWidth = zoom/100;
        lineRend.endWidth = zoom/100;
        previewHolder.transform.localScale = new Vector3(zoom / 3, 1, zoom / 3);
    }


    public void ChangeContext(BlueprintContext c)
    {
        context = c;

        camIcon.SetActive(c == BlueprintContext.SpawnCam);
        droneIcon.SetActive(c == BlueprintContext.SpawnDrone);
        // Preview is hidden when nothing is being placed, and starts back at the cursor.
        previewHolder.gameObject.SetActive(c != BlueprintContext.None);
        previewHolder.transform.position = transform.position;
    }

    void Awake()
    {
        // Set in Awake so other components can read the singleton from their Start.
        singleton = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        
        lineRend = previewHolder.GetComponent<LineRenderer>();
        previewHolder.ChangeColor(colorBad);

    }

    // Update is called once per frame
    void Update()
    {
        if (context == BlueprintContext.SpawnCam)
            CalculateLine(false);
        if (context == BlueprintContext.SpawnDrone)
            CalculateLine(true);
    }
}
