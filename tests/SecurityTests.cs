/*
 * Drives the security player's map and control panel through Play, clicking UI paths under the
 * player's SecurityOnly canvas and reading back the controller's current screen, the map camera
 * and the spawned devices. Aim puts the map cursor over a level point by moving the camera there
 * and placing the mouse at the pixel the camera centres on, so a following Map click lands on that
 * point. Each test starts from Play.ToPreGame or Play.ToGame, and later steps rely on the waits
 * before them, since placements, cooldowns and feeds show their effect only after frames have
 * passed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Screen = SecurityUIController.SecurityScreen;

public class SecurityTests
{
    /// <summary>
    /// Prefix of every security UI path used in the clicks and lookups.
    /// </summary>
    const string UI = "/Player(Clone)/SecurityOnly/UI/";
    /// <summary>
    /// Preview tints for an allowed and a refused placement; the tests compare them exactly.
    /// </summary>
    static readonly Color Ok = new Color(0.28f, 0.67f, 0.33f), Bad = new Color(0.74f, 0.19f, 0.16f);

    /// <summary>
    /// These three are looked up on every read, so each use sees the objects of the current scene.
    /// </summary>
    static SecurityUIController Controller { get { return Play.Find<SecurityUIController>(); } }
    static ClientObj Own { get { return Host.Own().GetComponent<ClientObj>(); } }
    static Color Preview { get { return Play.Find<PreviewHolder>().sprites[0].color; } }

    // Puts the map cursor over a point of the level.
    static void Aim(float x, float z)
    {
        // The camera keeps height -5; the 0.04 s wait gives the cursor a frame to follow the
        // mouse.
        Camera.main.transform.position = new Vector3(x, -5, z);
        Play.Do("mouse 960 540", "wait 0.04");
    }

    [Fact]
    public void MapZoomsPansAndPreviewsAPlacement()
    {
        Play.ToPreGame("security");
        Camera cam = Camera.main;
        // Scrolling in for 0.2 s settles the orthographic size at 10, scrolling out at 80; the
        // wheel axis is reset afterwards so the zoom stops.
        Play.Do("axis Mouse ScrollWheel 0.5", "wait 0.2");
        Assert.Equal(10, cam.orthographicSize);
        Play.Do("axis Mouse ScrollWheel -1", "wait 0.2", "axis Mouse ScrollWheel 0");
        Assert.Equal(80, cam.orthographicSize);
        // Three seconds of full right and back input move the camera to (105, -5, -75).
        Play.Do("axis Horizontal 1", "axis Vertical -1", "wait 3", "axis Horizontal 0", "axis Vertical 0");
        Assert.Equal(new Vector3(105, -5, -75), cam.transform.position);
        // A one-second middle-button drag at Mouse X 1 moves the camera 50 back along x, against
        // the drag.
        Play.Do("hold Mouse2", "axis Mouse X 1", "wait 1", "release Mouse2", "axis Mouse X 0");
        Assert.Equal(55, cam.transform.position.x, 2);
        Play.Do("mouse 1440 540", "wait 0.04");
        // Pixel 1440 is a quarter screen right of centre: at size 80 and 16:9 the half-width is
        // 142.2, so the cursor lands 71.1 right of the camera, at x 126.1, and at y -10.
        Assert.Equal(new Vector3(55 + 80 * 16 / 9f / 2, -10, -75), Play.Find<BlueprintCursor>().transform.position);

        // A camera needs a floor and a wall beyond 1 and within 6; a drone a floor.
        Play.Do("click " + UI + "ControlPanel/BluePrint/BuyCam");
        Aim(0, 10);
        Assert.Equal(Ok, Preview);
        // The camera preview snaps from the aimed z 10 to 14, and its line renderer holds two
        // points.
        Assert.Equal(new Vector3(0, -10, 14), Play.Find<PreviewHolder>().transform.position);
        Assert.Equal(2, Play.Find<LineRenderer>().positionCount);
        foreach ((float x, float z) spot in new[] { (0f, 0f), (0f, 13.6f), (500f, 0f) })
        {
            Aim(spot.x, spot.z);
            Assert.Equal(Bad, Preview);
        }
        // Cancel ends the camera placement before the drone placement starts; a drone is allowed
        // at the origin but not at (500, 0).
        Play.Do("click " + UI + "ControlPanel/Cancel/Cancel", "click " + UI + "ControlPanel/BluePrint/BuyDrone");
        Aim(0, 0);
        Assert.Equal(Ok, Preview);
        Aim(500, 0);
        Assert.Equal(Bad, Preview);
    }

    [Fact]
    public void BuyingSpawnsADeviceAndRestartsTheSharedCooldown()
    {
        Play.ToPreGame("security");
        Aim(0, 10);
        // The Map click places the camera at the previewed point raised to y 2, then the screen
        // falls back to BluePrint.
        Play.Do("click " + UI + "ControlPanel/BluePrint/BuyCam", "wait 0.04", "click " + UI + "Map", "wait 0.04");
        CCTVCam cam = Play.Find<CCTVCam>();
        Assert.Equal(new Vector3(0, 2, 14), cam.transform.position);
        Assert.NotNull(cam.GetComponent<CCTVCamRotation>());
        Assert.NotNull(cam.GetComponent<CCTVRaycasting>());
        Assert.Equal(Screen.BluePrint, Controller.currentScreen);

        // Both wait on one cooldown, five times faster before the game: 10 s for a camera, 20 for a drone.
        Play.Do("click " + UI + "ControlPanel/BluePrint/BuyCam");
        Assert.Equal(Screen.BluePrint, Controller.currentScreen);
        // Traced: here a camera waits 2 s and a drone 4 s, so at 2.1 s BuyDrone is still refused
        // while BuyCam opens placement.
        Play.Do("wait 2.1", "click " + UI + "ControlPanel/BluePrint/BuyDrone");
        Assert.Equal(Screen.BluePrint, Controller.currentScreen);
        Play.Do("click " + UI + "ControlPanel/BluePrint/BuyCam");
        Assert.Equal(Screen.BuyingCam, Controller.currentScreen);
        // Cancelling and waiting 2 s more, past 4 s in all, lets the drone be bought and placed at
        // the origin, raised to y 2.
        Play.Do("click " + UI + "ControlPanel/Cancel/Cancel", "wait 2", "click " + UI + "ControlPanel/BluePrint/BuyDrone");
        Aim(0, 0);
        Play.Do("click " + UI + "Map", "wait 0.04");
        Drone drone = Play.Find<Drone>();
        Assert.Equal(new Vector3(0, 2, 0), drone.transform.position);
        Assert.NotNull(drone.GetComponent<DroneMovement>());
        Assert.NotNull(drone.GetComponent<CCTVRaycasting>());
    }

    [Fact]
    public void DevicesAreListedAndShowTheirFeeds()
    {
        Play.ToPreGame("security");
        // The short waits let each spawn arrive before the next, so the list numbers them in spawn
        // order: camera 0, drone 1.
        Own.Cmd_SpawnCam(new Vector3(0, 2, 14), Quaternion.identity);
        Play.Do("wait 0.04");
        Own.Cmd_SpawnDrone(new Vector3(30, 2, 0));
        Play.Do("wait 0.1");
        Transform list = Controller.deviceList.transform;
        Assert.Equal(new[] { "Camera #0", "Drone #1" }, list.Cast<Transform>().Select(b => b.Find("Type").GetComponent<Text>().text));
        // The drone's status reads Scanning at first; by 9.5 s it has left that state and shows
        // the name of the drone's current state.
        Text status = list.GetChild(1).Find("Status").GetComponent<Text>();
        Assert.Equal("Scanning", status.text);
        Play.Do("wait 9.5");
        Assert.NotEqual("Scanning", status.text);
        Assert.Equal(Play.Find<Drone>().state.ToString(), status.text);

        Device camera = Device.GetDevice(0), drone = Device.GetDevice(1);
        // Finding by path picks the first DeviceBlock, the camera; its feed turns the camera on
        // and renders it into the shared feed texture.
        Play.Do("click " + UI + "DeviceList/DeviceBlock(Clone)");
        Assert.Equal(Screen.CamFeed, Controller.currentScreen);
        Assert.True(Play.Active(UI + "Feed"));
        Assert.True(camera.cam.gameObject.activeSelf);
        Assert.Equal(Controller.feedTexture, camera.cam.targetTexture);
        // Invoking the second button switches feeds: the camera is turned off and released from
        // the texture, which passes to the drone along with its FeedControl panel.
        list.GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.False(camera.cam.gameObject.activeSelf);
        Assert.Null(camera.cam.targetTexture);
        Assert.Equal(Controller.feedTexture, drone.cam.targetTexture);
        Assert.True(Play.Active(UI + "ControlPanel/FeedControl"));

        // A map click hides a feed, and on the map picks a device by its icon.
        Play.Do("click " + UI + "Map");
        Assert.False(Play.Active(UI + "Feed"));
        Assert.Equal(Screen.BluePrint, Controller.currentScreen);
        // Clicking the map at the drone's position opens its DroneFeed; ShowFeed by index then
        // returns to the camera.
        Aim(drone.transform.position.x, drone.transform.position.z);
        Play.Do("click " + UI + "Map");
        Assert.Equal(Screen.DroneFeed, Controller.currentScreen);
        Controller.ShowFeed(0);
        Assert.Equal(Screen.CamFeed, Controller.currentScreen);
    }

    [Fact]
    public void ADroneIsSentFromItsFeedToAPointOnTheMap()
    {
        Play.ToPreGame("security");
        Own.Cmd_SpawnDrone(new Vector3(30, 2, 0));
        Play.Do("wait 0.1");
        // With only the drone spawned, it has index 0.
        Controller.ShowFeed(0);
        Play.Do("click " + UI + "ControlPanel/FeedControl/SetPosition");
        Assert.Equal(Screen.SetPos, Controller.currentScreen);
        Aim(60, 30);
        // In SetPos a map click sends the drone to the aimed point and returns to BluePrint at
        // once.
        Play.Do("click " + UI + "Map");
        Assert.Equal(Screen.BluePrint, Controller.currentScreen);
        Drone drone = Play.Find<Drone>();
        Assert.Equal(DroneMovement.AIState.Moving, drone.state);
        // Frames run until the drone is back to Scanning, up to 3000; it must then stand at the
        // aimed point at height 1.8.
        for (int frame = 0; frame < 3000 && drone.state != DroneMovement.AIState.Scanning; frame++)
            Engine.Frame();
        Assert.Equal(new Vector3(60, 1.8f, 30), drone.transform.position);
    }

    [Fact]
    public void SecuritySeesTheAlertAndWins()
    {
        Play.ToGame("security");
        // An alert at the origin sets the status to Alert with a popup; 20 s later it is Patrol
        // again and the popup is gone.
        DroneManager.singleton.GoAgro(Vector3.zero);
        Play.Do("wait 0.1");
        Assert.Equal("Alert", Play.Text(UI + "Status"));
        Assert.Equal("The hacker has been spotted", Play.Text("/Canvas/TerminalHacked(Clone)/Text"));
        Play.Do("wait 20");
        Assert.Equal("Patrol", Play.Text(UI + "Status"));
        Assert.Null(GameObject.Find("/Canvas/TerminalHacked(Clone)"));

        // Neutralising the hacker shows Win on the hacker's canvas.
        Play.Db.NeutraliseHacker();
        Play.Do("wait 0.1");
        Assert.True(Play.Active("/HackerCanvas(Clone)/Win"));
    }

    [Fact]
    public void ThePuppetFollowsTheHackerAndHisDeedsAreReported()
    {
        Play.ToPreGame("security");
        // The wait after Return lets the hacker's entry be announced on the security canvas.
        Play.Do("remote Cmd_RefreshHackerPos 10,0,5", "key Return", "wait 5.5");
        HackerPuppet puppet = Play.Db.hackerCharacter;
        // Security sees a puppet not in server mode, and no server puppet exists.
        Assert.False(puppet.serverMode);
        Assert.Null(GameObject.Find("HackerPuppetServer(Clone)"));
        Assert.Equal("The hacker has entered the facility", Play.Text("/Canvas/HackerEntered(Clone)/Text"));

        Play.Do("remote Cmd_RefreshHackerPos 20,0,5", "remote Cmd_ChangeHackerStand 2", "wait 1");
        // A second later the puppet is within 0.05 of the sent position, and stand 2 sets its
        // Crouch flag.
        Assert.True(Vector3.Distance(new Vector3(20, 0, 5), puppet.transform.position) < 0.05f);
        Assert.True(puppet.GetComponentInChildren<Animator>().GetBool("Crouch"));

        Transform canvas = GameObject.Find("/Canvas").transform;
        Play.Do("remote Cmd_HackTerminal", "wait 0.04");
        // Each hack adds a popup as the canvas's last child; the fourth hack in a row is reported
        // as the main terminal.
        Assert.Equal("A terminal has been hacked", canvas.GetChild(canvas.childCount - 1).GetComponentInChildren<Text>().text);
        Play.Do("remote Cmd_HackTerminal", "remote Cmd_HackTerminal", "remote Cmd_HackTerminal", "wait 0.04");
        Assert.Equal("The main terminal has been hacked", canvas.GetChild(canvas.childCount - 1).GetComponentInChildren<Text>().text);
        // Three seconds later the terminal popup is gone.
        Play.Do("wait 3");
        Assert.Null(GameObject.Find("/Canvas/TerminalHacked(Clone)"));

        // The hacker leaving shows Lose on the hacker's canvas.
        Play.Do("remote Cmd_HackerExit", "wait 0.04");
        Assert.True(Play.Active("/HackerCanvas(Clone)/Lose"));
    }
}
