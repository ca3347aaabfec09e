/*
 * Hides every tooltip object, then activates one picked at random; an empty array throws on
 * indexing.
 */
using UnityEngine;

public class RandomTooltip : MonoBehaviour
{
    public GameObject[] tooltips;

    public void RandomizeTooltip()
    {
        for(int i = 0; i < tooltips.Length; ++i)
        {
            tooltips[i].SetActive(false);
        }

        int random = Random.Range(0, tooltips.Length);

        tooltips[random].SetActive(true);
    }
}
