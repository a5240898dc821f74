namespace Renmevik.KeywordFilterLibrary
{
    /// <summary>
    /// Gives the text of the current UI culture; the English text is the key.
    /// </summary>
    public interface ILocalizer
    {
        string Localize(string data, params object[] arguments);
    }
}
