using System;
using System.Linq;
using System.Globalization;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// Reads the query string once at construction; each property stays null when its parameter is
    /// absent or does not parse, except Language, which falls back to "en".
    /// </summary>
    public class URLParameters
    {
        /// <summary>
        /// This is the key used to pull the unique id of the channel
        /// the iframe is being used in.  This is available when
        /// iframe is created bu JavaScript interop from index.html
        /// </summary>
        private const string CHANNEL_ID_PARAM = "cid";

        /// <summary>
        /// This is the key used to pull the unique id of the collection.
        /// A channel can have one or more sessions.  The session is not
        /// always the same as a collection.  The collection id is the unique
        /// identifier (GUID) of the collection that is associated with
        /// the session.
        /// </summary>
        private const string COLLECTION_ID_PARAM = "colid";

        /// <summary>
        /// When this is present it indicates that the keyword manager is to
        /// display document keywords for the session or that it should
        /// display the segment keywords without their being any document
        /// keywords.
        /// </summary>
        private const string KEYWORD_MANAGER_TARGET_PARAM = "for";

        /// <summary>
        /// Values of the "for" parameter, compared case-insensitively, so "DOC" and "Seg" are
        /// accepted too.
        /// </summary>
        private const string DOCUMENT_VALUE = "doc";
        private const string SEGMENT_VALUE = "seg";

        private const string LANGUAGE_PARAM = "lang";

        /// <summary>
        /// The constructor.
        /// </summary>
        public URLParameters(Uri uri)
        {
            // A null uri leaves every property, Language included, at null.
            if (uri != null) { ProcessUri(uri); }
        }

        /// <summary>
        /// ChannelId property.  Unique id that identifies
        /// the channel being played. Is nullable because NULL value indicates
        /// that it is 'not present.'
        /// </summary>
        public long? ChannelId { get; private set; }

        /// <summary>
        /// CollectionId property.  Unique id that identifies
        /// the Collection being played. Is nullable because NULL value indicates
        /// that it is 'not present.'
        /// </summary>
        public long? CollectionId { get; private set; }

        /// <summary>
        /// ForSegment property.  If true, the KF is being used to display
        /// segment keywords, otherwise document keywords.  Is nullable
        /// because NULL value means it is 'not present.' The combination
        /// of ChannelId, CollectionId and ForSegment are used to retrieve
        /// the appropriate messages at start-up.
        /// </summary>
        public bool? ForSegment { get; private set; }


        /// <summary>
        /// Language code used to initialize the application.
        /// </summary>
        public string Language { get; private set; }

        /// <summary>
        /// Takes the URI provided by the application and checks query section
        /// for parameters that have been put in place to pass data into the
        /// KeywordFilter application (KF).
        /// </summary>
        /// <param name="uri"></param>
        private void ProcessUri(Uri uri)
        {
            // Any exception leaves the properties set so far and the rest at their defaults;
            // nothing is reported to the caller.
            try
            {
                var uri_data = System.Web.HttpUtility.ParseQueryString(uri.Query);
                var cid_str = uri_data[CHANNEL_ID_PARAM];
                long cid = 0L;
                // TryParse rejects values outside the long range, so "99999999999999999999" leaves
                // ChannelId null rather than wrapping.
                if (!string.IsNullOrEmpty(cid_str) && long.TryParse(cid_str, out cid))
                {
                    ChannelId = cid;
                }
                var colid_str = uri_data[COLLECTION_ID_PARAM];
                Int64 colid = 0L;
                if (!string.IsNullOrEmpty(colid_str) && Int64.TryParse(colid_str, out colid))
                {
                    CollectionId = colid;
                }
                var for_str = uri_data[KEYWORD_MANAGER_TARGET_PARAM];
                // Any value other than "doc" or "seg" leaves ForSegment null.
                if (!string.IsNullOrEmpty(for_str))
                {
                    if (string.Compare(
                        DOCUMENT_VALUE,
                        for_str,true,
                        System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        ForSegment = false;
                    }
                    if (string.Compare(
                        SEGMENT_VALUE,
                        for_str,true,
                        System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        ForSegment = true;
                    }
                }
                var lang_str = uri_data[LANGUAGE_PARAM];
                // An empty "lang=" yields an empty string, not "en", because only null triggers
                // the fallback.
                Language = lang_str ?? "en";
            }
            catch (System.Exception)
            {
            }
        }
    }
}
