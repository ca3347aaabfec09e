/*
 * Collects many kinds of timeline events, flattens them into a TimelinePlayer built in Awake, and
 * plays that timeline as the reaction to an interaction. Play clears the terminate flag,
 * optionally enters a cinematic, starts the player, and runs a coroutine that advances it at the
 * end of each frame. The coroutine stops when the timeline stops or Stop is called. The
 * object-state dirty flag is set on start and stays set only if the timeline did not complete. The
 * cinematic is left when the coroutine exits, when the interaction ends, and on disable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Interactor : InteractObject
{
    public List<AnimatorEvent> animationEvents;
    public List<MecanimEvent> mecanimEvents;
    public List<ParticleSystemEvent> particleEvents;
    public List<AudioEvent> audioEvents;
    public List<ShakeCameraEvent> shakeEvents;
    public List<SlowMoEvent> slowmoEvents;
    public List<SendMessageEvent> messages;
    public List<EnableGameObject> activations;
    public List<TeleportEvent> teleports;
    public List<MoveObject> moveObject;
    public List<RotateObject> rotateObject;
    public List<RotateTo> rotateTo;
    public List<IKObjects> IKObjects;
    public List<ScaleObject> scaleObject;
    /// <summary>
    /// Copied onto the player at every Play, so changes take effect on the next play.
    /// </summary>
    public TimelinePlayer.StopMode stopMode;
    public bool isCinematic;
    public bool resetArianna;
    public bool resetPlayer;
    public TimelinePlayer timelinePlayer;

    public void FillTimeLine(List<TimeLineEvent> tl)
    {
        // The target is cleared first, then filled list by list in the order of these calls:
        // particles, animator, mecanim, audio and so on, ending with scale.
        tl.Clear();
        this.AddToTimeLine<ParticleSystemEvent>(this.particleEvents, tl);
        this.AddToTimeLine<AnimatorEvent>(this.animationEvents, tl);
        this.AddToTimeLine<MecanimEvent>(this.mecanimEvents, tl);
        this.AddToTimeLine<AudioEvent>(this.audioEvents, tl);
        this.AddToTimeLine<ShakeCameraEvent>(this.shakeEvents, tl);
        this.AddToTimeLine<SlowMoEvent>(this.slowmoEvents, tl);
        this.AddToTimeLine<SendMessageEvent>(this.messages, tl);
        this.AddToTimeLine<EnableGameObject>(this.activations, tl);
        this.AddToTimeLine<TeleportEvent>(this.teleports, tl);
        this.AddToTimeLine<MoveObject>(this.moveObject, tl);
        this.AddToTimeLine<RotateObject>(this.rotateObject, tl);
        this.AddToTimeLine<IKObjects>(this.IKObjects, tl);
        this.AddToTimeLine<RotateTo>(this.rotateTo, tl);
        this.AddToTimeLine<ScaleObject>(this.scaleObject, tl);
    }

    private void AddToTimeLine<T>(IList<T> timelineEvents, List<TimeLineEvent> tl) where T : TimeLineEvent
    {
        // Null lists are skipped; empty ones add nothing.
        if (timelineEvents == null)
        {
            return;
        }
        foreach (T current in timelineEvents)
        {
            tl.Add(current);
        }
    }

    public void Clear()
    {
        // Every list must be non-null here. The player's event list filled in Awake is left
        // untouched.
        this.particleEvents.Clear();
        this.animationEvents.Clear();
        this.audioEvents.Clear();
        this.shakeEvents.Clear();
        this.messages.Clear();
        this.activations.Clear();
        this.teleports.Clear();
        this.mecanimEvents.Clear();
        this.slowmoEvents.Clear();
        this.moveObject.Clear();
        this.rotateObject.Clear();
        this.rotateTo.Clear();
        this.IKObjects.Clear();
        this.scaleObject.Clear();
    }

    protected override void Awake()
    {
        // The timeline is built once; later edits to the lists are not seen unless FillTimeLine
        // runs again.
        this.timelinePlayer = new TimelinePlayer();
        this.FillTimeLine(this.timelinePlayer.events);
    }

    private void OnDisable()
    {
        // Stopping coroutines first keeps InteractionCoroutine from advancing the player after it
        // has been stopped.
        base.StopAllCoroutines();
        if (this.isPlaying)
        {
            this.Stop();
        }
        // The stopped coroutine can no longer end the cinematic; ending one not started does nothing.
        if (this.isCinematic && GameController.instance != null)
        {
            GameController.instance.EndCinematic(this);
        }
    }

    public bool isPlaying
    {
        get
        {
            // False before Awake has created the player.
            return this.timelinePlayer != null && this.timelinePlayer.isPlaying;
        }
    }

    /// <summary>
    /// Resets the terminate flag so a finished Interactor can be replayed; playing again while
    /// playing restarts it in place of the running coroutine.
    /// </summary>
    public void Play()
    {
        base.StopAllCoroutines();
        this.terminateInteraction = false;
        this.timelinePlayer.stopMode = this.stopMode;
        // The timeline starts before the coroutine, so its first Update happens at the end of the
        // current frame.
        this.StartPlayingTimeline();
        base.StartCoroutine(this.InteractionCoroutine());
    }

    public void Stop()
    {
        // Only the first call stops the player; repeated calls do nothing until Play clears the
        // flag.
        if (!this.terminateInteraction)
        {
            this.terminateInteraction = true;
            this.timelinePlayer.Stop();
        }
    }

    public void Reset()
    {
        if (this.timelinePlayer != null)
        {
            this.timelinePlayer.Rewind();
        }
    }

    public void SetObjectsDirty(bool dirty)
    {
        SaveObjectsState component = base.GetComponent<SaveObjectsState>();
        // Does nothing when the object has no SaveObjectsState.
        if (component != null)
        {
            component.SetDirty(dirty);
        }
    }

    public void StartPlayingTimeline()
    {
        if (this.isCinematic)
        {
            // GameController.instance must exist here; unlike OnDisable, this path does not check
            // it.
            GameController.instance.StartCinematic(this.resetPlayer, this.resetArianna, this);
        }
        this.timelinePlayer.Play();
        // Marked dirty on start; the coroutine clears the flag only if the timeline completes.
        this.SetObjectsDirty(true);
    }

    protected override void OnStartInteraction(Invector.vCharacter player)
    {
        this.Play();
    }

    protected override void OnEndInteraction()
    {
        if (this.isCinematic)
        {
            GameController.instance.EndCinematic(this);
        }
    }

    public IEnumerator InteractionCoroutine()
    {
        WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
        while (!this.terminateInteraction)
        {
            yield return endOfFrame;
            // Advances once per frame, after rendering, by that frame's delta time.
            this.timelinePlayer.Update(Time.deltaTime);
            if (!this.timelinePlayer.playing)
            {
                this.terminateInteraction = true;
                // A completed timeline leaves the objects clean (false); one that stopped early
                // keeps them dirty (true).
                this.SetObjectsDirty(!this.timelinePlayer.completed);
            }
        }
        if (this.isCinematic)
        {
            GameController.instance.EndCinematic(this);
        }
        yield break;
    }
}
