/*
 * Marks an object the player can interact with and holds its duration, character placement offset
 * and prompt text. It also owns an optional progress display, which changes only when both
 * hackingScreen and hackingBar are assigned.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    public float timeToFinish;
    public Vector3 charOffset;

    public bool active;

    public GameObject hackingScreen;
    public GameObject hackingBar;
    public string action = "Interact";

    // Functions

    public void ChangeBarSize(float scale)
    {
        if (hackingScreen && hackingBar)
        {
            // Progress is shown by scaling only the bar's local z axis.
            hackingBar.transform.localScale = new Vector3(1, 1, scale);
        }
    }

    public void SetBar(bool active)
    {
        if (hackingScreen && hackingBar)
        {
            hackingScreen.SetActive(active);
            // The bar is reset to full scale whenever the screen is shown or hidden.
            hackingBar.transform.localScale = Vector3.one;
        }
    }
}
