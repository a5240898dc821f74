namespace KeywordFilterBlazor
{
    /// <summary>
    /// The app's version string, registered once at start-up.
    /// </summary>
    public class Versioning
    {
        public Versioning(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
