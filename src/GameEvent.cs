/// <summary>
/// Global events; each value indexes EventDispatcher's events in its field order.
/// </summary>
public enum GameEvent
{
    OpenInventory,
    ChangedWeapon,
    PlayerDeath,
    AriannaDead,
    AriannaJailed,
    AriannaFree,
    Respawn,
    DementorsSpawned
}
