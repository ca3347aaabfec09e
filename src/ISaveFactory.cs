using System;

/// <summary>
/// Creates save entries, pooled by type.
/// </summary>
public interface ISaveFactory
{
    T Create<T>() where T : BaseSaveEntry, new();
    BaseSaveEntry Create(Type objectType);
}
