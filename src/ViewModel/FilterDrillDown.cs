namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// The drill-down page's model: each keyword clicked narrows the selection, and the web
    /// service answers the matches of the selection.
    /// </summary>
    public class FilterDrillDown : KeywordFilterModel
    {
        /// <summary>
        /// Logic 1 opens the drill-down page.
        /// </summary>
        public const IKeywordFilterService.LogicEnum DEFAULT_LOGIC = IKeywordFilterService.LogicEnum.DrillDown;

        public FilterDrillDown(IParentMessenger messenger, IServiceProvider serviceProvider)
            : base(messenger, serviceProvider)
        {
        }

        public Task SelectKeywordsAsync(string[][]? keywords, bool replace)
        {
            return ApplyKeywordsAsync(keywords, replace);
        }

        public override async Task RefreshAsync()
        {
            Matches = await m_service.GetMatchesAsync(Selected.ToArray(), DEFAULT_LOGIC);
            await base.RefreshAsync();
        }
    }
}
