/*
 * Runs the glyph cycle of the final boss fight, lighting one of three element glyphs at a time and
 * swapping the matching minion groups in and out. StartBattle resets the turn counter and must
 * come first. Each call to ActiveGlyph then turns every glyph off and lets ChooseGlyph light the
 * next one, using the boss's current Phase and a Turn counter that cycles 0, 1, 2. Each turn kills
 * the minions spawned by the previous turn and activates a new group. EndBattle and ResetEnemy
 * turn glyphs and minions off without killing anyone.
 */
using UnityEngine;

public class GlyphFinalBattle : MonoBehaviour
{
    [Header("Glifo Elettricità")]
    public GameObject GlifoElettroSpento;
    public GameObject GlifoElettroAcceso;
    public GameObject ariannaTriggerElettro;
    public GameObject[] EminionPhase1;
    public GameObject[] EminionPhase2;
    public GameObject[] EminionPhase3;

    [Header("Glifo Fuoco")]
    public GameObject GlifoFuocoSpento;
    public GameObject GlifoFuocoAcceso;
    public GameObject ariannaTriggerFuoco;
    public GameObject Fireball;
    public Transform AriannaHand;
    public GameObject[] FminionPhase1;
    public GameObject[] FminionPhase2;
    public GameObject[] FminionPhase3;

    [Header("Glifo Acqua")]
    public GameObject GlifoAcquaSpento;
    public GameObject GlifoAcquaAcceso;
    public GameObject ariannaTriggerAcqua;
    public GameObject[] AminionPhase1;
    public GameObject[] AminionPhase2;
    public GameObject[] AminionPhase3;

    [Header("Boss")]
    public BossBattleFinal boss;

    /// <summary>
    /// Copied from boss.Phase at the start of the battle and again before every glyph choice, so it
    /// follows the boss rather than any counter here.
    /// </summary>
    private int Phase;
    /// <summary>
    /// Position in the three-step cycle of the current phase. It is reset only in StartBattle, so
    /// when the boss changes phase the new phase starts from whatever turn is pending.
    /// </summary>
    private int Turn;

    /// <summary>
    /// Sets the "Bell" level variable to true, while ChooseGlyph sets it back to false on every
    /// glyph choice.
    /// </summary>
    public void StartBattle()
    {
        GameController.instance.GetLevelVariable("Bell").BoolValue = true;
        TurnOffAll(); // spegne ariannaTrigger e Glifi
        Phase = boss.Phase; //prende la fase attuale del boss
        Turn = 0;

    }

    /// <summary>
    /// Clears every glyph first, so after this call exactly one glyph is lit, or none if the phase
    /// is not 1 to 3.
    /// </summary>
    public void ActiveGlyph()
    {
        TurnOffAll();
        ChooseGlyph();
    }

    public void EndBattle()
    {
        TurnOffAll(); // spegne ariannatrigger e Glifi
    }

    /// <summary>
    /// For each of the three elements, shows the unlit glyph, hides the lit one and hides the
    /// Arianna trigger.
    /// </summary>
    private void TurnOffAll() //spegne tutti i glifi e i rispettivi trigger AriannaTimeline
    {
        GlifoElettroSpento.SetActive(true);
        GlifoElettroAcceso.SetActive(false);
        // A trigger whose Interactor is still playing stays active, because deactivating its
        // GameObject would cut the running sequence short.
        if (!ariannaTriggerElettro.GetComponent<Interactor>().isPlaying)
        {
            ariannaTriggerElettro.SetActive(false);
        }
        
        GlifoFuocoSpento.SetActive(true);
        GlifoFuocoAcceso.SetActive(false);
        if (!ariannaTriggerFuoco.GetComponent<Interactor>().isPlaying)
        {
            ariannaTriggerFuoco.SetActive(false);
        }

        GlifoAcquaSpento.SetActive(true);
        GlifoAcquaAcceso.SetActive(false);
        if (!ariannaTriggerAcqua.GetComponent<Interactor>().isPlaying)
        {
            ariannaTriggerAcqua.SetActive(false);
        }
    }

    /// <summary>
    /// Accepts only "fire", "elettro" and "water". Any other string falls through to default and
    /// changes nothing.
    /// </summary>
    private void TurnOn(string element) // accende e trigger AriannaTimeline in basso degli elementi
    {
        switch (element)
        {
            case "fire":
                GlifoFuocoSpento.SetActive(false);
                GlifoFuocoAcceso.SetActive(true);
                ariannaTriggerFuoco.SetActive(true);
                // The timeline-interest component and the sphere collider are re-enabled on every
                // activation, so the trigger works whatever state they were left in.
                ariannaTriggerFuoco.GetComponent<AriannaTimelineInterest>().enabled = true;
                ariannaTriggerFuoco.GetComponent<SphereCollider>().enabled = true;
                break;
            case "elettro":
                GlifoElettroSpento.SetActive(false);
                GlifoElettroAcceso.SetActive(true);
                ariannaTriggerElettro.SetActive(true);
                ariannaTriggerElettro.GetComponent<AriannaTimelineInterest>().enabled = true;
                ariannaTriggerElettro.GetComponent<SphereCollider>().enabled = true;
                break;
            case "water":
                GlifoAcquaSpento.SetActive(false);
                GlifoAcquaAcceso.SetActive(true);
                ariannaTriggerAcqua.SetActive(true);
                ariannaTriggerAcqua.GetComponent<AriannaTimelineInterest>().enabled = true;
                ariannaTriggerAcqua.GetComponent<SphereCollider>().enabled = true;
                break;
            default: break;
        }
    }

    /// <summary>
    /// Each phase lights the glyphs in its own order: phase 1 goes fire, water, electricity; phase
    /// 2 goes electricity, fire, water; phase 3 goes water, electricity, fire. A Phase value
    /// outside 1 to 3 does nothing beyond clearing "Bell".
    /// </summary>
    private void ChooseGlyph()
    {
        GameController.instance.GetLevelVariable("Bell").BoolValue = false;
        Phase = boss.Phase;
        if (Phase == 1) // Fase 1
        {

            switch (Turn)
            {
                // The first turn of phase 1 only spawns minions, because no earlier group exists
                // in this fight.
                case 0: // FUOCO
                    TurnOn("fire");
                    for (int i = 0; i < FminionPhase1.Length; i++)
                    {
                        FminionPhase1[i].SetActive(true);
                    }
                    Turn++;
                    break;
                case 1: //ACQUA
                    TurnOn("water");
                    // Die is called on every member of the previous group, including ones that may
                    // already be dead or inactive.
                    for (int i = 0; i < FminionPhase1.Length; i++)
                    {
                        FminionPhase1[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < AminionPhase1.Length; i++)
                    {
                        AminionPhase1[i].SetActive(true);
                    }
                    Turn++;
                    break;
                case 2: //ELETTRICITA
                    TurnOn("elettro");
                    for (int i = 0; i < AminionPhase1.Length; i++)
                    {
                        AminionPhase1[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < EminionPhase1.Length; i++)
                    {
                        EminionPhase1[i].SetActive(true);
                    }
                    // Wrapping to 0 makes the fourth call of a phase light the same glyph as the
                    // first, but the minion groups it spawns are then already in use.
                    Turn = 0;
                    break;
                default: break;
            }
        } 
        else if (Phase == 2) // Fase 2
        {
            switch (Turn)
            {
                case 0: //Elettricita
                    TurnOn("elettro");
                    ariannaTriggerElettro.GetComponent<SphereCollider>().enabled = true;
                    // The first turn of phase 2 kills the last group from phase 1 (EminionPhase1),
                    // so the handover between phases also clears the field.
                    for (int i = 0; i < EminionPhase1.Length; i++)
                    {
                        EminionPhase1[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < EminionPhase2.Length; i++)
                    {
                        EminionPhase2[i].SetActive(true);
                    }
                    Turn++;
                    break;
                case 1: //Fuoco
                    TurnOn("fire");
                    for (int i = 0; i < EminionPhase2.Length; i++)
                    {
                        EminionPhase2[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < FminionPhase2.Length; i++)
                    {
                        FminionPhase2[i].SetActive(true);
                    }
                    Turn++;
                    break;
                case 2: //Acqua
                    TurnOn("water");
                    for (int i = 0; i < FminionPhase2.Length; i++)
                    {
                        FminionPhase2[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < AminionPhase2.Length; i++)
                    {
                        AminionPhase2[i].SetActive(true);
                    }
                    Turn = 0;
                    break;
                default: break;
            }
        }
        else if (Phase == 3) // Fase 3
        {
            // Phase 3 opens by killing AminionPhase2, the last group spawned in phase 2.
            switch (Turn)
            {
                case 0: //Acqua
                    TurnOn("water");
                    for (int i = 0; i < AminionPhase2.Length; i++)
                    {
                        AminionPhase2[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < AminionPhase3.Length; i++)
                    {
                        AminionPhase3[i].SetActive(true);
                    }
                    Turn++;
                    break;
                case 1: //Elettricita
                    TurnOn("elettro");
                    for (int i = 0; i < AminionPhase3.Length; i++)
                    {
                        AminionPhase3[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < EminionPhase3.Length; i++)
                    {
                        EminionPhase3[i].SetActive(true);
                    }
                    Turn++;
                    break;
                case 2: //Fuoco
                    TurnOn("fire");
                    for (int i = 0; i < EminionPhase3.Length; i++)
                    {
                        EminionPhase3[i].GetComponent<Enemy>().Die();
                    }
                    for (int i = 0; i < FminionPhase3.Length; i++)
                    {
                        FminionPhase3[i].SetActive(true);
                    }
                    Turn = 0;
                    break;
                default: break;
            }
        }
    }

    /// <summary>
    /// Spawns the fireball prefab through the object pool at the position and rotation of
    /// AriannaHand.
    /// </summary>
    public void StartFireball() //evocazione fireball
    {
        ObjectPoolSystem.InstantiateGameObject(Fireball, AriannaHand.position, AriannaHand.rotation);
    }

    /// <summary>
    /// Deactivates all nine minion arrays without calling Die, so no death logic runs for them.
    /// </summary>
    public void ResetEnemy() // spegne tutti gli enemy
    {
        for (int i = 0; i < FminionPhase1.Length; i++)
        {
            FminionPhase1[i].SetActive(false);
        }
        for (int i = 0; i < AminionPhase1.Length; i++)
        {
            AminionPhase1[i].SetActive(false);
        }
        for (int i = 0; i < EminionPhase1.Length; i++)
        {
            EminionPhase1[i].SetActive(false);
        }
        for (int i = 0; i < FminionPhase2.Length; i++)
        {
            FminionPhase2[i].SetActive(false);
        }
        for (int i = 0; i < AminionPhase2.Length; i++)
        {
            AminionPhase2[i].SetActive(false);
        }
        for (int i = 0; i < EminionPhase2.Length; i++)
        {
            EminionPhase2[i].SetActive(false);
        }
        for (int i = 0; i < FminionPhase3.Length; i++)
        {
            FminionPhase3[i].SetActive(false);
        }
        for (int i = 0; i < AminionPhase3.Length; i++)
        {
            AminionPhase3[i].SetActive(false);
        }
        for (int i = 0; i < EminionPhase3.Length; i++)
        {
            EminionPhase3[i].SetActive(false);
        }
    }
}
