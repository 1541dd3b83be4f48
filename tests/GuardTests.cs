/*
 * These tests run the guard side on the server and check four things: drone states, A* over the
 * path-point graph, CCTV sweep and sighting rules, and the drone shooting the hacker. Play.Do
 * scripts send commands as clients: remote 1 moves the hacker and sets his posture, and remote 2
 * spawns drones and cameras and redirects drones. Frames are stepped one at a time through
 * Engine.Frame, and state is read from Play.Db, DroneManager.singleton and the static alert count
 * in ServerInGameStats. Path points and alert points are expected at height 1.8 whatever height
 * was sent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using AIState = DroneMovement.AIState;

public class GuardTests
{
    /// <summary>
    /// Returns true when the transform lies within 0.01 of any path point. This is used to show
    /// that a Moving leg ended on a graph node.
    /// </summary>
    static bool AtPathPoint(Transform t)
    {
        return Play.Find<Pathfinder>().allPathPoints.Any(p => Vector3.Distance(p.transform.position, t.position) < 0.01f);
    }

    [Fact]
    public void DroneScansWandersAndFliesWhereItIsSent()
    {
        Play.ToPreGame("server");
        // The hacker waits far off, where the game will start.
        Play.Do("remote 1 Cmd_RefreshHackerPos 0,0,-100", "remote 2 Cmd_SpawnDrone 30,2,0", "wait 0.1");
        Drone drone = Play.Find<Drone>();
        float yaw = drone.transform.rotation.eulerAngles.y;
        Play.Do("wait 2.8");
        Assert.Equal(AIState.Scanning, drone.state);
        // After 2.8 s the drone is still Scanning but has turned, so scanning rotates it in place.
        Assert.NotEqual(yaw, drone.transform.rotation.eulerAngles.y);

        float movedAt = -1;
        // This loop steps up to 3000 frames until the drone has entered Moving and returned to
        // Scanning. movedAt keeps Time.time at the first Moving frame and must fall between 3 and
        // 9.5 s.
        for (int frame = 0; frame < 3000 && (movedAt < 0 || drone.state != AIState.Scanning); frame++)
        {
            Engine.Frame();
            if (movedAt < 0 && drone.state == AIState.Moving) movedAt = Time.time;
        }
        Assert.InRange(movedAt, 3, 9.5f);
        Assert.True(AtPathPoint(drone.transform));

        // Drone 0 is sent to (61, 2, 31) and stops at (60, 1.8, 30). The target is replaced by a
        // path point, as the AtPathPoint check above also expects.
        Play.Do("remote 2 Cmd_ChangeDroneTarget 0 61,2,31", "wait 0.1");
        Assert.Equal(AIState.Moving, drone.state);
        for (int frame = 0; frame < 3000 && drone.state != AIState.Scanning; frame++)
            Engine.Frame();
        Assert.Equal(new Vector3(60, 1.8f, 30), drone.transform.position);

        // Wandering again lifts the alert's lock.
        DroneManager.singleton.GoAgro(new Vector3(0, 0, 0));
        Assert.Equal(AIState.Alerted, drone.state);
        DroneManager.singleton.ReturnToWandering();
        Assert.Equal(AIState.Moving, drone.state);
        DroneManager.singleton.GoAgro(new Vector3(5, 0, 5));
        // The second alert point keeps x and z and gets height 1.8, so (5, 0, 5) becomes (5, 1.8,
        // 5).
        Assert.Equal(new Vector3(5, 1.8f, 5), DroneManager.singleton.agroPoint.position);
    }

    [Fact]
    public void AStarRunsBetweenTheNearestReachablePointsOfOneGraph()
    {
        Play.ToPreGame("server");
        List<PathPoint> points = Play.Find<Pathfinder>().allPathPoints;
        // A breadth-first walk over neighbors.Keys from the first point must reach every listed
        // point. This means the graph is connected once the point named "ALONE PATH POINT" is left
        // out of allPathPoints.
        Assert.DoesNotContain(points, p => p.name == "ALONE PATH POINT");
        HashSet<PathPoint> reached = new HashSet<PathPoint> { points[0] };
        Queue<PathPoint> queue = new Queue<PathPoint>(reached);
        while (queue.Count > 0)
            foreach (PathPoint next in queue.Dequeue().neighbors.Keys)
                if (reached.Add(next)) queue.Enqueue(next);
        Assert.Equal(points.Count, reached.Count);

        // The start (-58, 2, 1) maps to its nearest point (-60, 1.8, 0) and the goal (61, 2, -29)
        // to (60, 1.8, -30). Every consecutive pair on the path must be neighbours.
        Pathfinder.Path path = Play.Find<Pathfinder>().AStarThat(new Vector3(-58, 2, 1), new Vector3(61, 2, -29));
        Assert.Equal(new Vector3(-60, 1.8f, 0), path.pathPoints[0].transform.position);
        Assert.Equal(new Vector3(60, 1.8f, -30), path.pathPoints.Last().transform.position);
        for (int i = 1; i < path.pathPoints.Count; i++)
            Assert.Contains(path.pathPoints[i], path.pathPoints[i - 1].neighbors.Keys);

        // A wall that hides the goal's nearest point from the start, but not from the goal.
        GameObject wall = new GameObject("Wall") { layer = 9 };
        wall.transform.position = new Vector3(58.5f, 1.8f, -30);
        wall.AddComponent<BoxCollider>().size = new Vector3(1, 1, 1);
        path = Play.Find<Pathfinder>().AStarThat(new Vector3(-58, 2, 1), new Vector3(61, 2, -29));
        // The path still ends at (60, 1.8, -30), so the end point is chosen by what the goal can
        // see, not the start.
        Assert.Equal(new Vector3(60, 1.8f, -30), path.pathPoints.Last().transform.position);

        GameObject cage = new GameObject("Cage") { layer = 9 };
        cage.transform.position = new Vector3(-58, 2, 1);
        cage.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        // A 2-unit box around the start leaves it no visible path point, and AStarThat then gives
        // null instead of a path.
        Assert.Null(Play.Find<Pathfinder>().AStarThat(new Vector3(-58, 2, 1), new Vector3(61, 2, -29)));
    }

    [Fact]
    public void CameraSweepsAndRaisesTheAlarmWithItsLockAndFlag()
    {
        Play.ToPreGame("server");
        // Return followed by 5.5 s moves from the pre-game into the game before the camera is
        // spawned at (30, 2, 0) with yaw 90.
        Play.Do("remote 1 Cmd_RefreshHackerPos 0,0,-100", "remote 2 Cmd_SpawnDrone -30,2,0", "key Return", "wait 5.5", "remote 2 Cmd_SpawnCam 30,2,0 0,90,0", "wait 0.1");
        Transform cam = Play.Find<CCTVCam>().transform;
        List<float> yaws = new List<float>();
        // The yaw is recorded before each of 400 frames. Every sample must stay in 210–330° with
        // 0.1° slack, and the samples must span more than 60°.
        for (int frame = 0; frame < 400; frame++, Engine.Frame())
            yaws.Add(cam.rotation.eulerAngles.y);
        Assert.All(yaws, y => Assert.InRange(y, 209.9f, 330.1f));
        Assert.True(yaws.Max() - yaws.Min() > 60);

        // Rotation is switched off so the hacker can be placed 5 units straight ahead of the
        // camera, one unit lower.
        cam.GetComponent<CCTVCamRotation>().enabled = false;
        int alerts = ServerInGameStats.alerts;
        Play.Do("remote 1 Cmd_RefreshHackerPos " + Play.V(cam.position + cam.rotation * Vector3.forward * 5 + Vector3.down), "wait 0.4");
        Vector3 seenAt = cam.position + cam.rotation * Vector3.forward * 5;
        Assert.True(Play.Db.isAlert);
        // The alert point takes the sighting's x and z with height 1.8, not the hacker's lower
        // height.
        Assert.Equal(new Vector3(seenAt.x, 1.8f, seenAt.z), DroneManager.singleton.agroPoint.position);
        Assert.Equal(AIState.Alerted, Play.Find<Drone>().state);
        Assert.Equal("Number of alerts: " + (alerts + 1), Play.Text("/Canvas/ServerGame/Alerts"));

        // Still in sight: no new alert within 5 s, one after.
        Play.Do("wait 4.4");
        // At this point 4.8 s have passed since the hacker was placed in view; the second alert
        // must have come by 5.7 s, before he is moved away.
        Assert.Equal(alerts + 1, ServerInGameStats.alerts);
        Play.Do("wait 0.9", "remote 1 Cmd_RefreshHackerPos 0,0,-100");
        Assert.Equal(alerts + 2, ServerInGameStats.alerts);
        // isAlert is checked on both sides of the moment it drops, at 25.1 and 25.9 s after the
        // hacker was first placed in view.
        Play.Do("wait 19.4");
        Assert.True(Play.Db.isAlert);
        Play.Do("wait 0.8");
        Assert.False(Play.Db.isAlert);
    }

    [Fact]
    public void SightNeedsRangeByPostureFieldOfViewAndAClearLine()
    {
        Play.ToGame("server");
        Play.Do("remote 2 Cmd_SpawnCam 30,2,0 0,0,0", "wait 0.1");
        Transform cam = Play.Find<CCTVCam>().transform;
        cam.GetComponent<CCTVCamRotation>().enabled = false;
        cam.rotation = Quaternion.identity;

        // Each call first returns drones to wandering and notes the alert count. It then sets the
        // posture, places the hacker distance units ahead of the camera, turned by angle and one
        // unit down, and finally moves him off and waits again so the next call starts unseen. The
        // result is true only if the count rose.
        bool Seen(int posture, float distance, float angle = 0)
        {
            DroneManager.singleton.ReturnToWandering();
            int before = ServerInGameStats.alerts;
            Vector3 at = cam.position + Quaternion.Euler(0, angle, 0) * Vector3.forward * distance + Vector3.down;
            Play.Do("remote 1 Cmd_ChangeHackerStand " + posture, "remote 1 Cmd_RefreshHackerPos " + Play.V(at), "wait 0.4");
            Play.Do("remote 1 Cmd_RefreshHackerPos 0,0,-100", "wait 0.4");
            return ServerInGameStats.alerts > before;
        }

        // Seeing range depends on posture. For 0 the limit lies between 9.5 and 10.5, for 1 it
        // lies beyond 14.5, and for 2 it lies between 4.5 and 5.5.
        Assert.True(Seen(0, 9.5f));
        Assert.False(Seen(0, 10.5f));
        Assert.True(Seen(1, 14.5f));
        Assert.False(Seen(2, 5.5f));
        Assert.True(Seen(2, 4.5f));
        // 60° high at 16:9 is about 91.5° wide.
        Assert.True(Seen(0, 8, 40));
        Assert.False(Seen(0, 8, 50));

        // Unlike the pathfinding walls, this wall keeps its default layer. Placed 3 units ahead,
        // it must still block a sighting at 6.
        GameObject wall = new GameObject("Wall");
        wall.transform.position = cam.position + Vector3.forward * 3;
        wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 0.5f);
        Assert.False(Seen(0, 6));
    }

    [Fact]
    public void ADroneThatSeesTheHackerShootsUntilHeIsNeutralised()
    {
        Play.ToGame("server");
        Play.Do("remote 1 Cmd_RefreshHackerPos 33,0,0", "remote 2 Cmd_SpawnDrone 30,2,0");
        Drone drone = Play.Find<Drone>();
        bool shot = false;
        // Up to 5000 frames are stepped with the hacker 3 units from the drone's spawn. The drone
        // must reach Shooting on some frame, and both players' states must end as SecurityWin.
        for (int frame = 0; frame < 5000 && Play.Db.serverState != SyncDB.CurrentState.SecurityWin; frame++)
        {
            Engine.Frame();
            shot |= drone.state == AIState.Shooting;
        }
        Assert.True(shot);
        Assert.Equal(SyncDB.CurrentState.SecurityWin, Play.Db.hackerState);
        Assert.Equal(SyncDB.CurrentState.SecurityWin, Play.Db.securityState);
    }
}
