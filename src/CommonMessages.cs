using System.Text.Json.Serialization;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// Message KFB sends to its own parent when
    /// initialization has completed.
    /// </summary>
    public class IsInitializedMsg
    {
        /// <summary>
        /// Type marks are matched exactly by the receiving page, so renaming one breaks that
        /// message.
        /// </summary>
        public const string TYPE_MARK = "DFKFB_IsInitialized";
    }

    /// <summary>
    /// KFB sends this message up the chain to indicate that it is being
    /// unloaded from the iframe.
    /// </summary>
    public class SendRestoreTokenMsg
    {
        public const string TYPE_MARK = "DFKFB_SendRestoreToken";
    }

    /// <summary>
    /// KFB sends this message when it is unloaded from the page.
    /// </summary>
    public class SendSelectedKeywordMsg
    {
        /// <summary>
        /// JsonData is sent as a string inside the outer Data string, so the receiver parses it
        /// twice.
        /// </summary>
        public const string TYPE_MARK = "DFKFB_SendSelected";
        [JsonPropertyName("jsonData")]
        public string? JsonData { get; set; }
    }

    /// <summary>
    /// KFB sends this message when the Logic button in the UI has been
    /// clicked.  Notice that it supplies the new Logic mode in the received
    /// parameter.
    /// </summary>
    public class SendNewModeMsg
    {
        /// <summary>
        /// Logic travels as the raw ushort; its meaning is left to the receiver.
        /// </summary>
        public const string TYPE_MARK = "DFKFB_SendNewLogic";
        [JsonPropertyName("logic")]
        public ushort Logic { get; set; }
    }
}
