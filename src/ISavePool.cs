/// <summary>
/// Pool that takes save entries back when they are disposed.
/// </summary>
public interface ISavePool
{
    bool IsDisposed { get; }
    void Release(BaseSaveEntry entry);
}
