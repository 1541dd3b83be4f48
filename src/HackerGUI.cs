/*
 * Draws an immediate-mode HUD: the current objective at the top, floating target icons with
 * distances, and a contextual key prompt above a world point. Update projects every world position
 * to screen space, clamps icons inside a 50-pixel margin, and fades and scales each icon by depth.
 * OnGUI only draws the values Update stored. Start builds the shared styles, and TargetIcon copies
 * defaultStyle, so icons must be added after Start has run. Setting GUIActive to false hides the
 * whole overlay.
 */
using System.Collections.Generic;
using UnityEngine;

public class HackerGUI : MonoBehaviour
{
    public Camera cam;
    public Texture targetTexture;
    public Texture exitTexture;
    public Color textColor;
    public Font textFont;
    public bool GUIActive;
    public GameObject hackerCanvas;

    private string currentObjective;
    private string contextualAction;
    private Vector3 ctxActPos;
    private Rect ctxActScreenPos;
    /// <summary>
    /// These rects take Screen.width when the component is constructed, so they keep that width
    /// afterward.
    /// </summary>
    private Rect objTitlePos = new Rect(0f, 10f, Screen.width, 20f);
    private Rect objPos = new Rect(0f, 25f, Screen.width, 50f);
    /// <summary>
    /// The styles are static, so every HackerGUI instance shares them and whichever Start runs last
    /// sets them.
    /// </summary>
    private static GUIStyle defaultStyle, defaultStyle_14, defaultStyle_28, defaultStyle_20;

    private class TargetIcon
    {

        public Vector3 position;
        public Rect screenPos, distPos;
        public Texture icon;
        public bool show;
        public float distance;
        public GUIStyle style;

        public TargetIcon(Vector3 pos, Texture i)
        {
            icon = i;
            position = pos;
            show = false;
            distance = 0f;
            // Each icon gets its own copy of the style so Update can change that icon's alpha
            // without affecting the others.
            style = new GUIStyle(defaultStyle);
        }
    }

    private Dictionary<string, TargetIcon> targetIcons;

    public void AddIcon(string name, Vector3 pos, Texture icon)
    {
        // Dictionary.Add throws if the name is already present. Remove on an unknown name just
        // returns false.
        targetIcons.Add(name, new TargetIcon(pos, icon));
    }

    public void RemoveIcon(string name)
    {
        targetIcons.Remove(name);
    }

    public void ClearIcons()
    {
        targetIcons.Clear();
    }

    public void ChangeObjective(string newObj)
    {
        currentObjective = newObj;
    }

    public void ChangeContextualAction(string newAct, Vector3 position)
    {
        contextualAction = newAct;
        ctxActPos = position;
        Vector3 vertPos = cam.WorldToScreenPoint(ctxActPos + Vector3.up);
        // The rect is centred horizontally on a point one unit above the target and flipped
        // vertically, because GUI y grows downward. A point behind the camera (z <= 0) gives
        // Rect.zero, which OnGUI treats as hidden.
        ctxActScreenPos = vertPos.z > 0 ? new Rect(vertPos.x - 50, Screen.height - vertPos.y - 20, 100, 40) : Rect.zero;
    }

    void Start()
    {
        GUIActive = true;
        targetIcons = new Dictionary<string, TargetIcon>();
        ctxActScreenPos = Rect.zero;
        contextualAction = "";
        defaultStyle = new GUIStyle();
        defaultStyle.font = textFont;
        defaultStyle.alignment = TextAnchor.UpperCenter;
        defaultStyle.normal.textColor = textColor;
        defaultStyle_14 = new GUIStyle(defaultStyle);
        defaultStyle_14.fontSize = 14;
        defaultStyle_28 = new GUIStyle(defaultStyle);
        defaultStyle_28.fontSize = 28;
        defaultStyle_20 = new GUIStyle(defaultStyle);
        defaultStyle_20.fontSize = 20;
        Instantiate(hackerCanvas, Vector3.zero, Quaternion.identity);
    }

    void OnGUI()
    {
        if (!GUIActive)
            return;
        foreach (KeyValuePair<string, TargetIcon> ti in targetIcons)
        {
            if (ti.Value.show)
            {
                GUI.Label(ti.Value.screenPos, ti.Value.icon, ti.Value.style);
                // The int cast truncates the distance, so 12.9 displays as "12 m".
                GUI.Label(ti.Value.distPos, (int)ti.Value.distance + " m", ti.Value.style);
            }
        }
        GUI.Label(objTitlePos, "CURRENT OBJECTIVE", defaultStyle_14);
        GUI.Label(objPos, currentObjective, defaultStyle_28);
        // The prompt needs both an on-screen rect and a non-empty action. Interact clears it by
        // passing an empty string.
        if (ctxActScreenPos != Rect.zero && contextualAction.Length > 0)
        {
            GUI.Label(ctxActScreenPos, "<b>F</b>      " + contextualAction.ToUpper(), defaultStyle_20);
        }
    }

    void Update()
    {
        foreach (KeyValuePair<string, TargetIcon> ti in targetIcons)
        {
            // The icon is anchored 2.5 units above the target's position.
            Vector3 vertPos = cam.WorldToScreenPoint(ti.Value.position + Vector3.up * 2.5f);
            ti.Value.show = vertPos.z > 0;
            if (ti.Value.show)
            {
                float x, y;
                x = Mathf.Clamp(vertPos.x, 50, Screen.width - 50);
                y = Mathf.Clamp(Screen.height - vertPos.y, 50, Screen.height - 50);
                // rad is the horizontal distance from screen centre as a fraction of half the
                // width: 0 at the centre, 1 at an edge, and above 1 when off-screen.
                float rad = Mathf.Abs(vertPos.x / Screen.width - 0.5f) * 2;
                if (rad > 1)
                {
                    // Off-screen targets have their y pulled toward mid-screen. With rad 2, height
                    // 1000 and y 100, the result is (1 * 500 + 100) / 2 = 300.
                    y = ((rad - 1) * Screen.height / 2 + y) / rad;
                }
                // The size is 0 up to a depth of 2 and 1 from a depth of 12, so a depth of 7 gives
                // 0.5. It scales the icon height and the text alpha.
                float size = Mathf.Clamp(vertPos.z * 0.1f - 0.2f, 0f, 1f);
                ti.Value.screenPos = new Rect(x - 20, y - 20 * size, 40, 40 * size);
                ti.Value.distPos = new Rect(x - 30, y + 25 * size, 60, 30);
                // The distance is measured from this component's object, not from the camera.
                ti.Value.distance = Vector3.Distance(transform.position, ti.Value.position);
                ti.Value.style.normal.textColor = new Color(textColor.r, textColor.g, textColor.b, size);
            }
        }
        // The prompt is re-projected every frame so it follows camera movement between
        // ChangeContextualAction calls.
        Vector3 pos = cam.WorldToScreenPoint(ctxActPos + Vector3.up);
        ctxActScreenPos = pos.z > 0 ? new Rect(pos.x - 50, Screen.height - pos.y - 20, 100, 40) : Rect.zero;
    }
}
