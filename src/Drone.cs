using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

// Drone device whose AI state is synchronised over the network;
// its UI block is refreshed whenever that state changes

public class Drone : Device
{
    public DroneMovement droneMovement;
    [SyncVar(hook = "OnNewState")] public DroneMovement.AIState state;

    // This code will execute on client
    void OnNewState(DroneMovement.AIState _state)
    {
        // Assigning the field inside the hook keeps the client copy current, since UNet does not
        // set the SyncVar itself when a hook is declared.
        state = _state;
        // The block may not exist yet, so the refresh is skipped then.
        if (uiBlock != null)
        {
            uiBlock.RefreshCanvas();
        }
    }

    // Use this for initialization
    void Start()
    {
        _Start();
    }

    // Update is called once per frame
    void Update()
    {
        _Update();
    }
}
