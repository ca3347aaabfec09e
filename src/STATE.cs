/// <summary>
/// Values of BaseSaveEntry.state. INACTIVE, ENABLED and DISABLED match the literals SaveTutorial writes.
/// </summary>
public static class STATE
{
    public const int INACTIVE = -1;
    public const int ENABLED = 0;
    public const int DISABLED = 1;
    public const int NORMAL = 0;
    public const int DESTROYED = 1;
    public const int CLOSED = 0;
    public const int OPEN = 1;
    public const int OPENED = 1;
}
