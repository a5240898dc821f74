using System.Text.Json;
using System.Text.Json.Serialization;

#region OBSOLETE
namespace KeywordFilterBlazor
{
    /// <summary>
    /// The type mark says "PoolId" while the class is ChannelIdMsg; the JSON name "poolId" must
    /// match what the parent page sends.
    /// </summary>
    public class ChannelIdMsg
    {
        public const string TYPE_MARK = "DFKFB_PoolIdMsg";
        [JsonPropertyName("poolId")]
        public int PoolId { get; set; }
    }

    public class SecurityTokenMsg
    {
        public const string TYPE_MARK = "DFKFB_TokenMsg";
        /// <summary>
        /// I can't figure out how to make the serialize and deserialize methods
        /// happy without this intermediate string.  So this is "un-marshalled"
        /// and converted into the token Guid when GetToken is called.
        /// </summary>
        [JsonPropertyName("secToken")]
        public string? MarshalledToken { get; set; }

        /// <summary>
        /// Returns Guid.Empty both when the token is missing and when it does not parse, so callers
        /// cannot tell those cases apart.
        /// </summary>
        public Guid GetToken()
        {
            try
            {
                return string.IsNullOrEmpty(MarshalledToken) ? Guid.Empty : Guid.Parse(MarshalledToken);
            }
            catch (Exception)
            {
                return Guid.Empty;
            }
        }
    }

    /// <summary>
    /// message consumed that contains a context.  When the body of the
    /// message is deserialized, it contains a string that we'll deserialize
    /// into a KeywordFilterInitData with System.Text.Json.  The context is used later by
    /// Index.ProcessContextChanged.
    /// </summary>
    public class JsonDataMsg
    {
        public const string TYPE_MARK = "DFKFB_JsonDataMsg";
        [JsonPropertyName("data")]
        public string? JsonData { get; set; }
    }

    /// <summary>
    /// message consumed that contains new keywords to be used
    /// tell the KF ... notice, this can take two forms really.  The one in the
    /// spec seems to add keywords to the selected list.  The other one
    /// replaces the lists.  This message is called on via a jQuery event.
    /// </summary>
    public class ChangeKeywordMsg
    {
        /// <summary>
        /// Keywords is an array of string arrays; ReplaceKeywords picks between replacing and
        /// adding, as the summary describes.
        /// </summary>
        public const string TYPE_MARK = "DFKFB_ChangeKeywordMsg";
        [JsonPropertyName("keywords")]
        public string[][]? Keywords { get; set; }
        [JsonPropertyName("replaceKeywords")]
        public bool ReplaceKeywords { get; set; }
    }

    public class ChangeKindMsg
    {
        public const string TYPE_MARK = "DFKFB_ChangeKindMsg";
        [JsonPropertyName("isForDoc")]
        public bool IsForDoc { get; set; }
    }
}
#endregion
