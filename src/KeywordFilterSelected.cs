using System.Text.Json.Serialization;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// Current selection sent to the parent, with the target flattened to an int for JSON.
    /// </summary>
    public class KeywordFilterSelected : KeywordFilterCommon
    {
        /// <summary>
        /// TargetForMarshalling property.  Use the [Json...] decoration to help
        /// shape the output
        /// intended for the Resonance consumer.  The structure is intentionally
        /// flat.
        /// </summary>
        [JsonPropertyName("target")]
        public int TargetForMarshalling
        {
            // Casts without range checks; an incoming target of 5 becomes an undefined TargetEnum
            // value.
            get { return (int)Target; }
            set { Target = (TargetEnum)value; }
        }

        /// <summary>
        /// TargetEnum property.  Explain is this selection being made for
        /// document or segment keywords.
        /// </summary>
        [JsonIgnore]
        public TargetEnum Target { get; set; }
        /// <summary>
        /// The numeric values are part of the wire format: 0 is document, 1 is segment.
        /// </summary>
        public enum TargetEnum { Document = 0, Segment = 1 };

        /// <summary>
        /// DocumentList property.  A list of all of the document keywords that
        /// are currently filtering the document keywords in KeywordFilter.
        /// </summary>
        [JsonPropertyName("documentList")]
        public string[]? DocumentList { get; set; }

        /// <summary>
        /// SegmentList property.  A list of all of the segment keywords that
        /// are currently filtering the segment keywords in KeywordFilter.
        /// </summary>
        [JsonPropertyName("segmentList")]
        public string[]? SegmentList { get; set; }

        /// <summary>
        /// DocumentLogic property.  The state of logic for document
        /// keyword filtering when the result set was obtained.
        /// </summary>
        [JsonPropertyName("documentLogic")]
        public ushort DocumentLogic { get; set; }

        /// <summary>
        /// SegmentLogic property.  The state of logic for segment
        /// keyword filtering when the result set was obtained.
        /// </summary>
        [JsonPropertyName("segmentLogic")]
        public ushort SegmentLogic { get; set; }

        public static KeywordFilterSelected Create(
            KeywordFilterSelected.TargetEnum target,
            string[] documentList,
            string[] segmentList,
            ushort documentLogic,
            ushort segmentLogic,
            bool newInit,
            IStringEncoderDecoder? decoder = null)
        {
            if (decoder == null && !newInit)
            {
                decoder = WEB_FORM_ENCODER;
            }
            
            // With newInit true and no decoder, the lists pass through unencoded, since
            // EncodeStringArray returns on a null decoder.
            EncodeStringArray(documentList, decoder);
            EncodeStringArray(segmentList, decoder);

            return new KeywordFilterSelected
            {
                Target = target,
                DocumentList = documentList,
                SegmentList = segmentList,
                DocumentLogic = documentLogic,
                SegmentLogic = segmentLogic
            };
        }
    }
}
