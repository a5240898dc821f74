/*
 * Holds a match name, which may be null, and its numeric id.
 */
namespace KeywordFilterBlazor
{
    public class TWSData
    {
        public string? MatchName { get; set; }
        public long MatchId { get; set; }
    }
}
