namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// The model of one keyword filter page: the keyword tree of the current kind, its selection,
    /// and the state it enters when it sends the selection to the parent.
    /// </summary>
    public interface IKeywordFilter
    {
        public enum MainStateEnum { Idle, FilterAppliedDocuments, FilterAppliedSegments }

        event Action<MainStateEnum>? OnMainStateChanged;

        /// <summary>
        /// Raised whenever what the view draws of the model changes.
        /// </summary>
        event Action? OnChanged;

        /// <summary>
        /// The keywords of the current kind, grouped under their headers.
        /// </summary>
        IEnumerable<IGrouping<string, string>> KeywordTree { get; }

        /// <summary>
        /// The selected keywords of the current kind.
        /// </summary>
        IReadOnlyList<string> Selected { get; }

        /// <summary>
        /// The web service's matches for the selection; only the drill-down model asks for them.
        /// </summary>
        TWSData[] Matches { get; }

        /// <summary>
        /// Selects a keyword of the current kind, or unselects it when it is selected, as a user
        /// does, and sends the selection.
        /// </summary>
        Task ToggleKeywordAsync(string keyword);

        /// <summary>
        /// Brings the page up to date with the selection of the current kind.
        /// </summary>
        Task RefreshAsync();
    }
}
