/*
 * Runs the dedicated server through its lobby, countdown and game, joining clients through Host
 * and checking the synced states in SyncDB and the server canvas texts. A remote step with a
 * number sends a command as that client, 1 being the hacker and 2 security by join order. The
 * tests cover which transitions need both clients: readiness, leaving and the game's terminal
 * count.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;
using State = SyncDB.CurrentState;

public class ServerTests
{
    [Fact]
    public void MenuStartsADedicatedServerAndQuits()
    {
        Host.Start("server");
        Assert.True(NetworkServer.active);
        Assert.Null(GameObject.Find("/MainMenu"));
        Play.Do("wait 0.2");
        Assert.Equal("Dedicated server at localhost", Play.Text("/Canvas/Lobby/ServerIP"));

        // Quit is clicked on a freshly built scene after one frame, and only requests the
        // application to quit.
        Scene.Build();
        Engine.Frame();
        Play.Do("click /MainMenu/Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ServerLobbyShowsEachSideByJoinOrder()
    {
        Play.EmptyServer();
        Play.Do("wait 0.2");
        Assert.Equal("Not yet connected", Play.Text("/Canvas/Lobby/HackerStatus"));
        Assert.Equal("Not yet connected", Play.Text("/Canvas/Lobby/SecurityStatus"));

        // The first client to join gets the hacker side and the second security; each lobby line
        // changes only for its own side.
        Assert.Equal(ClientObj.PlayerTeam.Hacker, Host.Join().team);
        Play.Do("wait 0.4");
        Assert.Equal("Connected", Play.Text("/Canvas/Lobby/HackerStatus"));
        Assert.Equal("Not yet connected", Play.Text("/Canvas/Lobby/SecurityStatus"));

        Assert.Equal(ClientObj.PlayerTeam.Security, Host.Join().team);
        Play.Do("wait 0.1", "remote 2 Cmd_ChangeStatus Ready", "wait 0.4");
        Assert.Equal("Connected", Play.Text("/Canvas/Lobby/HackerStatus"));
        Assert.Equal("Connected (Ready)", Play.Text("/Canvas/Lobby/SecurityStatus"));
        // The dedicated server's lobby hides Ready and Disconnect.
        Assert.False(Play.Active("/Canvas/Lobby/Ready"));
        Assert.False(Play.Active("/Canvas/Lobby/Disconnect"));

        // Stop shuts the server down and brings back the main menu.
        Play.Do("click /Canvas/Lobby/Stop");
        Assert.False(NetworkServer.active);
        Assert.NotNull(GameObject.Find("/MainMenu"));
    }

    [Fact]
    public void BothReadyRunsTheCountdownIntoTheGame()
    {
        Random.seed = 1;
        Host.Start("server");
        Play.Do("wait 0.1");
        SyncDB db = Play.Db;
        Assert.Equal(State.WaitForReady, db.serverState);
        // The map seed lies within 0 to 9999, and the facility is already built while waiting for
        // readiness.
        Assert.InRange(db.mapSeed, 0, 9999);
        Assert.True(db.facility.gameObject.activeSelf);

        // One ready client is not enough: the state stays WaitForReady and the drone manager stays
        // off.
        Play.Do("remote 1 Cmd_ChangeStatus Ready", "wait 0.5");
        Assert.Equal(State.WaitForReady, db.serverState);
        Assert.False(db.droneManager.gameObject.activeSelf);

        // With both ready, all three states reach PreGame within 1.1 s, the drone manager turns on
        // and the countdown reads 39.
        Play.Do("remote 2 Cmd_ChangeStatus Ready", "wait 1.1");
        Assert.Equal(new[] { State.PreGame, State.PreGame, State.PreGame }, new[] { db.serverState, db.hackerState, db.securityState });
        Assert.True(db.droneManager.gameObject.activeSelf);
        Assert.Equal("Countdown: 39", Play.Text("/Canvas/ServerPreGame/Countdown"));

        // Return cuts the countdown to 5, and never lengthens a shorter one.
        Play.Do("key Return", "wait 0.1");
        Assert.Equal(5, db.preGameCounter);
        // Traced: Return sets 5, two seconds later it is 3, and a second Return leaves 3 rather
        // than raising it to 5.
        Play.Do("wait 2", "key Return", "wait 0.1");
        Assert.Equal(3, db.preGameCounter);

        // Three more seconds end the countdown, moving all states to Game and switching the server
        // canvas.
        Play.Do("wait 3");
        Assert.Equal(new[] { State.Game, State.Game, State.Game }, new[] { db.serverState, db.hackerState, db.securityState });
        Assert.True(Play.Active("/Canvas/ServerGame"));
        Assert.False(Play.Active("/Canvas/ServerPreGame"));
    }

    [Fact]
    public void LeavingEndsTheGameOnlyOnceBothHaveJoined()
    {
        Play.EmptyServer();
        Host.Join();
        // A client leaving before the second joins returns the server to WaitForClients with no
        // players, and the server keeps running.
        Play.Do("wait 0.1", "remote leave", "wait 0.1");
        Assert.Equal(State.WaitForClients, Play.Db.serverState);
        Assert.Equal(0, Play.Db.nrOfPlayers);
        Assert.True(NetworkServer.active);

        Play.ToGame("server");
        SyncDB db = Play.Db;
        // Once both have joined, one leaving sets all three states to ErrorEnd, stops the server
        // and returns to the main menu.
        Play.Do("remote 2 leave");
        Assert.Equal(new[] { State.ErrorEnd, State.ErrorEnd, State.ErrorEnd }, new[] { db.serverState, db.hackerState, db.securityState });
        Assert.False(NetworkServer.active);
        Assert.NotNull(GameObject.Find("/MainMenu"));
    }

    [Fact]
    public void ServerCountsHackedTerminals()
    {
        Play.ToGame("server");
        // The first three hacks count up to 3/3 while the main terminal stays No; the fourth
        // leaves 3/3 and marks the main terminal Yes.
        for (int i = 1; i <= 3; i++)
        {
            Play.Do("remote 1 Cmd_HackTerminal");
            Assert.Equal("Terminals hacked: " + i + "/3", Play.Text("/Canvas/ServerGame/Terminals"));
        }
        Assert.Equal("Main terminal hacked: No", Play.Text("/Canvas/ServerGame/MainTerminal"));
        Play.Do("remote 1 Cmd_HackTerminal");
        Assert.Equal("Terminals hacked: 3/3", Play.Text("/Canvas/ServerGame/Terminals"));
        Assert.Equal("Main terminal hacked: Yes", Play.Text("/Canvas/ServerGame/MainTerminal"));
    }
}
