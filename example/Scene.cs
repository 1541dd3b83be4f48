// The host's part: builds the menu and game scenes and the prefabs that the scripts expect.
// Everything here is a placeholder that holds only the objects, tags, layers and components the
// code looks up or calls; there is no art.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Build resets the engine and makes every prefab once into the static fields. It then registers
/// BuildMenu and BuildGame for the engine to run whenever "Menu" or "Game" is loaded, so both
/// builders rely on BuildPrefabs having run first. Scene roots that need wiring are made inactive
/// by Root and filled field by field while inactive; children added with Obj under such a root stay
/// inactive with it. The helpers chain: Obj names, tags and parents, At places and returns the same
/// object, and Box, Label and Btn add parts. The names and paths here are the ones Host clicks,
/// types into and prints.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Shared between BuildPrefabs and the scene builders, which only run after Build has filled
    /// them.
    /// </summary>
    static GameObject playerPrefab, camPrefab, dronePrefab, terminalPrefab, exitDoorPrefab, deviceBlockPrefab;
    static GameObject spottedPrefab, terminalHackedPrefab, hackerEnteredPrefab;
    /// <summary>
    /// Kept in BuildPrefabs' name order, which BuildGame reads by index: 0 is Block1D and 6 is
    /// ServerRoom.
    /// </summary>
    static List<GameObject> blocks;
    static Material redMaterial;

    // Clears the engine, registers the prefabs and scenes, and loads the menu.
    public static void Build()
    {
        Engine.Reset();
        BuildPrefabs();
        Engine.AddScene("Menu", BuildMenu);
        Engine.AddScene("Game", BuildGame);
        Engine.LoadScene("Menu");
    }

    static GameObject Obj(string name, GameObject parent, string tag = "Untagged", int layer = 0)
    {
        GameObject go = new GameObject(name) { tag = tag, layer = layer };
        // worldPositionStays false keeps the local position, so a child made here sits at its
        // parent's origin until At moves it.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject At(GameObject go, float x, float y, float z)
    {
        // Returns the same object, so calls nest: Box(At(Obj(...), ...), ...).
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    // Built inactive, so that Awake sees its wired fields.
    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    static GameObject Prefab(string name, string tag = "Untagged")
    {
        GameObject go = new GameObject(name) { tag = tag };
        // Handed to Engine.MakePrefab right after creation, before any child or component is
        // added.
        Engine.MakePrefab(go);
        return go;
    }

    static BoxCollider Box(GameObject go, float x, float y, float z, bool trigger = false, float centerY = 0)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(x, y, z);
        // centerY lifts the box: a box 1.8 tall with centerY 0.9 spans 0 to 1.8, from the player's
        // feet to head.
        box.center = new Vector3(0, centerY, 0);
        box.isTrigger = trigger;
        return box;
    }

    static Text Label(GameObject parent, string name, string text = "")
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button Btn(GameObject parent, string name, Object target, string method, params object[] args)
    {
        Button b = Obj(name, parent).AddComponent<Button>();
        // A click calls method on target by name with these args, for example ChangeSpawnPoint
        // with i for spawn button i.
        b.onClick.AddPersistentListener(target, method, args);
        return b;
    }

    static Interactable MakeInteractable(GameObject go, float time, string action, bool active)
    {
        Interactable i = go.AddComponent<Interactable>();
        i.timeToFinish = time;
        i.action = action;
        i.active = active;
        i.charOffset = new Vector3(0, 0, 1.5f);
        // The trigger box is 3 wide and centred 1 up, so it covers y from -0.5 to 2.5 around the
        // object.
        Box(go, 3, 3, 3, true, 1);
        return i;
    }

    static void BuildMenu()
    {
        GameObject manager = Root("NetworkManager");
        CustomNetworkManager network = manager.AddComponent<CustomNetworkManager>();
        // The online and offline scene names match the two that Build registers.
        network.playerPrefab = playerPrefab;
        network.onlineScene = "Game";
        network.offlineScene = "Menu";
        manager.SetActive(true);

        GameObject menu = Root("MainMenu");
        MainMenuManager main = menu.AddComponent<MainMenuManager>();
        // These names match Host's "type /MainMenu/Address" and "click /MainMenu/StartServer" or
        // "click /MainMenu/Connect".
        main.address = Obj("Address", menu).AddComponent<InputField>();
        Btn(menu, "StartServer", main, "StartServer");
        Btn(menu, "Connect", main, "Connect");
        Btn(menu, "Quit", main, "ExitTheGame");
        menu.SetActive(true);
    }

    static void BuildGame()
    {
        GameObject facilityObj = Root("Facility");
        LevelGeneration level = facilityObj.AddComponent<LevelGeneration>();
        // Each shape list holds a single prefab, so any pick from a list gives that one tile.
        level.blocks_1d = new List<GameObject> { blocks[0] };
        level.blocks_2d_i = new List<GameObject> { blocks[1] };
        level.blocks_2d_l = new List<GameObject> { blocks[2] };
        level.blocks_3d = new List<GameObject> { blocks[3] };
        level.blocks_4d = new List<GameObject> { blocks[4] };
        level.blocks_ent = new List<GameObject> { blocks[5] };
        level.blocks_serv = new List<GameObject> { blocks[6] };
        level.terminalPrefab = terminalPrefab;
        level.exitDoorPrefab = exitDoorPrefab;
        level.redMaterial = redMaterial;

        GameObject droneObj = Root("DroneManager");
        DroneManager drones = droneObj.AddComponent<DroneManager>();
        droneObj.AddComponent<Pathfinder>();
        drones.agroPoint = Obj("AgroPoint", droneObj).transform;
        drones.dronePrefab = dronePrefab;

        GameObject dbObj = Root("SyncDB");
        SyncDB db = dbObj.AddComponent<SyncDB>();
        db.facility = level;
        db.droneManager = drones;
        db.youHaveBeenSpottedPrefab = spottedPrefab;
        db.terminalHacked = terminalHackedPrefab;
        db.hackerEntered = hackerEnteredPrefab;
        db.onServerStateChange = new UnityEvent();
        db.onStateChange = new UnityEvent();
        db.onPreGameCounterChange = new UnityEvent();
        dbObj.SetActive(true);

        GameObject canvas = Root("Canvas");
        canvas.AddComponent<CanvasSwitch>();
        // CanvasSwitch and ServerInGameStats sit on the canvas itself; the stats' three labels are
        // wired further down, while the canvas is still inactive.
        ServerInGameStats stats = canvas.AddComponent<ServerInGameStats>();

        GameObject lobby = Obj("Lobby", canvas);
        LobbyInfoRenderer info = lobby.AddComponent<LobbyInfoRenderer>();
        info.serverIPHolder = Label(lobby, "ServerIP");
        info.hackerStatus = Label(lobby, "HackerStatus");
        info.securityStatus = Label(lobby, "SecurityStatus");
        info.readyButton = Btn(lobby, "Ready", info, "ReadyButton");
        // The Ready button holds its own Text child, which Show prints as
        // "/Canvas/Lobby/Ready/Text: Ready".
        Label(info.readyButton.gameObject, "Text", "Ready");
        info.disconnectButton = Btn(lobby, "Disconnect", info, "DisconnectButton");
        info.stopButton = Btn(lobby, "Stop", info, "StopButton");

        Obj("Cam", canvas).AddComponent<Camera>();

        GameObject preGame = Obj("HackerPreGame", canvas);
        HackerPreGame spawnPicker = preGame.AddComponent<HackerPreGame>();
        spawnPicker.counterText = Label(preGame, "Counter");
        // Button i calls ChangeSpawnPoint(i) and its Image goes in buttons[i], so a button's index
        // and its picture always match.
        spawnPicker.buttons = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            Button b = Btn(preGame, "Spawn" + i, spawnPicker, "ChangeSpawnPoint", i);
            spawnPicker.buttons[i] = b.gameObject.AddComponent<Image>();
        }

        Obj("SecurityGame", canvas);
        Label(Obj("ServerPreGame", canvas), "Countdown", "Countdown: 40");
        GameObject serverGame = Obj("ServerGame", canvas);
        stats.terminalCounter = Label(serverGame, "Terminals", "Terminals hacked: 0/3");
        stats.mainTerminalCounter = Label(serverGame, "MainTerminal", "Main terminal hacked: No");
        stats.alertCounter = Label(serverGame, "Alerts", "Number of alerts: 0");
        // Saved as CanvasSwitch shows them: the lobby only.
        foreach (string panel in new[] { "HackerPreGame", "SecurityGame", "ServerPreGame", "ServerGame" })
            canvas.transform.Find(panel).gameObject.SetActive(false);
        // Switched on last, so the canvas' components wake with every label and button already
        // wired.
        canvas.SetActive(true);
    }

    static void BuildPrefabs()
    {
        redMaterial = new Material("Red");
        blocks = new List<GameObject>();
        foreach (string name in new[] { "Block1D", "Block2DI", "Block2DL", "Block3D", "Block4D", "Entrance", "ServerRoom" })
            blocks.Add(Block(name, name == "Entrance" ? 1 : (name == "ServerRoom" ? 2 : 0)));

        terminalPrefab = Prefab("Terminal", "Terminal");
        Interactable terminal = MakeInteractable(terminalPrefab, 3, "Hack", false);
        terminal.hackingScreen = Obj("Screen", terminalPrefab);
        terminal.hackingBar = Obj("Bar", terminal.hackingScreen);
        // The hacking Screen, with its Bar inside, starts hidden.
        terminal.hackingScreen.SetActive(false);

        exitDoorPrefab = Prefab("ExitDoor", "Exit");
        MakeInteractable(exitDoorPrefab, 0, "Escape", false);
        // The exit door carries its own SpawnPoint, 3 along its local z.
        At(Obj("SpawnPoint", exitDoorPrefab, "SpawnPoint"), 0, 0, 3);

        spottedPrefab = Message("Spotted", "You have been spotted!");
        terminalHackedPrefab = Message("TerminalHacked", "A terminal has been hacked");
        hackerEnteredPrefab = Message("HackerEntered", "The hacker has entered the facility");

        // Cameras and drones share Device's layout; only the drone gets an Animator.
        camPrefab = Device("CCTV");
        camPrefab.AddComponent<CCTVCam>();
        dronePrefab = Device("Drone");
        dronePrefab.AddComponent<Drone>();
        dronePrefab.AddComponent<Animator>();

        deviceBlockPrefab = Prefab("DeviceBlock");
        // One entry of the security's device list: a Button with Type and Status labels, handed to
        // SecurityUIController in SecurityOnly.
        DeviceUIBlock block = deviceBlockPrefab.AddComponent<DeviceUIBlock>();
        deviceBlockPrefab.AddComponent<Button>();
        block.type = Label(deviceBlockPrefab, "Type");
        block.status = Label(deviceBlockPrefab, "Status");

        GameObject canvas = Prefab("HackerCanvas");
        HackerMenuManager menus = canvas.AddComponent<HackerMenuManager>();
        menus.pauseMenu = Obj("Pause", canvas);
        Btn(menus.pauseMenu, "Resume", menus, "CloseMenu");
        Btn(menus.pauseMenu, "Exit", menus, "ExitToMenu");
        menus.winMenu = Obj("Win", canvas);
        Label(menus.winMenu, "Title", "You won");
        Btn(menus.winMenu, "Exit", menus, "ExitToMenu");
        menus.loseMenu = Obj("Lose", canvas);
        Label(menus.loseMenu, "Title", "You lost");
        Btn(menus.loseMenu, "Exit", menus, "ExitToMenu");
        // The same canvas is registered under "Hacker/HackerCanvas" and passed to HackerPlayer, so
        // HackerGUI holds that prefab too.
        Resources.Register("Hacker/HackerCanvas", canvas);

        // The two puppets differ only in serverMode.
        Resources.Register("Hacker/HackerPuppet", Puppet("HackerPuppet", false));
        Resources.Register("Hacker/HackerPuppetServer", Puppet("HackerPuppetServer", true));
        Resources.Register("Hacker/HackerPlayer", HackerPlayer(canvas));

        // Made last, since ClientObj and the security UI point at camPrefab and deviceBlockPrefab,
        // built above.
        playerPrefab = Prefab("Player");
        ClientObj client = playerPrefab.AddComponent<ClientObj>();
        client.camPrefab = camPrefab;
        client.hackerOnly = Obj("HackerOnly", playerPrefab);
        DevTools dev = client.hackerOnly.AddComponent<DevTools>();
        dev.devMapCam = At(Obj("MapCam", client.hackerOnly), 0, 120, 0);
        // Euler 90 about x turns the map camera, 120 up, to look straight down.
        dev.devMapCam.transform.localRotation = Quaternion.Euler(90, 0, 0);
        dev.devMapCam.AddComponent<Camera>();
        dev.devVaultCam = At(Obj("VaultCam", client.hackerOnly), 0, 5, -10);
        dev.devVaultCam.AddComponent<Camera>();
        // Both team subtrees are saved inactive in the prefab.
        client.hackerOnly.SetActive(false);
        client.securityOnly = SecurityOnly(playerPrefab);
        client.securityOnly.SetActive(false);
    }

    // A 30 x 30 tile: terminal points at its corners, a path point at drone height, and the
    // security's map 10 below the level (floor and walls at its edges).
    static GameObject Block(string name, int type)
    {
        GameObject block = Prefab(name);
        GameObject points = Obj("TerminalPoints", block);
        for (int i = 0; i < 4; i++)
            At(Obj("TerminalPoint", points, "TerminalPoint"), i < 2 ? -10 : 10, 0, i % 2 == 0 ? -10 : 10);
        At(Obj("PathPoint", block, "PathPoint"), 0, 1.8f, 0);

        GameObject map = Obj("Map", block);
        map.AddComponent<RemoveForHacker>();
        map.AddComponent<MeshRenderer>();
        // The floor is 1 thick at -10.55, so its top is at -10.05, just under the map level of
        // -10.
        Box(At(Obj("Floor", map, "BlueprintFloor"), 0, -10.55f, 0), 30, 1, 30);
        for (int side = -1; side <= 1; side += 2)
        {
            // The walls at ±14.5 are 1 thick, so their outer faces sit at ±15, the tile's edges.
            Box(At(Obj("Wall", map), side * 14.5f, -10, 0), 1, 2, 30);
            Box(At(Obj("Wall", map), 0, -10, side * 14.5f), 30, 2, 1);
        }

        if (type == 1)
            Obj("SpawnPoint", block, "SpawnPoint");
        if (type == 2)
        {
            // The server room adds a door 5 back with an Animator, and a main terminal 3 to the
            // side with timeToFinish 5 against the terminals' 3.
            At(Obj("ServerDoor", block, "ServerDoor"), 0, 0, -5).AddComponent<Animator>();
            MakeInteractable(At(Obj("MainTerminal", block, "MainTerminal"), 3, 0, 0), 5, "Hack", false);
        }
        return block;
    }

    static GameObject Message(string name, string text)
    {
        GameObject message = Prefab(name);
        message.AddComponent<DestroyAfterTime>().time = 3;
        Label(message, "Text", text);
        return message;
    }

    // A camera or drone: its feed camera, and its map icon 12 below.
    static GameObject Device(string name)
    {
        GameObject device = Prefab(name);
        Obj("Cam", device).AddComponent<Camera>();
        // The icon is a child, so it follows the device; its 3 × 1 × 3 box is on layer 10, not on
        // the device's layer 0.
        GameObject icon = At(Obj("Icon", device, "Untagged", 10), 0, -12, 0);
        icon.AddComponent<IconCollider>();
        Box(icon, 3, 1, 3);
        icon.AddComponent<ResetRotation>();
        return device;
    }

    static GameObject Puppet(string name, bool serverMode)
    {
        GameObject puppet = Prefab(name);
        puppet.AddComponent<HackerPuppet>().serverMode = serverMode;
        Obj("Model", puppet).AddComponent<Animator>();
        return puppet;
    }

    static GameObject HackerPlayer(GameObject hackerCanvas)
    {
        GameObject player = Prefab("HackerPlayer");
        // Ignore Raycast: in a hacker's run the server's sight checks share this scene.
        player.layer = 2;
        Animator model = Obj("Model", player, "Untagged", 8).AddComponent<Animator>();
        GameObject focus = At(Obj("CamFocus", player, "Untagged", 8), 0, 1.5f, 0);
        // The camera sits 0.5 right and 2.8 back of the focus, 0.2 nearer than CamTarget at 3
        // back.
        GameObject target = At(Obj("CamTarget", focus, "Untagged", 8), 0.5f, 0, -3);
        Camera cam = At(Obj("Camera", focus, "Untagged", 8), 0.5f, 0, -2.8f).AddComponent<Camera>();

        player.AddComponent<Rigidbody>();
        Box(player, 0.6f, 1.8f, 0.6f, false, 0.9f);
        PlayerControls controls = player.AddComponent<PlayerControls>();
        controls.speed = 3;
        controls.runningSpeed = 6;
        // Crouching is half the walking speed of 3, and running is twice it.
        controls.crouchingSpeed = 1.5f;
        controls.sarahAnimator = model;
        controls.camFocus = focus.transform;
        CameraControls camControls = player.AddComponent<CameraControls>();
        camControls.focus = focus.transform;
        camControls.targetCamPos = target.transform;
        camControls.cam = cam;
        camControls.mouseSpeed = 2;
        player.AddComponent<Interact>();
        player.AddComponent<ObjectiveManager>();
        // Added last, so that its Start (newest first) builds the icons before ObjectiveManager's.
        HackerGUI gui = player.AddComponent<HackerGUI>();
        gui.cam = cam;
        gui.targetTexture = new Texture { name = "TargetIcon" };
        gui.exitTexture = new Texture { name = "ExitIcon" };
        gui.textColor = Color.white;
        gui.hackerCanvas = hackerCanvas;
        return player;
    }

    static GameObject SecurityOnly(GameObject player)
    {
        GameObject security = Obj("SecurityOnly", player);
        // The security's camera is 5 below the player object, turned to look straight down, and
        // orthographic with size 40, so its view is 80 units tall.
        GameObject mainCam = At(Obj("MainCamera", security, "MainCamera"), 0, -5, 0);
        mainCam.transform.localRotation = Quaternion.Euler(90, 0, 0);
        Camera cam = mainCam.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 40;

        // The cursor sits at -10, the same depth as each block's map.
        GameObject cursor = At(Obj("Cursor", security), 0, -10, 0);
        cursor.AddComponent<BlueprintCursor>();
        BlueprintRaycaster raycaster = cursor.AddComponent<BlueprintRaycaster>();
        GameObject preview = Obj("Preview", cursor);
        raycaster.previewHolder = preview.AddComponent<PreviewHolder>();
        preview.AddComponent<LineRenderer>();
        raycaster.previewHolder.sprites = new[] { Obj("Sprite", preview).AddComponent<SpriteRenderer>() };
        raycaster.camIcon = Obj("CamIcon", cursor);
        raycaster.droneIcon = Obj("DroneIcon", cursor);

        GameObject ui = Obj("UI", security);
        SecurityUIController controller = ui.AddComponent<SecurityUIController>();
        controller.controlPanel = Obj("ControlPanel", ui);
        GameObject blueprint = Obj("BluePrint", controller.controlPanel);
        // These buttons switch the control panel by name: "BuyingCam" and "BuyingDrone", and
        // Cancel goes back to "BluePrint".
        Btn(blueprint, "BuyCam", controller, "ChangeControlPanel", "BuyingCam");
        Btn(blueprint, "BuyDrone", controller, "ChangeControlPanel", "BuyingDrone");
        controller.camCoolDownFill = Obj("CamCoolDown", blueprint).AddComponent<Image>();
        controller.droneCoolDownFill = Obj("DroneCoolDown", blueprint).AddComponent<Image>();
        // Cancel lives in its own Cancel panel, a sibling of BluePrint and FeedControl.
        Btn(Obj("Cancel", controller.controlPanel), "Cancel", controller, "ChangeControlPanel", "BluePrint");
        GameObject feedControl = Obj("FeedControl", controller.controlPanel);
        Btn(feedControl, "SetPosition", controller, "SetPosition");
        Btn(feedControl, "HideFeed", controller, "HideFeed");
        controller.deviceList = Obj("DeviceList", ui);
        controller.deviceBlockPrefab = deviceBlockPrefab;
        controller.feedTexture = new RenderTexture(256, 256, 16) { name = "Feed" };
        controller.feed = Obj("Feed", ui);
        controller.feed.SetActive(false);
        controller.status = Label(ui, "Status", "Patrol");
        // The drone's cooldown of 20 is twice the camera's 10; each has its fill Image under
        // BluePrint.
        controller.camCoolDown = 10;
        controller.droneCoolDown = 20;
        Btn(ui, "Map", controller, "OnMapClick");
        return security;
    }
}
