/*
 * A collectable melee lantern that burns oil while lit. Consume drains oil by elapsed time and
 * turns the lights off when the oil runs out. Refill adds oil up to the capacity and relights the
 * lantern. TurnOn does nothing while the tank is empty. The main light's enabled state is used as
 * the on/off flag.
 */
using UnityEngine;
using Slate;
using Invector;
using VLB;

public class Lantern : vCollectableMelee
{
    public Sprite icon;
    public float oilCapacity; 
    public float oil { get; set; }
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private Light mainLight;
    [SerializeField] private Light secondLight;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private VolumetricLightBeam volumetricLightBeam;

    public float consumeSpeed;
    public float refillSpeed;

    protected override void Awake()
    {
        base.Awake();
        // The lantern starts each Awake with a full tank.
        oil = oilCapacity;
    }

    public override Sprite GetIcon(){ return icon; }

    public bool isOn { get { return mainLight.enabled; }}
    public float normalizedOil { get { return oil / oilCapacity; } }

    /// <summary>
    /// Returns the amount actually absorbed. With a capacity of 10 and 8 oil, refilling 5 gives 13,
    /// which is over by 3, so 2 is returned and oil is set to 10.
    /// </summary>
    public float Refill(float quantity)
    {
        oil += quantity;

        if(oil > oilCapacity)
        {
            quantity -= (oil - oilCapacity);
            oil = oilCapacity;
        }

        if(oil > 0 && !mainLight.enabled)
        {
            TurnOn();
        }

        return quantity;
    }

    public void TurnOn()
    {
        if (oil > 0)
        {
            particles.Play();
            mainLight.enabled = true;
            secondLight.enabled = true;
            volumetricLightBeam.enabled = true;
            audioSource.Play();
        }
    }

    public void TurnOff()
    {
        particles.Stop();
        mainLight.enabled = false;
        secondLight.enabled = false;
        volumetricLightBeam.enabled = false;
        audioSource.Stop();
    }

    public void Consume(float deltaTime)
    {
        // Oil is burned only while lit, at consumeSpeed units per second.
        if(mainLight.enabled && oil > 0)
        {
            oil -= deltaTime * consumeSpeed;

            // Clamping at 0 keeps normalizedOil from going negative, and TurnOff puts the lantern
            // out.
            if(oil < 0)
            {
                oil = 0;
                TurnOff();
            }
        }
    }
}
