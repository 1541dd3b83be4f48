/*
 * Registry and alert controller for drones. SpawnDrone creates each drone on the network and gives
 * it vision and movement components that share one Pathfinder. GoAgro moves the shared agroPoint,
 * sets every drone to Alerted, and starts a 5 second cooldown that blocks repeats plus a 20 second
 * countdown. When the countdown runs out, Update clears the global alert flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

using UnityEngine.UI;

public class DroneManager : MonoBehaviour
{
    // Unity Editor

    public Transform agroPoint;
    public GameObject dronePrefab;

    public static DroneManager singleton;
    
    Pathfinder pathfinder;
    List<Drone> drones;

    /// <summary>
    /// Positive while new alerts are blocked; -1 means idle.
    /// </summary>
    float agroCooldown;
    public float agroCountdown;


    // Events

    public void GoAgro(Vector3 agroPosition)
    {
        if (agroCooldown > 0) return;

        // The height is fixed at 1.8, whatever the input height.
        agroPosition = new Vector3(agroPosition.x, 1.8f, agroPosition.z);
        agroPoint.position = agroPosition;

        foreach(Drone d in drones)
        {
            d.droneMovement.ChangeState(DroneMovement.AIState.Alerted);
        }

        // Because the cooldown is shorter than the countdown, a new detection after 5 seconds
        // restarts the alert: detections at t=0 and t=6 keep it on until t=26.
        agroCooldown = 5f;
        agroCountdown = 20.0f;
        SyncDB.singleton.isAlert = true;
        ServerInGameStats.AddToAlerts();
    }
    public void ReturnToWandering()
    {
        foreach (Drone d in drones)
        {
            d.droneMovement.ChangeState(DroneMovement.AIState.Moving);
        }

        // Clears the cooldown so the next GoAgro works at once; the alert countdown keeps running.
        agroCooldown = -1;
    }

    public void SpawnDrone(Vector3 spawnPos)
    {
        GameObject newDroneObj = Instantiate(dronePrefab, spawnPos, Quaternion.identity);
        NetworkServer.Spawn(newDroneObj);

        Drone d = newDroneObj.GetComponent<Drone>();
        // Start on the added components runs later, so the references set below are in place
        // before DroneMovement first needs a path.
        newDroneObj.AddComponent<CCTVRaycasting>();
        d.droneMovement = newDroneObj.AddComponent<DroneMovement>();
        d.droneMovement.pathfinder = pathfinder;
        d.droneMovement.manager = this;
        drones.Add(d);
    }

    // Start is called before the first frame update
    void Start()
    {
        // The Pathfinder is looked up on this same GameObject.
        pathfinder = gameObject.GetComponent<Pathfinder>();
        drones = new List<Drone>();
        agroCooldown = -1;
        agroCountdown = -1;
        singleton = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (agroCooldown > 0)
            agroCooldown -= Time.deltaTime;

        if (agroCountdown > 0)
        {
            agroCountdown -= Time.deltaTime;
            if (agroCountdown <= 0)
                SyncDB.singleton.isAlert = false;
        }
    }
}
