/// <summary>
/// Receives the short name hash of each animator state entered.
/// </summary>
public interface AnimatorStageListener
{
    void OnAnimatorStateChange(int animatorState);
}
