/*
 * Shows the hacker's pre-game panel: the buttons store a spawn point index in the shared SyncDB
 * and highlight it, and a counter listener updates the countdown text. Start must run before
 * ChangeSpawnPoint, because data is only assigned there.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;

public class HackerPreGame : MonoBehaviour
{
    public Text counterText;
    public Image[] buttons;

    private SyncDB data;

    public void ChangeSpawnPoint(int index)
    {
        data.hackerSpawnPoint = index;
        RefreshCanvas();
    }

    private void RefreshCanvas()
    {
        foreach (var button in buttons)
            button.color = Color.white;
        // Every button is reset to white first, so only the chosen index stays tinted;
        // hackerSpawnPoint must be a valid index into buttons.
        buttons[data.hackerSpawnPoint].color = new Color(0.48f, 0.84f, 0.95f);
    }

    void OnCounterChange()
    {
        counterText.text = string.Format("Action phase starts in {0} seconds", data.preGameCounter);
        // At zero or below it calls CanvasSwitch.ChangePanel with an empty name and false.
        if(data.preGameCounter <= 0)
        {
            CanvasSwitch.ChangePanel("", false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        data = SyncDB.singleton;

        data.onPreGameCounterChange.AddListener(OnCounterChange);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
