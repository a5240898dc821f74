namespace KeywordFilterBlazor
{
    /// <summary>
    /// What the keyword filter web service is asked: the matches of the keywords with the logic,
    /// in one collection and kind.
    /// </summary>
    public class KeywordFilterRequest
    {
        public long? ChannelId { get; set; }
        public long? CollectionId { get; set; }
        public bool ForSegment { get; set; }
        public string[]? Keywords { get; set; }
        public ushort Logic { get; set; }
        public ushort SearchFilterSource { get; set; }
        public Guid Token { get; set; }
    }
}
