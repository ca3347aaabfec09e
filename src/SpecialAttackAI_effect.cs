/*
 * Fires a special attack by activating one randomly chosen projectile object from a list, then
 * after duration seconds moves it back to the position it had when the attack started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialAttackAI_effect : MonoBehaviour {

    public GameObject [] projectileList;
    public float duration;

    private int projectile;
    Vector3 origin;

    public void StartSpecialAttack()
    {
        // Random.Range with int bounds excludes the upper bound, so any index in the list can be
        // chosen.
        projectile = UnityEngine.Random.Range(0, projectileList.Length);
        StartCoroutine("SpawnProjectile");
    }

    IEnumerator SpawnProjectile()
    {
        origin = projectileList[projectile].transform.position;
        projectileList[projectile].SetActive(true);
        yield return new WaitForSeconds(duration);
        projectileList[projectile].transform.position = origin;
    }
}
