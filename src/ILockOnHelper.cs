/// <summary>
/// Aiming helper that can lock on to a target.
/// </summary>
public interface ILockOnHelper
{
    void ResetLockOn();
}
