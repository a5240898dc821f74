namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// The logic chosen for each kind of keyword, kept while the app lives.
    /// </summary>
    public interface ISelectedKeywordContext
    {
        IKeywordFilterService.LogicEnum DocLogic { get; set; }
        IKeywordFilterService.LogicEnum SegLogic { get; set; }
    }
}
