using Microsoft.Extensions.DependencyInjection;

namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// What the drill-down and checkbox models share: the keyword tree, a document and a segment
    /// selection of their own, and sending the selection to the parent.
    /// </summary>
    public abstract class KeywordFilterModel : IKeywordFilter
    {
        private readonly IParentMessenger m_messenger;
        protected readonly IKeywordFilterService m_service;
        private readonly ISelectedKeywordContext m_selectedContext;
        private string[] m_headers = [];
        private string[] m_keywords = [];
        private bool[] m_isDoc = [];
        private string[] m_searchList = [];
        private readonly List<string> m_docSelected = new();
        private readonly List<string> m_segSelected = new();

        protected KeywordFilterModel(IParentMessenger messenger, IServiceProvider serviceProvider)
        {
            m_messenger = messenger;
            m_service = serviceProvider.GetRequiredService<IKeywordFilterService>();
            m_selectedContext = serviceProvider.GetRequiredService<ISelectedKeywordContext>();
        }

        public event Action<IKeywordFilter.MainStateEnum>? OnMainStateChanged;
        public event Action? OnChanged;

        public IKeywordFilter.MainStateEnum MainState { get; private set; }

        public TWSData[] Matches { get; protected set; } = [];

        private List<string> CurrentSelection => m_service.ForSegment ? m_segSelected : m_docSelected;

        public IReadOnlyList<string> Selected => CurrentSelection;

        /// <summary>
        /// Headers, keywords and kinds are parallel arrays: entry i gives keyword i's header and
        /// kind. A non-empty search list keeps only the keywords it holds.
        /// </summary>
        public IEnumerable<IGrouping<string, string>> KeywordTree =>
            m_keywords.Select((keyword, index) => (keyword, index))
                .Where(k => m_isDoc[k.index] != m_service.ForSegment
                    && (m_searchList.Length == 0 || m_searchList.Contains(k.keyword)))
                .GroupBy(k => m_headers[k.index], k => k.keyword);

        public void InitContext(string[]? headers, string[]? keywords, bool[]? isDoc, string[]? searchList)
        {
            m_headers = headers ?? [];
            m_keywords = keywords ?? [];
            m_isDoc = isDoc ?? [];
            m_searchList = searchList ?? [];
            OnChanged?.Invoke();
        }

        /// <summary>
        /// Seeds the selection from the parent's context without sending it back. The active
        /// model is the one whose page is shown, so it is brought up to date at once. Replace
        /// drops the earlier keywords; otherwise the new ones are added to them.
        /// </summary>
        public async Task SetStartingKeywords(string[]? docList, string[]? segList, bool isActive, bool replace)
        {
            Merge(docList, segList, replace);
            if (isActive)
                await RefreshAsync();
        }

        public Task ToggleKeywordAsync(string keyword)
        {
            if (!CurrentSelection.Remove(keyword))
                CurrentSelection.Add(keyword);
            return SendSelectionAsync();
        }

        public virtual Task RefreshAsync()
        {
            OnChanged?.Invoke();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Keywords are [docList, segList], added to the selection or replacing it, then applied
        /// like a user's selection.
        /// </summary>
        protected Task ApplyKeywordsAsync(string[][]? keywords, bool replace)
        {
            Merge(keywords?.ElementAtOrDefault(0), keywords?.ElementAtOrDefault(1), replace);
            return SendSelectionAsync();
        }

        private void Merge(string[]? docList, string[]? segList, bool replace)
        {
            if (replace)
            {
                m_docSelected.Clear();
                m_segSelected.Clear();
            }
            m_docSelected.AddRange((docList ?? []).Except(m_docSelected));
            m_segSelected.AddRange((segList ?? []).Except(m_segSelected));
        }

        /// <summary>
        /// Copies are sent, since the legacy reply encodes the arrays it is given in place.
        /// </summary>
        private Task SendSelectionAsync()
        {
            m_messenger.SendSelectedKeywords(m_docSelected.ToArray(), m_segSelected.ToArray(),
                (ushort)m_selectedContext.DocLogic, (ushort)m_selectedContext.SegLogic);
            MainState = m_service.ForSegment
                ? IKeywordFilter.MainStateEnum.FilterAppliedSegments
                : IKeywordFilter.MainStateEnum.FilterAppliedDocuments;
            OnMainStateChanged?.Invoke(MainState);
            return RefreshAsync();
        }
    }
}
