// Stand-in for Invector's footstep components: vFootStepFromTexture with a trigger collider on each foot.
using UnityEngine;

public class vFootStepFromTexture : MonoBehaviour
{
    public vFootStepTrigger leftFootTrigger;
    public vFootStepTrigger rightFootTrigger;

    // Invector's setup puts a trigger on each foot; missing ones are taken from the children, else made.
    void Awake()
    {
        vFootStepTrigger[] found = GetComponentsInChildren<vFootStepTrigger>(true);
        if (leftFootTrigger == null)
        {
            leftFootTrigger = found.Length > 0 ? found[0] : MakeTrigger("LeftFootTrigger");
        }
        if (rightFootTrigger == null)
        {
            rightFootTrigger = found.Length > 1 ? found[1] : MakeTrigger("RightFootTrigger");
        }
    }

    vFootStepTrigger MakeTrigger(string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(transform, false);
        SphereCollider sphere = go.AddComponent<SphereCollider>();
        sphere.isTrigger = true;
        sphere.radius = 0.1f;
        vFootStepTrigger foot = go.AddComponent<vFootStepTrigger>();
        foot.trigger = sphere;
        return foot;
    }
}

public class vFootStepTrigger : MonoBehaviour
{
    public Collider trigger;

    void Awake()
    {
        if (trigger == null)
        {
            trigger = GetComponent<Collider>();
        }
    }
}
