using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Camera device whose behaviour lives in the shared Device base.
/// </summary>
public class CCTVCam : Device
{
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
