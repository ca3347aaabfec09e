/*
 * At start, aims the effect on this object at the companion when an object tagged CompanionAI
 * carries an Arianna component. Otherwise it aims at the player's object.
 */
using UnityEngine;

public class TargetAriannaEffect : MonoBehaviour
{

    private Teseo player;
    private Arianna arianna;

    public void Start()
    {
        GameObject companion = GameObject.FindGameObjectWithTag("CompanionAI");
        arianna = companion != null ? companion.GetComponent<Arianna>() : null;
        // Needs an object tagged Player with a Teseo component, because the fallback target uses
        // it.
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Teseo>();
        SelectTarget();
    }

    public void SelectTarget()
    {
        EffectSettings effectSettings = GetComponent<EffectSettings>();
        if(arianna != null)
        {
            effectSettings.Target = arianna.gameObject;
        }
        else
        {
            effectSettings.Target = player.gameObject;
        }
    }
}
