namespace KeywordFilterBlazor
{
    /// <summary>
    /// Registered at start-up as the place for messages from JavaScript; messages reach Index
    /// through ParentReceiverDispatcher, so it holds nothing yet.
    /// </summary>
    public class LocalJsInterop
    {
    }
}
