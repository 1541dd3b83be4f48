/*
 * These xUnit tests drive the lobby and pre-game from the client side. Host.Start and Host.Join
 * bring up or join the other end, and Play.Do scripts of "click" and "wait" steps advance
 * simulated time. Each test then reads back lobby texts, SyncDB fields and which side's objects
 * are enabled. A test that begins in the main menu first calls Scene.Build and then Engine.Frame,
 * so the menu exists before its Connect button is clicked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using State = SyncDB.CurrentState;

public class ClientTests
{
    /// <summary>
    /// The button is looked up by its absolute path on every call, so the check always reads the
    /// lobby in the current scene.
    /// </summary>
    static bool ReadyInteractable() { return GameObject.Find("/Canvas/Lobby/Ready").GetComponent<Button>().interactable; }

    [Fact]
    public void ConnectShowsTheTypedAddress()
    {
        Host.Start("hacker");
        Play.Do("wait 0.2");
        Assert.False(NetworkServer.active);
        // No server is active on this side, yet the lobby reports the loopback address it
        // connected to.
        Assert.Equal("Connected to 127.0.0.1", Play.Text("/Canvas/Lobby/ServerIP"));
    }

    [Fact]
    public void ClientLobbyTogglesReadinessAndLeaves()
    {
        Scene.Build();
        Engine.Frame();
        Play.Do("click /MainMenu/Connect", "wait 0.5");
        // Ready stays non-interactable right after Connect; it is only asserted interactable once
        // both Host.Start calls below have run.
        Assert.False(ReadyInteractable());

        // The side passed to Host.Start decides which status line carries "(You)". "security"
        // marks the security line, and the later "hacker" call moves the mark to the hacker line.
        Host.Start("security");
        Play.Do("wait 0.5");
        Assert.Equal("Connected", Play.Text("/Canvas/Lobby/HackerStatus"));
        Assert.Equal("Connected (You)", Play.Text("/Canvas/Lobby/SecurityStatus"));

        Host.Start("hacker");
        Play.Do("wait 0.5");
        Assert.Equal("Connected (You)", Play.Text("/Canvas/Lobby/HackerStatus"));
        Assert.Equal("Connected", Play.Text("/Canvas/Lobby/SecurityStatus"));
        Assert.False(Play.Active("/Canvas/Lobby/Stop"));
        Assert.True(ReadyInteractable());

        // The button caption names the next action. After the first click hackerState is Ready and
        // the caption reads "Not Ready"; a second click returns hackerState to WaitForReady and
        // the caption to "Ready".
        Play.Do("click /Canvas/Lobby/Ready", "wait 0.4");
        Assert.Equal(State.Ready, Play.Db.hackerState);
        Assert.Equal("Not Ready", Play.Text("/Canvas/Lobby/Ready/Text"));
        Assert.Equal("Connected (You) (Ready)", Play.Text("/Canvas/Lobby/HackerStatus"));
        Play.Do("click /Canvas/Lobby/Ready", "wait 0.4");
        Assert.Equal(State.WaitForReady, Play.Db.hackerState);
        Assert.Equal("Ready", Play.Text("/Canvas/Lobby/Ready/Text"));

        // The session's SyncDB is held before disconnecting, so the ErrorEnd check reads that
        // instance whatever Play.Db refers to once the main menu is back.
        SyncDB db = Play.Db;
        Play.Do("click /Canvas/Lobby/Disconnect");
        Assert.Equal(State.ErrorEnd, db.serverState);
        Assert.NotNull(GameObject.Find("/MainMenu"));
    }

    [Fact]
    public void PreGameTurnsOnEachSidesTools()
    {
        Play.ToPreGame("hacker");
        GameObject own = Host.Own();
        Assert.True(own.transform.Find("HackerOnly").gameObject.activeSelf);
        Assert.Single(own.GetComponents<HackerObj>());
        Assert.True(Play.Active("/Canvas/HackerPreGame"));
        // No facility tile has a "Map" child on the hacker's side, while on the security side
        // every tile has one.
        Assert.All(Play.Db.facility.transform.Cast<Transform>(), tile => Assert.Null(tile.Find("Map")));

        Play.ToPreGame("security");
        own = Host.Own();
        Assert.True(own.transform.Find("SecurityOnly").gameObject.activeSelf);
        Assert.Single(own.GetComponents<SecurityObj>());
        Assert.True(Play.Active("/Canvas/SecurityGame"));
        Assert.All(Play.Db.facility.transform.Cast<Transform>(), tile => Assert.NotNull(tile.Find("Map")));
        // Engine.errors is checked only after both setups, so neither pre-game may have reported
        // an exception.
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HooksRunOnAClientOnlyForChangedValues()
    {
        List<State> seen = new List<State>();
        // In this first half no client is connected, and two joins that bring serverState to
        // WaitForReady must leave the listener silent.
        Play.EmptyServer();
        Play.Db.onServerStateChange.AddListener(() => seen.Add(Play.Db.serverState));
        Host.Join();
        Host.Join();
        Play.Do("wait 0.5");
        Assert.Equal(State.WaitForReady, Play.Db.serverState);
        Assert.Empty(seen);

        Scene.Build();
        Engine.Frame();
        Play.Do("click /MainMenu/Connect");
        // This listener is added after Connect but before the client's state arrives. The same
        // list collects from both listeners, so the single entry below counts every call either of
        // them made.
        Play.Db.onServerStateChange.AddListener(() => seen.Add(Play.Db.serverState));
        Play.Do("wait 0.1");
        Host.Join();
        Play.Do("wait 0.5");
        Assert.Equal(new[] { State.WaitForReady }, seen);
    }
}
