/*
 * Base class that encodes and decodes keyword arrays in place through a pluggable string encoder.
 * The built-in encoder only swaps the angle brackets for their URL-encoded forms and back.
 */
using System;
using System.Web;

namespace KeywordFilterBlazor
{
    public class KeywordFilterCommon
    {
        public interface IStringEncoderDecoder
        {
            string Encode(string input);
            string Decode(string input);
        }

        private class SpecialWebFormEncoder : IStringEncoderDecoder
        {
            /// <summary>
            /// UrlEncode yields lowercase hex here, and Decode matches these exact strings, so an
            /// uppercase escape is left as it is.
            /// </summary>
            private static readonly string SMALLER_THAN = HttpUtility.UrlEncode("<");
            private static readonly string GREATER_THAN = HttpUtility.UrlEncode(">");

            public string Decode(string input)
            {
                return input.Replace(SMALLER_THAN, "<").Replace(GREATER_THAN, ">");
            }

            public string Encode(string input)
            {
                return input.Replace("<", SMALLER_THAN).Replace(">", GREATER_THAN);
            }
        }

        protected static readonly IStringEncoderDecoder WEB_FORM_ENCODER = new SpecialWebFormEncoder();

        private const string SEPARATOR = "\\";

        /// <summary>
        /// Replaces each element with its decoded form inside the caller's array. A null array or
        /// decoder leaves everything unchanged, and with the built-in encoder a null element throws
        /// when Replace is called on it.
        /// </summary>
        protected static void DecodeStringArray(string[] array, IStringEncoderDecoder decoder)
        {
            if (decoder == null || array == null)
            {
                return;
            }

            for (int cnt = 0; cnt < array.Length; cnt++)
            {
                array[cnt] = decoder.Decode(array[cnt]);
            }
        }

        protected static void EncodeStringArray(string[] array, IStringEncoderDecoder decoder)
        {
            if (decoder == null || array == null)
            {
                return;
            }

            for (int cnt = 0; cnt < array.Length; cnt++)
            {
                array[cnt] = decoder.Encode(array[cnt]);
            }
        }
    }
}
