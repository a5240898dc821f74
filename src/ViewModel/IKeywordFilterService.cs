namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// The keyword filter's link to its web service: where the filter runs (channel, collection,
    /// kind) and the matches of a selection.
    /// </summary>
    public interface IKeywordFilterService
    {
        /// <summary>
        /// The numeric values travel to and from the parent page as ushort.
        /// </summary>
        public enum LogicEnum : ushort { Or = 0, DrillDown = 1, And = 2 }

        ushort SearchFilterSource { get; set; }

        /// <summary>
        /// The kind the models show: true for segment keywords, false for document keywords.
        /// </summary>
        bool ForSegment { get; }

        /// <summary>
        /// With kindOnly, channel and collection stay as they are and only the kind changes.
        /// </summary>
        void ChangeChannelIdAndOrKind(long? channelId, long? collectionId, bool? forSegment, bool kindOnly = false);

        void ChangeSecurityToken(Guid token);

        /// <summary>
        /// Asks the web service for the items of the current kind that match the keywords.
        /// </summary>
        Task<TWSData[]> GetMatchesAsync(string[] keywords, LogicEnum logic);
    }
}
