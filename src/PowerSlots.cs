/*
 * Shows each of five power icons only while its matching global variable is above zero, refreshing
 * the icons in Start and on every later enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerSlots : MonoBehaviour
{

    public GameObject critical, stun, knockdown, bleeding, vorpal;

    bool started = false;

    void Start()
    {
        started = true;
        UpdatePowers();
    }

    void OnEnable()
    {
        if (isActiveAndEnabled)
        {
            UpdatePowers();
        }
    }
    void UpdatePowers()
    {
        // The first OnEnable runs before Start, so this flag makes that call skip and leaves the
        // first refresh to Start.
        if (started)
        {
            critical.SetActive(GameController.instance.GetGlobalVariable("STELE_CRITICAL").IntValue > 0);
            stun.SetActive(GameController.instance.GetGlobalVariable("STELE_STUN").IntValue > 0);
            knockdown.SetActive(GameController.instance.GetGlobalVariable("STELE_DOWN").IntValue > 0);
            bleeding.SetActive(GameController.instance.GetGlobalVariable("STELE_BLEEDING").IntValue > 0);
            vorpal.SetActive(GameController.instance.GetGlobalVariable("STELE_VORPAL").IntValue > 0);
        }
    }
}
