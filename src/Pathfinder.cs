/*
 * Builds a waypoint graph from tagged scene objects and answers path queries with A*. AStarThat
 * snaps the start and target positions to the nearest waypoint with a clear layer-9 line to each.
 * It then searches the neighbour graph, using straight-line distance as the estimate, and returns
 * a Path of waypoints from the start point to the target point. DroneMovement walks that Path by
 * raising currentIndex at each waypoint. RandomPath is the same query aimed at a random waypoint.
 * Queries return null when no snap point or route exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class Pathfinder : MonoBehaviour
{
    /// <summary>
    /// An ordered list of waypoints plus a cursor into it.
    /// </summary>
    public class Path
    {
        public List<PathPoint> pathPoints;
        public int currentIndex;

        public Path()
        {
            pathPoints = new List<PathPoint>();
            currentIndex = 0;
        }
        public void Add(PathPoint pp)
        {
            pathPoints.Add(pp);
        }
        public void Prepend(PathPoint pp)
        {
            pathPoints.Insert(0, pp);
        }

        /// <summary>
        /// Returns null once the cursor passes the end, which tells the caller the path is done.
        /// </summary>
        public PathPoint GetCurrentTarget()
        {
            if (currentIndex >= pathPoints.Count)
                return null;

            return pathPoints[currentIndex];
        }
    }

    /// <summary>
    /// Filled once in Start; list order is what RandomPath picks from.
    /// </summary>
    public List<PathPoint> allPathPoints;


    void InitializePathPoints()
    {
        // Every tagged object gets a PathPoint before any is linked, because Init needs the full
        // list to find neighbours.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("PathPoint");
        foreach(GameObject g in objects)
        {
            PathPoint p = g.AddComponent<PathPoint>();
            allPathPoints.Add(p);
        }
        foreach(PathPoint p in allPathPoints)
        {
            p.Init(allPathPoints);
        }
    }
    /// <summary>
    /// Measures to the requested target position, not to the snapped target point.
    /// </summary>
    float EstimateCost(Vector3 startPos, Vector3 targetPos)
    {
        // Straight-line distance, in the same units as the edge costs.
        return (startPos - targetPos).magnitude;
    }

    /// <summary>
    /// Walks cameFrom back from the goal and prepends each step, so the list runs start first; the
    /// start has no entry, which ends the loop. With cameFrom {C:B, B:A}, starting from C gives [A,
    /// B, C].
    /// </summary>
    Path RecreatePath(Dictionary<PathPoint, PathPoint> cameFrom, PathPoint current)
    {
        Path p = new Path();
        p.Add(current);

        while (cameFrom.ContainsKey(current))
        {
            current = cameFrom[current];
            p.Prepend(current);
        }
        return p;
    }
    /// <summary>
    /// A missing entry counts as infinite, so the first route found to any point is always
    /// accepted.
    /// </summary>
    float GetScore(Dictionary<PathPoint, float> scoreTable, PathPoint point)
    {
        if (!scoreTable.ContainsKey(point))
            return Mathf.Infinity;
        else
            return scoreTable[point];
    }
    public Path AStarThat(Vector3 startingPosition, Vector3 targetPosition)
    {
        float closestDist = Mathf.Infinity;
        PathPoint startingPoint = null;
        foreach(PathPoint p in allPathPoints)
        {
            float d = Vector3.Distance(p.transform.position, startingPosition);
            if(d < closestDist)
            {
                // The ray is cast only for points that are closer, and a blocked point is skipped
                // even if it is nearer.
                if (p.ShootRaycast(startingPosition, d))
                {
                    closestDist = d;
                    startingPoint = p;
                }
            }
        }
        if (startingPoint == null)
        {
            Debug.Log("Couldn't find closest to " + startingPosition);
            return null;
        }
        closestDist = Mathf.Infinity;
        PathPoint targetPoint = null;
        foreach (PathPoint p in allPathPoints)
        {
            float d = Vector3.Distance(p.transform.position, targetPosition);
            if (d < closestDist)
            {
                if (p.ShootRaycast(targetPosition, d))
                {
                    closestDist = d;
                    targetPoint = p;
                }
            }
        }
        if (targetPoint == null)
        {
            Debug.Log("Couldn't find closest to " + targetPosition);
            return null;
        }

        // Now to A*
        List<PathPoint> openList = new List<PathPoint>();
        openList.Add(startingPoint);
        Dictionary<PathPoint, PathPoint> cameFrom = new Dictionary<PathPoint, PathPoint>();
        Dictionary<PathPoint, float> currentBestPathLength = new Dictionary<PathPoint, float>();
        currentBestPathLength.Add(startingPoint, 0);
        Dictionary<PathPoint, float> estimatedBestPathLength = new Dictionary<PathPoint, float>();
        estimatedBestPathLength.Add(startingPoint, EstimateCost(startingPoint.transform.position, targetPosition));
        while (openList.Count > 0)
        {
            PathPoint nextPoint = null;
            float score = Mathf.Infinity;
            // A linear scan for the open point with the lowest estimated total.
            foreach (PathPoint p in openList)
            {
                if (estimatedBestPathLength.ContainsKey(p))
                {
                    if (estimatedBestPathLength[p] < score)
                    {
                        nextPoint = p;
                        score = estimatedBestPathLength[p];
                    }
                }
            }
            // If the start point is also the target point, this returns a one-point path on the
            // first pass.
            if (nextPoint == targetPoint)
                return RecreatePath(cameFrom, nextPoint);

            // There is no closed set; a point that was removed is added again below if a cheaper
            // route to it turns up.
            openList.Remove(nextPoint);

            foreach (KeyValuePair<PathPoint, float> neighbor in nextPoint.neighbors)
            {

                // Cost so far to the current point plus this edge's length.
                float evaluationCost = GetScore(currentBestPathLength, nextPoint) + neighbor.Value;
                if (evaluationCost < GetScore(currentBestPathLength, neighbor.Key))
                {
                    // it's better to go from nextPoint than from wherever we came before
                    if (cameFrom.ContainsKey(neighbor.Key))
                        cameFrom[neighbor.Key] = nextPoint;
                    else
                        cameFrom.Add(neighbor.Key, nextPoint);

                    if (currentBestPathLength.ContainsKey(neighbor.Key))
                        currentBestPathLength[neighbor.Key] = evaluationCost;
                    else
                        currentBestPathLength.Add(neighbor.Key, evaluationCost);

                    // Estimated total is cost so far plus straight-line distance to the target
                    // position.
                    if (estimatedBestPathLength.ContainsKey(neighbor.Key))
                        estimatedBestPathLength[neighbor.Key] = evaluationCost + EstimateCost(neighbor.Key.transform.position, targetPosition);
                    else
                        estimatedBestPathLength.Add(neighbor.Key, evaluationCost + EstimateCost(neighbor.Key.transform.position, targetPosition));

                    if (!openList.Contains(neighbor.Key))
                        openList.Add(neighbor.Key);
                }
            }
        }

        // The open list ran out, so the target point can't be reached in the graph.
        return null;
    }

    public Path RandomPath(Vector3 startingPosition)
    {
        // The integer overload excludes the count, so any index can come up, including the point
        // nearest the drone.
        int i = Random.Range(0, allPathPoints.Count);
        PathPoint currentPoint = allPathPoints[i];

        // The waypoint's position goes through the same snapping as any query.
        return AStarThat(startingPosition, currentPoint.transform.position);
    }

    // Start is called before the first frame update
    void Start()
    {
        allPathPoints = new List<PathPoint>();
        InitializePathPoints();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
