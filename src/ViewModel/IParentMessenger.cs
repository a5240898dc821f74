namespace Renmevik.ViewModel.KeywordFilter
{
    /// <summary>
    /// What the models and the view send to the page that holds the iframe.
    /// </summary>
    public interface IParentMessenger
    {
        void SendSelectedKeywords(string[] docKeywords, string[] segKeywords, ushort documentLogic, ushort segmentLogic);
        void SendNewMode(ushort filterLogic);
    }
}
