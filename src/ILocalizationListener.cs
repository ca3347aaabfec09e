/// <summary>
/// Told when the language changes.
/// </summary>
public interface ILocalizationListener
{
    void OnLanguageChanged();
}
