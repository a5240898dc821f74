using System.Text.Json.Serialization;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// Initial state sent by the parent; keyword lists may arrive encoded and are decoded in place
    /// by ProcessKeywords.
    /// </summary>
    public class KeywordFilterInitData : KeywordFilterCommon
    {
        /// <summary>
        /// Attribute titles in the tree.
        /// </summary>
        [JsonPropertyName("navigationHeader")]
        public string[]? NavigationHeader { get; set; }

        /// <summary>
        ///  Attributes in the tree.  
        /// </summary>
        [JsonPropertyName("navigationKeyword")]
        public string[]? NavigationKeyword { get; set; }

        /// <summary>
        /// Is doc for each attribute
        /// </summary>
        [JsonPropertyName("navigationIsDoc")]
        public bool[]? NavigationIsDoc { get; set; }

        /// <summary>
        /// The selected list of segments.
        /// </summary>
        [JsonPropertyName("selectedSegList")]
        public string[]? SelectedSegList { get; set; }

        /// <summary>
        /// The selected list of documents.
        /// </summary>
        [JsonPropertyName("selectedDocList")]
        public string[]? SelectedDocList { get; set; }

        /// <summary>
        /// Used by KFB ... the list supplied by the search box, or possibly
        /// empty if there was no keyword filtering from the search box.
        /// </summary>
        [JsonPropertyName("searchList")]
        public string[]? SearchList { get; set; }

        /// <summary>
        /// Describes the source of the filter for the initial context.  This
        /// means the source for any existing keyword filtering ... and it's
        /// retrieved from the context ... not from an excessive encoding.
        /// </summary>
        [JsonPropertyName("searchFilterSource")]
        public ushort SearchFilterSource { get; set; }

        /// <summary>
        /// Document logic ... 
        /// </summary>
        [JsonPropertyName("documentLogic")]
        public ushort DocumentLogic { get; set; }

        /// <summary>
        /// Segment logic ...
        /// </summary>
        [JsonPropertyName("segmentLogic")]
        public ushort SegmentLogic { get; set; }

        /// <summary>
        /// This is provided for compatibility with the newer KFB ... older
        /// versions and KEL use property 'active' and 'logic' respectively.
        /// Newer clients of KFB favor modeActive and modelogic.
        /// </summary>
        [JsonPropertyName("newInit")]
        public bool NewInit { get; set; }

        /// <summary>
        /// Legacy clients (NewInit false) always get the web-form decoder when none is given; new
        /// clients are decoded only with an explicit decoder.
        /// </summary>
        public void ProcessKeywords(IStringEncoderDecoder? decoder = null)
        {
            if (!NewInit && decoder == null)
            {
                decoder = WEB_FORM_ENCODER;
            }
            
            if (decoder != null)
            {
                // Decoding rewrites the arrays in place, so calling this twice decodes twice.
                DecodeStringArray(SelectedDocList, decoder);
                DecodeStringArray(SelectedSegList, decoder);
            }
        }

        /// <summary>
        /// Create one from constituent parts.
        /// </summary>
        /// <param name="docKeywords"></param>
        /// <param name="segKeywords"></param>
        /// <param name="docLogic"></param>
        /// <param name="segLogic"></param>
        /// <param name="newInit"></param>
        /// <param name="decoder"></param>
        /// <returns></returns>
        public static KeywordFilterInitData Create(
            string[] docKeywords,
            string[] segKeywords,
            ushort docLogic,
            ushort segLogic,
            bool newInit,
            IStringEncoderDecoder? decoder = null)
        {
            if (decoder == null && !newInit)
            {
                decoder = WEB_FORM_ENCODER;
            }
            
            if (decoder != null)
            {
                // Encodes the caller's arrays in place; the caller's own arrays are changed too.
                EncodeStringArray(docKeywords, decoder);
                EncodeStringArray(segKeywords, decoder);
            }

            return new KeywordFilterInitData
            {
                SelectedDocList = docKeywords,
                SelectedSegList = segKeywords,
                DocumentLogic = docLogic,
                SegmentLogic = segLogic,
                NewInit = newInit,
            };
        }
    }
}
