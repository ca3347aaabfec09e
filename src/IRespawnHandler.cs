/// <summary>
/// Object restored by the level when the player respawns.
/// </summary>
public interface IRespawnHandler
{
    void OnRespawn();
}
