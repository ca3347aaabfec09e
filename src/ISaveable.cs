/// <summary>
/// Object whose state is stored in and restored from the save context.
/// </summary>
public interface ISaveable
{
    void Save(SaveDataContext context);
    void Load(SaveDataContext context);
}
