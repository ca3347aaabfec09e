/*
 * Plays its particle waves one after another while a named level variable is true, and
 * StartPlayWaves and StopPlayWaves set that variable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WavesManager : MonoBehaviour
{
    public ParticleSystem[] waves;
    public float delay;
    public string LevelVar;

    bool isRunning;
    VariantValue LevelVariableToSet;

    void Start()
    {
        LevelVariableToSet = GameController.instance.GetLevelVariable(LevelVar);
    }

    public void StartPlayWaves()
    {
        if (LevelVariableToSet != null)
        {
            LevelVariableToSet.BoolValue = true;
        }
    }

    public void StopPlayWaves()
    {
        if (LevelVariableToSet != null)
        {
            LevelVariableToSet.BoolValue = false;
        }
    }

    void Update()
    {
        // Checked every frame; isRunning stops a second pass from starting until the current one
        // ends, so passes repeat every waves.Length times delay seconds, for example 6 seconds for
        // 3 waves and a delay of 2.
        if ((LevelVariableToSet != null) && (LevelVariableToSet.BoolValue) && (!isRunning))
        {
            StartCoroutine(PlayWavesCoroutine());
        }
    }

    IEnumerator PlayWavesCoroutine()
    {
        isRunning = true;
        for (int i = 0; i < waves.Length; i++)
        {
            if (!waves[i].isPlaying)
            {
                waves[i].Play();
            }
            yield return new WaitForSeconds(delay);
        }
        isRunning = false;
    }
}
