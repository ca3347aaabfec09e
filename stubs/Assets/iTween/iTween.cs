// Stand-in for iTween: RotateAdd turns the target by an euler amount over time (easeOutExpo, local space), then removes itself.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 amount;
    float time;
    float elapsed;
    float applied;

    public static void RotateAdd(GameObject target, Vector3 amount, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.amount = amount;
        tween.time = time;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float eased = t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
        // Turn by this frame's share only, so tweens running together on one object add up.
        transform.localRotation = transform.localRotation * Quaternion.Euler(amount * (eased - applied));
        applied = eased;
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
