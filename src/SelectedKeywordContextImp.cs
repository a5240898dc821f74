/*
 * A plain store of each kind's logic, read for every selection sent to the parent.
 */
using Renmevik.ViewModel.KeywordFilter;

namespace KeywordFilterBlazor
{
    public class SelectedKeywordContextImp : ISelectedKeywordContext
    {
        public IKeywordFilterService.LogicEnum DocLogic { get; set; }
        public IKeywordFilterService.LogicEnum SegLogic { get; set; }
    }
}
