/*
 * Holds the channel, collection and kind a keyword filter runs in, and turns each matches query
 * into one KeywordFilterRequest for the web-service client. The token is read from the token
 * provider at the moment each request is built, so a token set through ChangeSecurityToken after
 * construction reaches every later request. The models read ForSegment to choose between their
 * document and segment selections.
 */
using Renmevik.ViewModel.KeywordFilter;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// Keeps where the filter runs and builds the web-service requests from it.
    /// </summary>
    public class KeywordFilterServiceImp : IKeywordFilterService
    {
        private readonly IKeywordFilterWSClient m_client;
        private readonly ISecurityTokenProvider m_tokenProvider;
        private long? m_channelId;
        private long? m_collectionId;

        public KeywordFilterServiceImp(IKeywordFilterWSClient client, ISecurityTokenProvider tokenProvider)
        {
            m_client = client;
            m_tokenProvider = tokenProvider;
        }

        public ushort SearchFilterSource { get; set; }

        public bool ForSegment { get; private set; }

        public void ChangeChannelIdAndOrKind(long? channelId, long? collectionId, bool? forSegment, bool kindOnly = false)
        {
            // With kindOnly the earlier channel and collection are kept, so a kind switch keeps
            // the filter in the same place.
            if (!kindOnly)
            {
                m_channelId = channelId;
                m_collectionId = collectionId;
            }
            // A missing kind counts as document, as in Index.
            ForSegment = forSegment == true;
        }

        public void ChangeSecurityToken(Guid token)
        {
            m_tokenProvider.Token = token;
        }

        public Task<TWSData[]> GetMatchesAsync(string[] keywords, IKeywordFilterService.LogicEnum logic)
        {
            // Logic travels as its ushort value; for example, DrillDown is sent as 1.
            return m_client.GetMatchesAsync(new KeywordFilterRequest
            {
                ChannelId = m_channelId,
                CollectionId = m_collectionId,
                ForSegment = ForSegment,
                Keywords = keywords,
                Logic = (ushort)logic,
                SearchFilterSource = SearchFilterSource,
                Token = m_tokenProvider.Token
            });
        }
    }
}
