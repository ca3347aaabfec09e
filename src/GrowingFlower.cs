/*
 * Animates a flower material's height parameters: appearance resets every layer to 0, grows them
 * one after another by speed per second, then starts dissolve, which waits dissolve_delay seconds
 * and shrinks them from last to first by dissolve_speed per second. Each frame changes one layer.
 */
using System.Collections;
using UnityEngine;

public class GrowingFlower : MonoBehaviour {
    public string paramName = "_MaxHeight";
    public float speed = 0.25f;
    public float dissolve_speed;
    public float dissolve_delay = 5F;
    public float[] end_height;
    Material flowers;
    float[] start_height;

    public bool debug_startEffect;

    private string[] paramNameArray;
    private Coroutine appearanceRoutine;
    private Coroutine dissolveRoutine;

    void Start () {
        start_height = new float[end_height.Length];
        paramNameArray = new string[end_height.Length];
        // Reading renderer.material gives this renderer its own material copy, so other flowers
        // sharing the asset are unaffected.
        flowers = GetComponent<MeshRenderer>().material;

        for (int i = 0; i < end_height.Length; i++) {
            // Parameter names are paramName plus "0" and the index: _MaxHeight00, _MaxHeight01;
            // index 10 gives _MaxHeight010.
            paramNameArray[i] = paramName + "0" + i;
            start_height[i] = 0f; 
        }
    }
    
    void Update () {
        // Each frame the flag stays set starts another coroutine that appearanceRoutine does not
        // hold.
        if (debug_startEffect)
            StartCoroutine(appearance());

    }

    public void startEffect() {
        if (dissolveRoutine != null)
            StopCoroutine(dissolveRoutine);
        if (appearanceRoutine != null)
            StopCoroutine(appearanceRoutine);
        appearanceRoutine = StartCoroutine(appearance());
    }
    public void endEffect() {
        if (appearanceRoutine != null)
            StopCoroutine(appearanceRoutine);
        dissolveRoutine = StartCoroutine(dissolve());
    }
    IEnumerator appearance() {
        float[] height = new float[start_height.Length];

        for (int i = 0; i < start_height.Length; i++) {
            flowers.SetFloat(paramNameArray[i], start_height[i]);
        }

        for (int i = 0; i < start_height.Length; i++) {
            height[i] = start_height[i];
            // With end height 1 and speed 0.25 a layer takes about 4 seconds; the last value may
            // overshoot end_height slightly.
            while (height[i] < end_height[i]) {                
                height[i] += speed * Time.deltaTime;
                flowers.SetFloat(paramNameArray[i], height[i]);
                yield return null;
            }
        }

        dissolveRoutine = StartCoroutine(dissolve());
    }
    IEnumerator dissolve() {
        yield return new WaitForSeconds(dissolve_delay);

        float[] height = new float[start_height.Length];

        int num_elements = start_height.Length - 1;
        for (int i = num_elements; i >= 0; i--) {
            // Each layer shrinks from end_height, not from its current height.
            height[i] = end_height[i];
            while (height[i] > 0f) {
                height[i] -= dissolve_speed * Time.deltaTime;
                flowers.SetFloat(paramNameArray[i], height[i]);
                yield return null;
            }
        }
    }
}
