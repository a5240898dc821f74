using Renmevik.KeywordFilterLibrary;
using KeywordFilterBlazor.Pages;
using Microsoft.Extensions.Localization;


namespace KeywordFilterBlazor
{
    /// <summary>
    /// Adapts the Blazor string localizer, keyed on the Index page's resources, to the library's
    /// ILocalizer.
    /// </summary>
    public class ComponentLocalizer : ILocalizer
    {
        private readonly IStringLocalizer<Pages.Index> m_localizer;

        public ComponentLocalizer(IStringLocalizer<Pages.Index> localizer)
        {
            m_localizer = localizer;
        }

        /// <summary>
        /// Pulls the localized version of the input, "data," using the
        /// IStringLocalizer provided.  the input strings aren't localized,
        /// however the format specifiers are.  So, we are supplying multiple
        /// arguments not to format the main input string, but rather to satisfy
        /// the format specifiers in the localized version.  This is how to
        /// pull data from the RESX file via IStringLocalizer.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public string Localize(string data, params object[] arguments)
        {
            // The arguments fill format specifiers in the localized text; a missing resource key
            // returns the key itself.
            return m_localizer[data, arguments];
        }
    }
}
