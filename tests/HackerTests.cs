/*
 * These tests play the hacker's side. They cover picking a spawn and starting, walking, posture
 * and camera control, hacking three terminals and then the main one before escaping, interrupting
 * a hack, the pause and outcome menus, developer keys, and being spotted by a camera. Stand puts
 * the player on a spot, and Shows searches the labels the GUI stub records. Input is scripted
 * through "key" and "axis" steps, and time advances through "wait" steps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = SyncDB.CurrentState;

public class HackerTests
{
    /// <summary>
    /// Each read runs Play.Find again, so after each fresh ToPreGame or ToGame the property returns
    /// the current player and never one from an earlier setup.
    /// </summary>
    static PlayerControls Player { get { return Play.Find<PlayerControls>(); } }

    /// <summary>
    /// The player first goes to the same far spot the interruption test uses to leave a terminal. A
    /// short wait follows each move, so every call starts away from the target.
    /// </summary>
    static void Stand(Vector3 at)
    {
        Player.transform.position = new Vector3(0, 0, -200);
        Play.Do("wait 0.04");
        Player.transform.position = at;
        Play.Do("wait 0.04");
    }

    /// <summary>
    /// The text must match exactly, including rich-text tags such as &lt;b&gt;.
    /// </summary>
    static bool Shows(string label) { return GUI.labels.Any(l => l.text == label); }

    [Fact]
    public void HackerPicksASpawnPointAndStartsThere()
    {
        Play.ToPreGame("hacker");
        Play.Do("wait 1", "click /Canvas/HackerPreGame/Spawn1");
        // After the 1 s wait the counter reads 39 seconds.
        Assert.Equal("Action phase starts in 39 seconds", Play.Text("/Canvas/HackerPreGame/Counter"));
        Image[] buttons = Play.Find<HackerPreGame>().buttons;
        // The picked button turns (0.48, 0.84, 0.95) while the others stay white.
        Assert.Equal(new Color(0.48f, 0.84f, 0.95f), buttons[1].color);
        Assert.Equal(Color.white, buttons[0].color);
        // Return followed by 5.5 s ends the pre-game without waiting out the countdown. Spawn1
        // then places the player beyond z = 30.
        Play.Do("key Return", "wait 5.5");
        Assert.False(Play.Active("/Canvas/HackerPreGame"));
        Assert.True(Player.transform.position.z > 30);

        // The entrance, the far side's exit, or any of the three when none was picked.
        foreach ((int pick, System.Func<float, bool> side) in new (int, System.Func<float, bool>)[] { (0, z => Mathf.Abs(z) < 1), (2, z => z < -30), (-1, z => Mathf.Abs(z) < 1 || Mathf.Abs(z) > 30) })
        {
            Play.ToPreGame("hacker");
            // A pick of -1 clicks no spawn, and its check accepts either the middle (|z| < 1) or a
            // far side (|z| > 30).
            if (pick >= 0) Play.Do("click /Canvas/HackerPreGame/Spawn" + pick);
            Play.Do("key Return", "wait 5.5");
            Assert.True(side(Player.transform.position.z));
        }
    }

    [Fact]
    public void HackerWalksRunsCrouchesAndLooks()
    {
        Play.ToGame("hacker");
        Transform player = Player.transform;
        Vector3 start = player.position;
        Play.Do("axis Vertical 1", "wait 1", "axis Vertical 0", "wait 0.5");
        Assert.True(Vector3.Distance(start, player.position) > 2);
        // After 0.5 s with no input, the synced character on SyncDB must stand within 0.01 of the
        // local player.
        Assert.True(Vector3.Distance(player.position, Play.Db.hackerCharacter.transform.position) < 0.01f);

        Play.Do("key LeftShift", "wait 0.1");
        Assert.Equal(1, Play.Db.hackerPosture);
        Play.Do("key LeftControl", "wait 0.1");
        Assert.Equal(2, Play.Db.hackerPosture);
        // A second Control press gives 1, the value before crouching, rather than 0.
        Play.Do("key LeftControl", "wait 0.1");
        Assert.Equal(1, Play.Db.hackerPosture);

        Transform focus = player.Find("CamFocus");
        float yaw = focus.rotation.eulerAngles.y;
        // Half a second of Mouse Y at -5 must leave the pitch at 20° to two decimals, while Mouse
        // X only has to change the yaw.
        Play.Do("axis Mouse Y -5", "axis Mouse X 1", "wait 0.5", "axis Mouse Y 0", "axis Mouse X 0");
        Assert.Equal(20, focus.localRotation.eulerAngles.x, 2);
        Assert.NotEqual(yaw, focus.rotation.eulerAngles.y);

        Transform cam = focus.Find("Camera");
        // Mouse2 moves CamTarget to x = -0.5 at once, and within a second the camera's local x
        // follows to two decimals.
        Play.Do("key Mouse2", "wait 1");
        Assert.Equal(-0.5f, focus.Find("CamTarget").localPosition.x);
        Assert.Equal(-0.5f, cam.localPosition.x, 2);

        // A wall 1.9 behind the focus: the ray to the camera's spot hits it 1.926 away.
        GameObject wall = new GameObject("Wall");
        wall.transform.position = focus.TransformPoint(new Vector3(0, 0, -2));
        wall.transform.rotation = focus.rotation;
        wall.AddComponent<BoxCollider>().size = new Vector3(10, 10, 0.2f);
        Play.Do("wait 1");
        // The wall's near face is at z = -1.9 and the camera spot is (-0.5, 0, -3), which is 3.041
        // away since 0.25 + 9 = 9.25. The hit therefore lies 1.9 × 3.041 / 3 ≈ 1.926 along the
        // ray. The camera stops 0.2 short of it, giving z ≈ -1.726 and x ≈ -0.5 × 1.726 / 3 ≈
        // -0.288.
        float hit = 1.9f * Mathf.Sqrt(9.25f) / 3;
        Assert.Equal(-0.5f * (hit - 0.2f) / 3, cam.localPosition.x, 2);
        Assert.Equal(-hit + 0.2f, cam.localPosition.z, 2);
    }

    [Fact]
    public void HackerHacksTheTerminalsThenTheMainOneAndEscapes()
    {
        Play.ToGame("hacker");
        Assert.Equal(ObjectiveManager.Objectives.Terminals, Play.Find<ObjectiveManager>().currentObjective);
        Assert.True(Shows("Hack 3 terminals"));
        string[] next = { "Hack 2 terminals", "Hack 1 terminal", "Hack the main terminal" };
        // Each terminal shows the F prompt. Pressing F freezes movement and turns on the
        // terminal's Screen child. After 3 more seconds movement returns, the label counts down,
        // and the synced hacked count rises by one.
        GameObject[] terminals = GameObject.FindGameObjectsWithTag("Terminal");
        for (int i = 0; i < 3; i++)
        {
            Stand(terminals[i].transform.position);
            Assert.True(Shows("<b>F</b>      HACK"));
            Play.Do("key F", "wait 0.1");
            Assert.False(Player.moveEnabled);
            Assert.True(terminals[i].transform.Find("Screen").gameObject.activeSelf);
            Play.Do("wait 3");
            Assert.True(Player.moveEnabled);
            Assert.True(Shows(next[i]));
            Assert.Equal(i + 1, Play.Db.nrOfTerminalsHacked);
        }
        Assert.Equal("Terminals hacked: 3/3", Play.Text("/Canvas/ServerGame/Terminals"));
        // All three terminals hacked opens the server door through its Animator's "open" bool.
        Assert.True(GameObject.FindWithTag("ServerDoor").GetComponent<Animator>().GetBool("open"));

        Stand(GameObject.FindWithTag("MainTerminal").transform.position);
        // The main terminal needs longer, with 5.1 s waited after F, before the objective becomes
        // "Exit the facility".
        Play.Do("key F", "wait 5.1");
        Assert.True(Shows("Exit the facility"));
        Assert.Equal("Main terminal hacked: Yes", Play.Text("/Canvas/ServerGame/MainTerminal"));

        // The exit takes no time.
        Stand(GameObject.FindWithTag("Exit").transform.position);
        Play.Do("key F", "wait 0.04");
        // A single 0.04 s step is enough for serverState to become HackerWin, for the Win panel to
        // show and for movement to stop.
        Assert.Equal(State.HackerWin, Play.Db.serverState);
        Assert.True(Play.Active("/HackerCanvas(Clone)/Win"));
        Assert.False(Player.moveEnabled);
    }

    [Fact]
    public void AHackStopsWhenTheHackerLeavesOrPressesFAgain()
    {
        Play.ToGame("hacker");
        GameObject terminal = GameObject.FindWithTag("Terminal");
        Stand(terminal.transform.position);
        Play.Do("key F", "wait 1");
        Player.transform.position = new Vector3(0, 0, -200);
        Play.Do("wait 0.1");
        // Leaving mid-hack frees movement and hides the terminal screen.
        Assert.True(Player.moveEnabled);
        Assert.False(terminal.transform.Find("Screen").gameObject.activeSelf);

        Stand(terminal.transform.position);
        Play.Do("key F", "wait 1", "key F", "wait 0.1");
        Assert.True(Player.moveEnabled);
        Play.Do("wait 3");
        // Pressing F again after 1 s cancels the hack, and 3 more seconds leave the count at 0 and
        // the objective unchanged.
        Assert.Equal(0, Play.Db.nrOfTerminalsHacked);
        Assert.True(Shows("Hack 3 terminals"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void EscapeTogglesPauseButNotTheOutcomeMenus()
    {
        Play.ToGame("hacker");
        HackerGUI gui = Play.Find<HackerGUI>();
        Play.Do("key Escape", "wait 0.1");
        Assert.True(Play.Active("/HackerCanvas(Clone)/Pause"));
        // Pausing hides the HackerGUI, puts the player out of focus and shows the cursor. The
        // second Escape below restores the GUI and focus, but the cursor is not checked again.
        Assert.False(gui.GUIActive);
        Assert.True(Player.outOfFocus);
        Assert.True(Cursor.visible);
        Play.Do("key Escape", "wait 0.1");
        Assert.False(Play.Active("/HackerCanvas(Clone)/Pause"));
        Assert.True(gui.GUIActive);
        Assert.False(Player.outOfFocus);

        Play.Db.NeutraliseHacker();
        // Once the hacker is neutralised, Escape shows the Lose panel instead of Pause, and its
        // Exit button leads back to the main menu.
        Play.Do("wait 0.1", "key Escape", "wait 0.1");
        Assert.True(Play.Active("/HackerCanvas(Clone)/Lose"));
        Assert.False(Play.Active("/HackerCanvas(Clone)/Pause"));
        Play.Do("click /HackerCanvas(Clone)/Lose/Exit");
        Assert.NotNull(GameObject.Find("/MainMenu"));
    }

    [Fact]
    public void DeveloperKeysSwitchCamerasAndRaiseTheAlarm()
    {
        Play.ToGame("hacker");
        DevTools dev = Play.Find<DevTools>();
        // Tab toggles the map camera and takes focus from both the player and the camera controls.
        // Backspace separately toggles the vault camera.
        Play.Do("key Tab", "wait 0.1");
        Assert.True(dev.devMapCam.activeSelf);
        Assert.False(Play.Find<HackerGUI>().GUIActive);
        Assert.True(Player.outOfFocus);
        Assert.True(Play.Find<CameraControls>().outOfFocus);
        Play.Do("key Tab", "wait 0.1");
        Assert.False(dev.devMapCam.activeSelf);
        Assert.False(Player.outOfFocus);
        Play.Do("key Backspace", "wait 0.1");
        Assert.True(dev.devVaultCam.activeSelf);
        Play.Do("key Backspace", "wait 0.1");
        Assert.False(dev.devVaultCam.activeSelf);

        Vector3 at = Player.transform.position;
        // K raises the alarm at the player's x and z with height 1.8 and shows a Spotted popup,
        // which is gone within 3 s.
        Play.Do("key K", "wait 0.1");
        Assert.True(Play.Db.isAlert);
        Assert.Equal(new Vector3(at.x, 1.8f, at.z), DroneManager.singleton.agroPoint.position);
        Assert.Equal("You have been spotted!", Play.Text("/Canvas/Spotted(Clone)/Text"));
        Play.Do("wait 3");
        Assert.Null(GameObject.Find("/Canvas/Spotted(Clone)"));
    }

    [Fact]
    public void ACameraAheadOfTheHackerSpotsHerInHerOwnRun()
    {
        Play.ToPreGame("hacker");
        Play.Do("click /Canvas/HackerPreGame/Spawn0", "key Return", "wait 5.5");
        // The camera is spawned 6 units along z and 2 up from the player. The loop then waits in
        // 0.3 s steps, at most 30 times (9 s), until isAlert is set.
        Play.Do("remote Cmd_SpawnCam " + Play.V(Player.transform.position + new Vector3(0, 2, 6)) + " 0,0,0");
        for (int i = 0; i < 30 && !Play.Db.isAlert; i++)
            Play.Do("wait 0.3");
        Assert.True(Play.Db.isAlert);
        Assert.Equal("You have been spotted!", Play.Text("/Canvas/Spotted(Clone)/Text"));
    }
}
