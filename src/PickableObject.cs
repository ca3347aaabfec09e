/*
 * A one-time pickup that grants a stat reward, plays a timeline of particles, sounds and object
 * activation while fading the renderer out, and then hides itself. Its state is saved under key as
 * 1 for picked, 0 for active and unpicked, and -1 for inactive and unpicked. Loading activates the
 * object only for 0. Save and Load are skipped while no save manager exists or a load is running,
 * and saveLocK stops them from nesting.
 */
using Slate;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Interactor))]
public class PickableObject : InteractObject, ISaveable
{
    public string key;
    public bool startActive;
    public Stat stat;
    public ParticleSystemEvent particles;
    public ParticleSystemEvent playerParticles;
    public AudioEvent sound;
    public AudioEvent soundEnd;
    public EnableGameObject gameObjectToActive;
    public Renderer objectRenderer;
    public float fadeTime;
    public EaseType fadeEaseType;

    TimelinePlayer timelinePlayer;

    /// <summary>
    /// 1 once picked, otherwise 0. Load may also set it to -1.
    /// </summary>
    int pickedState;
    WorkGuard saveLocK;

    protected override void Awake()
    {
        // The five events are registered in this order and played together by PlayTimeline.
        timelinePlayer = new TimelinePlayer();
        timelinePlayer.AddEvent(particles);
        timelinePlayer.AddEvent(playerParticles);
        timelinePlayer.AddEvent(sound);
        timelinePlayer.AddEvent(soundEnd);
        timelinePlayer.AddEvent(gameObjectToActive);
        pickedState = 0;
    }

    protected override void OnStartInteraction(Invector.vCharacter character)
    {
        // The reward is applied only if the object was not already picked. The branches cover
        // Mana, Stamina, Fragment and Amulet.
        if (pickedState != 1)
        {
            Teseo player = character as Teseo;
            if (stat == Stat.Mana)
            {
                player.companion.AddManaSlot();
            }
            else if(stat == Stat.Stamina)
            {
                player.PickedStaminaRune();
            }
            else if(stat == Stat.Fragment)
            {
                VariantValue var = GameController.instance.GetLevelVariable("Fragment");
                ++var.IntValue;
            }
            else if(stat == Stat.Amulet)
            {
                // Reads the medallion slot count from the progression variables, adds one and
                // writes it back.
                int volts = GameController.instance.Progression.variables.GetInt("MEDALLION_SLOTS");
                ++volts;
                GameController.instance.Progression.variables.Set("MEDALLION_SLOTS", volts);
            }
        }

        // Marks the object as picked and saves before the timeline starts, so the pickup counts
        // even if the sequence is interrupted.
        SetPicked();
        StartCoroutine(PlayTimeline());
    }

    protected override void OnEndInteraction()
    {
        enabled = false;
        gameObject.SetActive(false);
        SetPicked();
    }

    void SetPicked()
    {
        pickedState = 1;
        Save();
    }

    private IEnumerator PlayTimeline()
    {
        Material material = objectRenderer.material;
        Color color = material.color;

        timelinePlayer.Play();

        while (timelinePlayer.isPlaying)
        {
            timelinePlayer.Update(Time.deltaTime);

            // Alpha eases from 1 to 0 over fadeTime seconds of timeline time. For example, with
            // fadeTime 2, at time 1 the ease input is 0.5.
            color.a = Easing.Ease(fadeEaseType, 1, 0, timelinePlayer.time / fadeTime);
            material.color = color;

            yield return null;
        }

        // Called only after the timeline has stopped playing.
        EndInteraction();
    }

    public void Save()
    {
        if (GameService.saveManager == null || GameService.loading)
        {
            return;
        }

        if (saveLocK.Lock())
        {
            Save(GameService.saveManager.context);
            saveLocK.Unlock();
        }
    }

    public void Load()
    {
        if (GameService.saveManager == null || GameService.loading)
        {
            return;
        }

        if (saveLocK.Lock())
        {
            Load(GameService.saveManager.context);
            saveLocK.Unlock();
        }
    }

    /// <summary>
    /// An existing entry is loaded into this object. With no entry, the current state is written,
    /// which seeds the save data.
    /// </summary>
    public void LoadOrCreate(SaveDataContext context)
    {
        if (saveLocK.Lock())
        {
            if (context.gameData.HasKey(key))
            {
                Load(context);
            }
            else
            {
                Save(context);
            }
            saveLocK.Unlock();
        }
    }

    /// <summary>
    /// Example: an object not picked and active writes 0, and the same object deactivated writes
    /// -1. A picked object always writes 1.
    /// </summary>
    public void Save(SaveDataContext context)
    {
        if (pickedState == 1)
        {
            context.gameData.SetInt(key, pickedState);
        }
        else if (gameObject.activeSelf)
        {
            context.gameData.SetInt(key, 0);
        }
        else
        {
            context.gameData.SetInt(key, -1);
        }
    }

    public void Load(SaveDataContext context)
    {
        if (context.gameData.HasKey(key))
        {
            // If the stored value is missing, 0 is used as the default.
            pickedState = context.gameData.GetInt(key, 0);
            // Only 0 shows the object. Both 1 (picked) and -1 (hidden) leave it inactive.
            if (pickedState == 0)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    public enum Stat
    {
        Mana = 0,
        Hp,
        Stamina,
        Fragment,
        Amulet,
    }
}
