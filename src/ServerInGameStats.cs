/*
 * Static helpers update a server stats panel with the hacked terminal count from SyncDB and a
 * local alert tally. Both need Start to have set singleton first.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerInGameStats : MonoBehaviour
{
    public Text terminalCounter;
    public Text mainTerminalCounter;
    public Text alertCounter;
    public static int alerts;
    public static ServerInGameStats singleton;
    

    public static void AddToTerminals()
    {
        var nrOfHacked = SyncDB.singleton.nrOfTerminalsHacked;
        // A count of 4 includes the main terminal, so the line is capped at 3/3 and the main
        // terminal line changes to Yes.
        singleton.terminalCounter.text = string.Format("Terminals hacked: {0}/3", nrOfHacked == 4 ? 3 : nrOfHacked);

        if(nrOfHacked == 4)
            singleton.mainTerminalCounter.text = "Main terminal hacked: Yes";
    }

    public static void AddToAlerts()
    {
        alerts++;
        singleton.alertCounter.text = string.Format("Number of alerts: {0}", alerts);
    }

    void Start()
    {
        singleton = this;
    }

    void Update()
    {
        
    }
}
