/*
 * Drives the hacker's objective chain: hack all terminals, then the main terminal, then reach an
 * exit. OnInteractionFinished receives finished interactions by tag, updates the count and
 * objective, and reports progress to the server through SyncDB's hacker object. SetObjective
 * rebuilds the GUI icons and objective text and enables the matching Interactables. Start must run
 * first, since it caches the GUI, door animator and controls that SetObjective uses, and it then
 * begins with Terminals.
 */
using UnityEngine;

public class ObjectiveManager : MonoBehaviour {

    public enum Objectives {None, Terminals, MainTerminal, Exit, Won, Lost};
    public Objectives currentObjective = Objectives.None;


    /// <summary>
    /// Set from the scene's terminal count when the Terminals objective starts, and decremented for
    /// each hacked terminal.
    /// </summary>
    private int terminalsLeft;
    private PlayerControls playerControls;
    private HackerGUI hackerGUI;
    private Animator serverDoor;


    public void OnInteractionFinished(Interactable interactable)
    {
        string tag = interactable.tag;
        if (tag == "Terminal")
        {
            // Example: with three terminals the count goes 3, 2, 1, 0. At 0 the server door opens
            // and the main terminal becomes the target; otherwise Terminals is re-applied to
            // refresh the icons and text.
            terminalsLeft -= 1;
            if (terminalsLeft <= 0)
            {
                SetObjective(Objectives.MainTerminal);
                serverDoor.SetBool("open", true);
            }
            else SetObjective(Objectives.Terminals);
            SyncDB.singleton.hackerObj.Cmd_HackTerminal();
        }

        if(tag == "MainTerminal")
        {
            SetObjective(Objectives.Exit);
            // The main terminal is also reported through Cmd_HackTerminal, so the server-side
            // count includes it.
            SyncDB.singleton.hackerObj.Cmd_HackTerminal();
        }


        if (tag == "Exit")
        {
            SetObjective(Objectives.Won);
            SyncDB.singleton.hackerObj.Cmd_HackerExit();
        }
        
    }

    void SetObjective(Objectives newObj)
    {
        // Icons are cleared first so each call rebuilds the full set for the new objective.
        hackerGUI.ClearIcons();
        if (newObj == Objectives.Terminals)
        {
            GameObject[] terminals = GameObject.FindGameObjectsWithTag("Terminal");
            // Count and activation are reset only when entering Terminals from another objective.
            // Re-applying Terminals keeps the remaining count and shows icons only for terminals
            // whose Interactable is still active.
            if (currentObjective != newObj) terminalsLeft = terminals.Length; 
            for (int y = 0; y < terminals.Length; y++)
            {
                Interactable interactable = terminals[y].GetComponent<Interactable>();
                if (interactable)
                {
                    if (currentObjective != newObj) interactable.active = true;
                    if (interactable.active) hackerGUI.AddIcon("Terminal " + y, terminals[y].transform.position, hackerGUI.targetTexture);
                }
                else Debug.Log("Terminal with no Interactable at " + terminals[y].transform.position);
            }
            // Example: a terminalsLeft of 1 gives "Hack 1 terminal", and 2 gives "Hack 2
            // terminals".
            hackerGUI.ChangeObjective("Hack " + terminalsLeft + (terminalsLeft == 1 ? " terminal" : " terminals"));
        }

        if (newObj == Objectives.MainTerminal)
        {
            hackerGUI.AddIcon("Main Terminal", GameObject.FindWithTag("MainTerminal").transform.position, hackerGUI.targetTexture);
            hackerGUI.ChangeObjective("Hack the main terminal");
            GameObject.FindWithTag("MainTerminal").GetComponent<Interactable>().active = true;
        }

        if(newObj == Objectives.Exit)
        {
            hackerGUI.ChangeObjective("Exit the facility");
            GameObject[] exits = GameObject.FindGameObjectsWithTag("Exit");
            for (int x = 0; x < exits.Length; x++)
            {
                Interactable interactable = exits[x].GetComponent<Interactable>();
                if (interactable)
                {
                    interactable.active = true;
                    hackerGUI.AddIcon("Exit " + x, exits[x].transform.position, hackerGUI.exitTexture);
                }
                else Debug.Log("Exit with no Interactable at " + exits[x].transform.position);
            }
        }

        if (newObj == Objectives.Won)
        {
            hackerGUI.ChangeObjective("Congratulations!");
            // Winning and losing both disable movement, after which PlayerControls zeroes the
            // body's velocity every frame.
            playerControls.moveEnabled = false;
        }

        if (newObj == Objectives.Lost)
        {
            hackerGUI.ChangeObjective("You lost!");
            playerControls.moveEnabled = false;
        }

        // Stored last so the Terminals branch can compare against the previous objective.
        currentObjective = newObj;
    }

    // Start is called before the first frame update
    void Start()
    {
        hackerGUI = gameObject.GetComponent<HackerGUI>();
        serverDoor = GameObject.FindWithTag("ServerDoor").GetComponent <Animator>();

        playerControls = gameObject.GetComponent<PlayerControls>();
        SetObjective(Objectives.Terminals);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
