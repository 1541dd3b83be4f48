/*
 * Runs the security player's control panel. A small screen state machine decides which child of
 * the panel is visible and what context the blueprint raycaster is in, and a shared counter gates
 * purchases. Map clicks mean different things on each screen: close a feed, open the feed of a
 * device under an icon, spawn a camera or drone, or send the last viewed drone to a spot. All of
 * these go through commands on the security player object. Feeds point one device camera at a
 * shared render texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecurityUIController : MonoBehaviour
{
    // Static

    public static SecurityUIController singleton;

    /// <summary>
    /// CamFeed has no case in ChangeControlPanel, so it hides every panel child and leaves the
    /// raycaster context as it was.
    /// </summary>
    public enum SecurityScreen { BluePrint, BuyingCam, BuyingDrone, CamFeed, DroneFeed, SetPos};

    // Unity Editor
    public GameObject controlPanel;
    public GameObject deviceList;
    public GameObject feed;
    public GameObject deviceBlockPrefab;
    public Text status;
    public RenderTexture feedTexture;

    public Image camCoolDownFill;
    public Image droneCoolDownFill;

    // Variables
    public SecurityScreen currentScreen;
    /// <summary>
    /// The camera now drawing into feedTexture, kept so it can be detached.
    /// </summary>
    Camera lastCam;
    BlueprintRaycaster bpRaycaster;
    /// <summary>
    /// The device last shown; SetPos sends this drone.
    /// </summary>
    Device lastDevice;

    public float camCoolDown;
    public float droneCoolDown;
    /// <summary>
    /// One counter for both purchases, compared against each threshold.
    /// </summary>
    float coolDown;

    // Events

    public void OnMapClick()
    {
        // While a feed is open, any map click closes it.
        if (currentScreen == SecurityScreen.CamFeed || currentScreen == SecurityScreen.DroneFeed)
        {
            HideFeed();
            return;
        }
        
        if (currentScreen == SecurityScreen.BluePrint)
        {

            // Probes straight down from one unit above the preview, within 2 units, for an icon on
            // layer 10.
            Vector3 pos = bpRaycaster.previewHolder.transform.position + Vector3.up;
            int layerMask = (1 << 10);
            if (Physics.Raycast(pos, Vector3.down, out RaycastHit h, 2f, layerMask))
            {
                // Show Feed
                IconCollider icon = h.collider.GetComponent<IconCollider>();
                if(icon != null)
                    ShowFeed(icon.device);
            }
            return;
        }

        // The remaining screens need a valid placement.
        if (!bpRaycaster.isPositionValid) return;


        // Spawns 12 units above the preview.
        Vector3 spawnPos = bpRaycaster.previewHolder.transform.position + Vector3.up * 12f;
        Quaternion spawnRot = bpRaycaster.previewHolder.transform.rotation;

        if (currentScreen == SecurityScreen.BuyingCam)
        {
            SyncDB.singleton.securityObj.Cmd_SpawnCam(spawnPos, spawnRot);
        }
        if(currentScreen == SecurityScreen.BuyingDrone)
        {
            SyncDB.singleton.securityObj.Cmd_SpawnDrone(spawnPos);
        }
        if(currentScreen == SecurityScreen.SetPos && lastDevice != null)
        {
            // Returns before the counter reset, so moving a drone uses no cooldown.
            SyncDB.singleton.securityObj.Cmd_ChangeDroneTarget(lastDevice.id, spawnPos);
            ChangeControlPanel(SecurityScreen.BluePrint);
            return;
        }

        // Any click that gets here, a purchase or SetPos with no device, resets the shared counter
        // and blocks both purchase screens until it refills.
        coolDown = 0;
        ChangeControlPanel(SecurityScreen.BluePrint);
    }

    public void ChangeControlPanel(SecurityScreen screen)
    {
        if (screen == SecurityScreen.BuyingCam)
        {
            // Refuses to open a purchase screen before the counter reaches that item's threshold;
            // the current screen stays as it is.
            if (coolDown < camCoolDown) return;
        }
        else if(screen == SecurityScreen.BuyingDrone)
        {
            if (coolDown < droneCoolDown) return;
        }

        currentScreen = screen;

        // Hides every child, then shows only the one for the new screen.
        foreach (Transform t in controlPanel.transform)
        {
            t.gameObject.SetActive(false);
        }

        switch (screen)
        {
            case SecurityScreen.BluePrint:
                bpRaycaster.ChangeContext(BlueprintRaycaster.BlueprintContext.None);
                controlPanel.transform.Find("BluePrint").gameObject.SetActive(true);
                break;

            case SecurityScreen.BuyingCam:
                bpRaycaster.ChangeContext(BlueprintRaycaster.BlueprintContext.SpawnCam);
                controlPanel.transform.Find("Cancel").gameObject.SetActive(true);
                break;

            case SecurityScreen.BuyingDrone:
                bpRaycaster.ChangeContext(BlueprintRaycaster.BlueprintContext.SpawnDrone);
                controlPanel.transform.Find("Cancel").gameObject.SetActive(true);
                break;

            case SecurityScreen.DroneFeed:
                bpRaycaster.ChangeContext(BlueprintRaycaster.BlueprintContext.None);
                controlPanel.transform.Find("FeedControl").gameObject.SetActive(true);
                break;

            case SecurityScreen.SetPos:
                // SetPos reuses the drone placement context to pick a spot.
                bpRaycaster.ChangeContext(BlueprintRaycaster.BlueprintContext.SpawnDrone);
                controlPanel.transform.Find("Cancel").gameObject.SetActive(true);
                break;
        }
    }
    public void ChangeControlPanel(string screen)
    {
        // For UI buttons; the string must match an enum member exactly, or Enum.Parse throws.
        ChangeControlPanel((SecurityScreen)System.Enum.Parse(typeof(SecurityScreen), screen));
    }

    public void ShowFeed(Device device)
    {
        if(lastCam != null)
            lastCam.targetTexture = null;
        lastDevice = device;
        ChangeControlPanel((device is Drone) ? SecurityScreen.DroneFeed : SecurityScreen.CamFeed);
        Camera selectedCam = device.cam;
        selectedCam.gameObject.SetActive(true);
        selectedCam.targetTexture = feedTexture;
        
        lastCam = selectedCam;
        feed.SetActive(true);
    }
    public void ShowFeed(int deviceID)
    {
        // The id is an index into Device.devices.
        ShowFeed(Device.GetDevice(deviceID));
    }

    public void HideFeed()
    {
        if(lastCam != null)
        {
            lastCam.targetTexture = null;
            lastCam.gameObject.SetActive(false);
        }
        ChangeControlPanel(SecurityScreen.BluePrint);
        feed.SetActive(false);
    }
    public void SetPosition()
    {
        // lastDevice is kept, so SetPos targets the drone that was just viewed.
        HideFeed();
        ChangeControlPanel(SecurityScreen.SetPos);
    }

    public void AddToDeviceList()
    {
        // Assumes it runs just after a device registers, so the last entry is the new one.
        Device d = Device.GetDevice(Device.devices.Count - 1);
        GameObject b = Instantiate(deviceBlockPrefab, deviceList.transform);
        DeviceUIBlock block = b.GetComponent<DeviceUIBlock>();
        block.Init(d);
    }
    public void ChangeStatus(string stat)
    {
        status.text = stat;
    }

    // Start is called before the first frame update
    void Start()
    {
        singleton = this;
        bpRaycaster = BlueprintRaycaster.singleton;
        ChangeControlPanel(SecurityScreen.BluePrint);
        // Starts full so both purchases are open right away.
        coolDown = camCoolDown + droneCoolDown;
    }

    // Update is called once per frame
    void Update()
    {
        // The counter grows until it passes the larger threshold. With 10 and 20, after a reset
        // cameras open after 10 seconds and drones after 20, or after 2 and 4 seconds in PreGame
        // at five times speed.
        if(coolDown < camCoolDown || coolDown < droneCoolDown)
        {
            coolDown += (SyncDB.singleton.serverState == SyncDB.CurrentState.PreGame) ? Time.deltaTime * 5.0f : Time.deltaTime;
            camCoolDownFill.fillAmount = Mathf.Clamp01(coolDown / camCoolDown);
            droneCoolDownFill.fillAmount = Mathf.Clamp01(coolDown / droneCoolDown);
        }
    }
}
