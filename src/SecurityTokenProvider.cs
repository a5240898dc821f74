/*
 * A settable store: the filter service writes the token, and each request reads it.
 */
using Renmevik.ViewModel.KeywordFilter;

namespace KeywordFilterBlazor
{
    public class SecurityTokenProvider : ISecurityTokenProvider
    {
        public Guid Token { get; set; }
    }
}
