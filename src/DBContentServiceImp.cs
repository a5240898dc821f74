using System.Net.Http.Json;
using Renmevik.ViewModel.KeywordFilter;

namespace KeywordFilterBlazor
{
    /// <summary>
    /// Posts requests to the keyword filter web service on the app's own host.
    /// </summary>
    public class DBContentServiceImp : IKeywordFilterWSClient
    {
        private const string KEYWORD_FILTER_URI = "api/keywordfilter";
        private readonly HttpClient m_http;

        public DBContentServiceImp(HttpClient http)
        {
            m_http = http;
        }

        /// <summary>
        /// A refused request, such as one sent before a token arrived, gives no matches.
        /// </summary>
        public async Task<TWSData[]> GetMatchesAsync(KeywordFilterRequest request)
        {
            using var response = await m_http.PostAsJsonAsync(KEYWORD_FILTER_URI, request);
            if (!response.IsSuccessStatusCode)
                return [];
            return await response.Content.ReadFromJsonAsync<TWSData[]>() ?? [];
        }
    }
}
