/*
 * Points the EffectSettings on this object at the current player character whenever the object
 * starts or is re-enabled.
 */
using UnityEngine;

public class TargetPlayerEffect : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        SetTarget();
    }

    /// <summary>
    /// Running again on each enable keeps the target up to date when the object is reused. Nothing
    /// changes if the component or the player is missing.
    /// </summary>
    void OnEnable()
    {
        SetTarget();
    }

    void SetTarget()
    {
        EffectSettings es = GetComponent<EffectSettings>();

        if(es != null)
        {
            if(Teseo.current != null)
            {
                es.Target = Teseo.current.gameObject;
            }
        }

    }

}
