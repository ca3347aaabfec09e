/*
 * Alerts a fixed list of enemies one at a time: AwakeEnemies starts a coroutine that raises each
 * enemy's detection range, sets its animator's CanSeeTarget flag and waits a random delay before
 * the next.
 */
using System.Collections;
using UnityEngine;

public class AwakeEnemy : MonoBehaviour
{
    public Enemy[] Enemies;
    public int MaxDetectDistanceAlarm = 20;
    private Animator[] animators;

    public float mindelay = 0.15f;
    public float maxdelay = 0.5f;

    public void Start()
    {
        // Animators are cached per index in Start, so Enemies must keep its size afterwards.
        animators = new Animator[Enemies.Length];
        for (int i = 0; i < Enemies.Length; i++)
        {
            animators[i] = Enemies[i].GetComponent<Animator>();
        }
    }
    public void AwakeEnemies()
    {
        StartCoroutine("StartAwake");
    }
    IEnumerator StartAwake()
    {
        for (int i = 0; i < Enemies.Length; i++)
        {
            Enemies[i].maxDetectDistance = MaxDetectDistanceAlarm;
            animators[i].SetBool("CanSeeTarget", true);

            float delay = Random.Range(mindelay, maxdelay);
            yield return new WaitForSeconds(delay);
        }
    }
}
