/*
 * A waypoint in the navigation graph. Init links it to every other point within 30 units that it
 * has a clear line to on layer 9, and stores the distance as the edge cost.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathPoint : MonoBehaviour
{
    public Dictionary<PathPoint, float> neighbors;

    // return true is no collider found
    public bool ShootRaycast(Vector3 targetPos, float dist)
    {
        // Only colliders on layer 9 block the line.
        int layerMask = (1 << 9);
        if (Physics.Raycast(transform.position, targetPos - transform.position, dist, layerMask))
        {
            return false;
        }
        return true;
    }

    public void Init(List<PathPoint> allPathPoints)
    {
        neighbors = new Dictionary<PathPoint, float>();
        foreach(PathPoint p in allPathPoints)
        {
            if (p == this) continue;
            float dist = Vector3.Distance(transform.position, p.transform.position);
            if (dist > 30) continue;    // too far
            // Each point builds its own list, so an edge exists in one direction only when the
            // raycast from that end succeeds.
            if(ShootRaycast(p.transform.position, dist))
            {
                neighbors.Add(p, dist);
            }
        }

        // A point with no neighbours is renamed so it stands out in the scene; A* can never leave
        // it.
        if(neighbors.Count == 0)
        {
            Debug.Log("Alone Path Point at " + transform.position);
            gameObject.name = "ALONE PATH POINT";
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
