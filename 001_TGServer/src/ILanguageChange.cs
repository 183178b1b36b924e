/*
 * Implemented by the Localize* components so a language change can refresh them.
 */
public interface ILanguageChange
{
    void OnLanguageChange();
}
