/// <summary>
/// Marks the object that runs a level.
/// </summary>
public interface ILevelManager
{
}
