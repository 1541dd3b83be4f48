/*
 * Base for networked cameras and drones; each instance registers in a shared static list, and its
 * index there becomes its id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Device : NetworkBehaviour
{
    // Static

    public static List<Device> devices;

    /// <summary>
    /// No bounds check, so the id must come from this list.
    /// </summary>
    public static Device GetDevice(int _id)
    {
        return devices[_id];
    }

    public int id;
    public DeviceUIBlock uiBlock;
    public Camera cam;
    
    public void _Start()
    {
        if (devices == null)
            devices = new List<Device>();

        // The id equals the list position, which stays true only while no entry is removed.
        id = devices.Count;
        devices.Add(this);

        cam = gameObject.GetComponentInChildren<Camera>();
        // The camera stays off until a feed shows it.
        cam.gameObject.SetActive(false);
        
        if (SyncDB.singleton.securityObj.isLocalPlayer)
        {
            // AddToDeviceList takes the last list entry, so it has to run right after this Add.
            SecurityUIController.singleton.AddToDeviceList();
        }
    }

    public void _Update()
    {
    }
}
