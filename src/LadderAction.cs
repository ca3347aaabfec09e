/// <summary>
/// Mounts or dismounts a ladder. CanInteract rejects a character in an animator transition or
/// already exiting, then accepts one whose facing is within maxAngleDelta degrees of the ladder's
/// (Vector3.Angle gives 0 to 180, so 10 passes and 15 fails with the default 15). Mounting sets the
/// match target, snaps the character's rotation to the ladder and cross-fades to enterAnimation. If
/// the character is already on the ladder, exitLadder is set and exitAnimation plays. Either way
/// the interaction ends 0.1 seconds later.
/// </summary>
public class LadderAction : InteractObject
{
    private UnityEngine.Transform cachedTransform;
    public string enterAnimation;
    public string exitAnimation;
    public LadderAction.ExitType enterType;
    public LadderAction.ExitType exitType;
    public UnityEngine.Transform enterTarget;
    public float maxAngleDelta = 15f;

    protected override void Awake()
    {
        base.Awake();
        this.cachedTransform = base.transform;
    }

    public override bool CanInteract(Invector.vCharacter player)
    {
        if (player.animator.IsInTransition(0) || player.exitLadder != 0)
        {
            return false;
        }
        if (this.cachedTransform == null)
        {
            this.cachedTransform = base.transform;
        }
        float a = UnityEngine.Vector3.Angle(player.cachedTransform.forward, this.cachedTransform.forward);
        return a >= 0f && a < this.maxAngleDelta;
    }

    protected override void OnStartInteraction(Invector.vCharacter character)
    {
        Teseo teseo = (object)character as Teseo;
        if (!teseo.usingLadder)
        {
            teseo.matchTargetTransform = this.enterTarget;
            teseo.cachedTransform.rotation = this.cachedTransform.rotation;
            teseo.animator.CrossFadeInFixedTime(this.enterAnimation, 0.1f, 0);
            base.Invoke("EndInteraction", 0.1f);
        }
        else
        {
            teseo.exitLadder = 1;
            teseo.animator.CrossFadeInFixedTime(this.exitAnimation, 0.1f, 0);
            base.Invoke("EndInteraction", 0.1f);
        }
    }

    protected override void OnEndInteraction()
    {
    }

    public enum ExitType
    {
        FromBottom,
        FromTop
    }
}
