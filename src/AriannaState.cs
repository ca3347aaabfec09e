/// <summary>
/// The companion's current behaviour; None is the default before any state is set.
/// </summary>
public enum AriannaState
{
    None = 0,
    Follow,
    Stay,
    Sit,
    Goto,
    Jail,
    Interested,
    WaitPlayer,
    Kidnapping,
    Lifeless
}
