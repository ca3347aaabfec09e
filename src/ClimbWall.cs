/*
 * Climbable wall interaction that starts a climb when the character faces roughly the wall's
 * direction. CanInteract rejects characters already climbing or in an animator transition on layer
 * 0, then compares facing angles; OnStartInteraction gives the character the match target,
 * crossfades the climb animation and flags the interaction to terminate.
 */
using Invector;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ClimbWall : InteractObject
{
    private Transform cachedTransform;
    public string animationToPlay;
    public bool useTriggerRotation;
    public Transform target;
    public float maxAngleDelta = 15f;

    protected override void Awake()
    {
        cachedTransform = transform;
    }

    public override bool CanInteract(vCharacter player)
    {
        if (player.climbing | player.animator.IsInTransition(0)) return false;

        // Fallback in case Awake has not run yet.
        if(cachedTransform == null) cachedTransform = transform;
        var angle = Vector3.Angle(player.cachedTransform.forward, cachedTransform.forward);
        // Vector3.Angle gives 0 to 180 degrees, so with the default 15, a 10-degree difference
        // passes and 20 fails.
        return angle >= 0f && angle < maxAngleDelta;
    }

    protected override void OnStartInteraction(vCharacter character)
    {
        var character_TESEO = character as Teseo;
        character_TESEO.matchTargetTransform = target;
        character_TESEO.animator.CrossFadeInFixedTime(this.animationToPlay, 0.1f, 0);
        if (useTriggerRotation)
            character_TESEO.cachedTransform.rotation = cachedTransform.rotation;
        terminateInteraction = true;
    }

    protected override void OnEndInteraction()
    {        
    }

}
