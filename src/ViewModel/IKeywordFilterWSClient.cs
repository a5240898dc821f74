namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// Sends a request to the keyword filter web service and returns its matches.
    /// </summary>
    public interface IKeywordFilterWSClient
    {
        Task<TWSData[]> GetMatchesAsync(KeywordFilterRequest request);
    }
}
