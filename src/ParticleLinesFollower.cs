/*
 * Moves a particle system's transform along a path at constant speed. UpdateLine stores up to
 * maxNodes corners as nodes, each with its arrival time (distance divided by speed), and cuts the
 * path at pathLen. Apply restarts playback and takes the particle system's transform as the
 * target. Update moves that target linearly between the current and next node by elapsed time,
 * snaps it onto the NavMesh, and stops at the last node.
 */
using UnityEngine;
using UnityEngine.AI;


public class ParticleLinesFollower : ParticleLines
{
    private struct Node
    {
        public Vector3 position;
        public float time;
    }

    public float speed;
    public int maxNodes;

    private int nodeCount;
    private float currentTime;
    private int currentNode;
    private Node[] nodes;

    private Transform target;

    void Awake()
    {
        // Capacity is fixed here; UpdateLine limits corners to maxNodes, so AddNode stays in
        // range.
        nodes = new Node[maxNodes];
        nodeCount = 0;
        currentNode = 0;
        currentTime = 0.0f;
    }

    public override void UpdateLine(Vector3[] corners, float pathLen)
    {
        nodeCount = 0;
        int cornersLen = Mathf.Min(corners.Length, maxNodes);
        if (cornersLen > 0)
        {
            float totalLength = 0.0f;
            AddNode(corners[0], 0.0f);
            for (int i = 1; i < cornersLen; i++)
            {
                Vector3 nextPoint = corners[i];
                Vector3 direction = corners[i] - corners[i - 1];
                float directionLength = direction.magnitude;
                // Distance still allowed before this segment is added, used to cut the final
                // segment at pathLen.
                float remainingLength = pathLen - totalLength;
                totalLength += directionLength;
                // Set next point
                if (totalLength < pathLen)
                {
                    AddNode(nextPoint, totalLength / speed);
                }
                else if (remainingLength > 1.0f || nodeCount < 2)
                {
                    // Cuts the segment at pathLen. With segments of 3 and 4 and pathLen 5, the
                    // remaining 2 units land halfway along the second segment at time 5/speed. A
                    // remainder of 1 or less is dropped once two nodes exist.
                    nextPoint = corners[i - 1] + direction * (remainingLength / directionLength);
                    totalLength = pathLen;
                    AddNode(nextPoint, totalLength / speed);
                }
                // break loop when have enough nodes
                if (nodeCount >= 2 && totalLength >= pathLen)
                    break;
            }
        }
    }

    public override void Apply(ParticleSystem particleSystem)
    {
        currentNode = 0;
        currentTime = 0.0f;
        target = particleSystem.transform;
        // Playback restarts with the target placed on the first node.
        target.position = nodes[currentNode].position;
        enabled = nodeCount > 0;
    }

    void Update()
    {
        // t is the share of the segment's time already elapsed: node times 2 and 4 with
        // currentTime 3 give 0.5.
        float t = Mathf.Clamp01((currentTime - nodes[currentNode].time) / (nodes[currentNode + 1].time - nodes[currentNode].time));
        NavMeshHit nmHit;
        Vector3 pos = Interpolate(currentNode, t);
        // Snaps the point to the nearest NavMesh position within 5 units, keeping the raw point if
        // none is found.
        if (NavMesh.SamplePosition(pos, out nmHit, 5.0f, NavMesh.AllAreas))
            pos = nmHit.position;
        target.position = pos;
        currentTime += Time.deltaTime;
        if (currentTime > nodes[currentNode+1].time)
        {
            if (!NextNode())
            {
                // No segment remains, so the target rests on the last node and the component
                // disables itself.
                target.position = nodes[nodeCount - 1].position;
                enabled = false;
                currentNode = 1;
                currentTime = 0.0f;
            }
        }
    }

    private bool NextNode()
    {
        currentNode = currentNode + 1;
        // True while a node follows the new index: with 3 nodes, moving to index 2 returns false.
        return currentNode < nodeCount - 1;
    }

    private Vector3 Interpolate(int currentNode, float t)
    {
        return Vector3.Lerp(nodes[currentNode].position, nodes[currentNode + 1].position, t);
    }

    private void AddNode(Vector3 position, float time)
    {
        nodes[nodeCount].position = position;
        nodes[nodeCount].time = time;
        nodeCount++;
    }

    /// <summary>
    /// Cubic Hermite curve from nodes[node] to nodes[node+1], with tangents from the neighbours
    /// before and after. It needs node-1 and node+2 to be valid nodes, and t from 0 to 1.
    /// </summary>
    private Vector3 Hermite(int node, float t)
    {
        //   h1          0 0 0 1         p0
        //   h2     =    0 0 1 0         p1
        //   t0    +     0 1 3-2         l0
        //   t1          1-2 1 0         l1
        float tt = t * t;
        float ttt = tt * t;
        Vector3 p0 = nodes[node - 1].position;
        Vector3 p1 = nodes[node].position;
        Vector3 p2 = nodes[node + 1].position;
        Vector3 p3 = nodes[node + 2].position;
        float tension = 0.5f; // 0.5 equivale a catmull-rom
        Vector3 t0 = tension * (p2 - p0);
        Vector3 t1 = tension * (p3 - p1);
        float h1 = 2 * ttt - 3 * tt + 1;
        float h2 = -2 * ttt + 3 * tt;
        float h3 = ttt - 2 * tt + t;
        float h4 = ttt - tt;
        return h1 * p1 + h2 * p2 + h3 * t0 + h4 * t1;
    }
}
