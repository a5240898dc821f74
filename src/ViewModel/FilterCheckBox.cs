namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// The checkbox page's model: keywords are ticked and unticked, with Or or And logic.
    /// </summary>
    public class FilterCheckBox : KeywordFilterModel
    {
        public const IKeywordFilterService.LogicEnum DEFAULT_LOGIC = IKeywordFilterService.LogicEnum.Or;

        public FilterCheckBox(IParentMessenger messenger, IServiceProvider serviceProvider)
            : base(messenger, serviceProvider)
        {
        }

        /// <summary>
        /// Runs to its end at once, since this model asks no service.
        /// </summary>
        public void SelectKeywords(string[][]? keywords, bool replace)
        {
            ApplyKeywordsAsync(keywords, replace);
        }
    }
}
