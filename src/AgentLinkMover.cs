/*
 * Moves a NavMeshAgent across off-mesh links itself instead of letting the agent do it. Start runs
 * for the object's whole life as a coroutine. Each frame it checks whether the agent stands on a
 * link. If so, it runs one traversal coroutine to completion and then calls CompleteOffMeshLink so
 * normal pathing resumes. The three modes are a straight move at the agent's speed, a parabolic
 * hop with a fixed height and duration, and a hop whose height follows the inspector
 * AnimationCurve.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class AgentLinkMover : MonoBehaviour
{
    public OffMeshLinkMoveMethod method = OffMeshLinkMoveMethod.Parabola;
    public AnimationCurve curve = new AnimationCurve();

    IEnumerator Start()
    {
        NavMeshAgent agent = GetComponent<NavMeshAgent>();
        // Without this the agent would cross links on its own and isOnOffMeshLink would never be
        // handled here.
        agent.autoTraverseOffMeshLink = false;
        while (true)
        {
            if (agent.isOnOffMeshLink)
            {
                if (method == OffMeshLinkMoveMethod.NormalSpeed)
                    yield return StartCoroutine(NormalSpeed(agent));
                else if (method == OffMeshLinkMoveMethod.Parabola)
                    yield return StartCoroutine(Parabola(agent, 2.0f, 0.5f));
                else if (method == OffMeshLinkMoveMethod.Curve)
                    yield return StartCoroutine(Curve(agent, 0.5f));
                // Runs only after the chosen coroutine has finished. If method matches none of the
                // three modes, the link is completed at once with no movement.
                agent.CompleteOffMeshLink();
            }
            yield return null;
        }
    }

    IEnumerator NormalSpeed(NavMeshAgent agent)
    {
        OffMeshLinkData data = agent.currentOffMeshLinkData;
        // The link end is raised by baseOffset so the transform ends at the same height it keeps
        // on the navmesh.
        Vector3 endPos = data.endPos + Vector3.up * agent.baseOffset;
        // MoveTowards never overshoots and returns the target exactly once it is within one step,
        // so this equality test ends the loop.
        while (agent.transform.position != endPos)
        {
            agent.transform.position = Vector3.MoveTowards(agent.transform.position, endPos, agent.speed * Time.deltaTime);
            yield return null;
        }
    }

    IEnumerator Parabola(NavMeshAgent agent, float height, float duration)
    {
        OffMeshLinkData data = agent.currentOffMeshLinkData;
        Vector3 startPos = agent.transform.position;
        Vector3 endPos = data.endPos + Vector3.up * agent.baseOffset;
        float normalizedTime = 0.0f;
        while (normalizedTime < 1.0f)
        {
            // 4·(t − t²) is 0 at t = 0 and t = 1 and peaks at 1 when t = 0.5. With height 2 the
            // hop peaks 2 units above the straight line at mid-link.
            float yOffset = height * 4.0f * (normalizedTime - normalizedTime * normalizedTime);
            agent.transform.position = Vector3.Lerp(startPos, endPos, normalizedTime) + yOffset * Vector3.up;
            // Time.deltaTime / duration advances t so the hop lasts duration seconds. With 0.5 s
            // at 60 fps, each step is about 0.033, giving about 30 frames.
            normalizedTime += Time.deltaTime / duration;
            yield return null;
        }
    }

    IEnumerator Curve(NavMeshAgent agent, float duration)
    {
        OffMeshLinkData data = agent.currentOffMeshLinkData;
        Vector3 startPos = agent.transform.position;
        Vector3 endPos = data.endPos + Vector3.up * agent.baseOffset;
        float normalizedTime = 0.0f;
        while (normalizedTime < 1.0f)
        {
            // The curve is sampled over 0..1 and its value is added as height above the straight
            // start-to-end line, so its keys should span that range.
            float yOffset = curve.Evaluate(normalizedTime);
            agent.transform.position = Vector3.Lerp(startPos, endPos, normalizedTime) + yOffset * Vector3.up;
            normalizedTime += Time.deltaTime / duration;
            yield return null;
        }
    }
}
