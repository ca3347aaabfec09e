/*
 * Flashes a damage image whenever the Player-tagged character's health drops between frames. The
 * image is enabled, its alpha rises toward damagedStateAlpha over fadeInTime, and then it falls
 * back over fadeOutTime until the image is hidden. Update compares the health with the value kept
 * from the previous frame, so only decreases trigger the flash.
 */
using UnityEngine;
using UnityEngine.UI;
using Invector;

public class UIDamageImage : MonoBehaviour
{
    [SerializeField]
    private Image image;

	private vCharacter character;
	float currentHealth;

	public float fadeInTime = 0.0f;
    public float fadeOutTime;
    public float damagedStateAlpha = 1.0f;
    
    private bool isFading = false;

    /// <summary>
    /// Without a Player-tagged object the character stays null and Update does nothing; the image
    /// starts hidden either way.
    /// </summary>
    private void Start()
    {
        currentHealth = 0;
        GameObject player  = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
			this.character = player.GetComponent<vCharacter>();
			currentHealth = character.currentHealth;
		}
		SetNotDamaged();
    }
    
    private void SetNotDamaged()
    {
        Color newColor = image.color;
        newColor.a = 0.0f;
        image.color = newColor;
        
        isFading = false;
        image.enabled = false;
    }

    private void CrossFadeUp(Graphic graphic, float fadeInTime)
    {
        Color color = graphic.color;
        // Each frame adds damagedStateAlpha times unscaled frame time divided by the fade time,
        // capped at the target. With a target of 1, a 0.2 s fade and 0.02 s frames, alpha gains
        // 0.1 per frame. Unscaled time keeps the fade moving when the time scale changes.
        color.a = Mathf.Min(color.a + damagedStateAlpha * Time.unscaledDeltaTime / fadeInTime, damagedStateAlpha);
        graphic.color = color;
    }

    private void CrossFadeDown(Graphic graphic, float fadeInTime)
    {
        Color color = graphic.color;
        color.a = Mathf.Max(color.a - damagedStateAlpha * Time.unscaledDeltaTime / fadeInTime, 0);
        graphic.color = color;
    }

    private void Update()
    {
        if (this.character != null)
        {
			float newCurrentHealth = this.character.currentHealth;

			if (newCurrentHealth < currentHealth)
            {
                image.enabled = true;
                // A new hit restarts the rise from the current alpha instead of from zero.
                this.isFading = image.color.a <= damagedStateAlpha;
            }

            if (this.isFading)
			{
                this.CrossFadeUp(image, fadeInTime);
                this.isFading = (image.color.a < damagedStateAlpha);
            }
            else
            {
                this.CrossFadeDown(image, fadeOutTime);

                // Below 0.05 the image is turned off rather than waiting for alpha to reach
                // exactly zero.
                if (image.color.a <= 0.05f)
				{
                    image.enabled = false;
                }
            }

			currentHealth = newCurrentHealth;
		}
    }
}
