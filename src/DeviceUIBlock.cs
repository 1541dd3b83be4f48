/*
 * One row in the security device list: it shows a device's kind and number, and clicking it opens
 * that device's feed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceUIBlock : MonoBehaviour
{
    public int deviceID;
    public Device device;

    public Text type;
    public Text status;


    // Events

    public void OnDeviceClick()
    {
        // Hiding first releases the current camera before the new one takes the feed texture.
        SecurityUIController.singleton.HideFeed();
        SecurityUIController.singleton.ShowFeed(device);
    }


    // Methods

    public void RefreshCanvas()
    {
        type.text = string.Format("{0} #{1}", (device is Drone) ? "Drone" : "Camera", deviceID);
        // Drones show their AI state; cameras show nothing.
        status.text = (device is Drone) ? ((Drone)device).state.ToString() : "";
    }
    public void Init(Device d)
    {
        this.device = d;
        deviceID = d.id;
        // The back-reference lets code holding the device reach its row.
        device.uiBlock = this;
        RefreshCanvas();

        GetComponent<Button>().onClick.AddListener(OnDeviceClick);
    }
}
