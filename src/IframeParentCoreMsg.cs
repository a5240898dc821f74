/*
 * Builds the envelope passed between the iframe and its parent. Each factory puts a message
 * class's TYPE_MARK into Type and puts that message, serialized to JSON on its own, into Data. The
 * payload is therefore JSON carried as a string inside the envelope's JSON. A receiver reads Type
 * first and only then deserializes Data as the matching class.
 */
using System.Text.Json.Serialization;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// all parent to iframe communication via the
    /// resonance configuration is handled with this type.  Basically, it's
    /// message type/data pairing.
    /// </summary>
    public class IframeParentCoreMsg
    {
        [JsonPropertyName("type")]
        public string? Type { get; set; }
        [JsonPropertyName("data")]
        public string? Data { get; set; }

        public static IframeParentCoreMsg CreateIsInitializedMsg()
        {
            // IsInitializedMsg has only a constant, which the serializer skips, so Data here is
            // "{}".
            return new IframeParentCoreMsg
            {
                Type = IsInitializedMsg.TYPE_MARK,
                Data = System.Text.Json.JsonSerializer.Serialize(new IsInitializedMsg())
            };
        }

        public static IframeParentCoreMsg CreateSendRestoreTokenMsg()
        {
            return new IframeParentCoreMsg
            {
                Type = SendRestoreTokenMsg.TYPE_MARK,
                Data = System.Text.Json.JsonSerializer.Serialize(
                    new SendRestoreTokenMsg())
            };
        }

        public static IframeParentCoreMsg CreateSendSelectedKeywordMsg(string data)
        {
            var msg = new IframeParentCoreMsg
            {
                Type = SendSelectedKeywordMsg.TYPE_MARK
            };
            var data_msg = new SendSelectedKeywordMsg
            {
                JsonData = data
            };
            msg.Data = System.Text.Json.JsonSerializer.Serialize(data_msg);
            return msg;
        }

        public static IframeParentCoreMsg CreateSendNewMode(ushort logic)
        {
            var msg = new IframeParentCoreMsg
            {
                Type = SendNewModeMsg.TYPE_MARK,
            };
            // For logic 2, Data becomes {"logic":2}, the name coming from the JsonPropertyName on
            // Logic.
            var data_msg = new SendNewModeMsg { Logic = logic };
            msg.Data = System.Text.Json.JsonSerializer.Serialize(data_msg);
            return msg;
        }
    }
}
