/*
 * Animates an ammo row made of the Image components found under tiles. ConsumeArrow flashes a tile
 * and then fades it to the fired colour, and ReloadArrow flashes a tile and then fills it back to
 * normal; each runs as its own coroutine. Reset stops running fades and snaps the tiles to normal
 * or fired according to a shot count. UpdateRechargeAnim is a separate path that fills tiles one
 * after another starting from rechargeTile, which Reload rewinds. It advances by Time.deltaTime
 * only when called, so it is expected to be called every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIAmno : MonoBehaviour {

    public Color normal = Color.white;
    public Color flash = Color.white;
    public Color fired = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    public Transform tiles;
    public float fadeTime;
    public float fullRechargeTime;

    int rechargeTile;
    float fillTime;

    Image[] tileSprites;
    // Use this for initialization
    void Start() {
        // Tile indices follow child order. An Image on the tiles object itself would also be
        // included, at index 0.
        tileSprites = tiles.GetComponentsInChildren<Image>();
    }

    /// <summary>
    /// Stopping coroutines mid-fade leaves the tile at its current colour until Reset repaints it.
    /// </summary>
    private void OnDisable() {
        StopAllCoroutines();
    }

    public void ConsumeArrow(int arrow) {
        StartCoroutine(FadeOutTile(arrow));
    }

    public void ReloadArrow(int arrow) {
        StartCoroutine(FillTile(arrow));
    }

    public void Reload() {
        rechargeTile = 0;
        fillTime = 0.0f;
    } 

    public void EndRecharge() {

    }

    public void Reset(int numShots) {
        StopAllCoroutines();
        // The lazy fetch covers a Reset that runs before Start.
        if (tileSprites == null) {
            tileSprites = tiles.GetComponentsInChildren<Image>();
        }
        int i = 0;
        // For example, 3 shots with 5 tiles paints tiles 0–2 normal and tiles 3–4 fired. A shot
        // count above the tile count is clamped.
        numShots = Mathf.Min(numShots, tileSprites.Length);
        for (; i < numShots; i++) {
            tileSprites[i].color = normal;
        }
        for (; i < tileSprites.Length; i++) {
            tileSprites[i].color = fired;
        }
    }

    public void UpdateRechargeAnim() {
        if (rechargeTile < tileSprites.Length) {
            // The rate is scaled so that the whole row refills in fullRechargeTime. For example,
            // fadeTime 0.5 with 6 tiles and fullRechargeTime 3 gives a rate of 1.0, so each tile
            // takes 0.5 s and all six take 3 s.
            float tileFillTime = fadeTime * tileSprites.Length / fullRechargeTime;
            var tile = tileSprites[rechargeTile];

            if (fillTime < fadeTime) {
                fillTime += tileFillTime * Time.deltaTime;
                tile.color = Color.Lerp(fired, normal, fillTime / fadeTime);

                if (fillTime >= fadeTime) {
                    rechargeTile ++;
                    fillTime = 0.0f;
                }
            }
        }
    }

    IEnumerator FillTile(int tile) {
        float fillSpeed = fadeTime * tileSprites.Length / fullRechargeTime;
        float fillTime = 0.0f;
        var sprite = tileSprites[tile];

        
        // The first 0.1 s ramps the tile from fired to flash in real time.
        while (fillTime < 0.1f) {
            fillTime += Time.deltaTime;
            sprite.color = Color.Lerp(fired, flash, fillTime / 0.1f);
            yield return null;
        }        
        // fillTime is not reset here, so the flash-to-normal lerp starts about 0.1/fadeTime of the
        // way in and then moves at fillSpeed.
        while (fillTime <= fadeTime) {
            yield return null;
            fillTime += fillSpeed * Time.deltaTime;
            sprite.color = Color.Lerp(flash, normal, fillTime / fadeTime);
        }
    }

    IEnumerator FadeOutTile(int tile) {
        float fillTime = 0.0f;
        var sprite = tileSprites[tile];
        
        while (fillTime < 0.1f) {
            fillTime += Time.deltaTime;
            sprite.color = Color.Lerp(normal, flash, fillTime / 0.1f);
            yield return null;
        }   
        // This reset makes the fade to fired span the full fadeTime at real-time speed.
        fillTime = 0.0f;     
        while (fillTime <= fadeTime) {
            yield return null;
            fillTime += Time.deltaTime;
            sprite.color = Color.Lerp(flash, fired, fillTime / fadeTime);
        }
    }

}
