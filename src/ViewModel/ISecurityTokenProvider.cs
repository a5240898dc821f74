namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// Holds the security token that web-service calls carry.
    /// </summary>
    public interface ISecurityTokenProvider
    {
        Guid Token { get; set; }
    }
}
