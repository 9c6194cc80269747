namespace NorleZo.Fiscalisation.Model.Helper
{
    /// <summary>
    /// Class for storing a URL with a URL for a test and production environment.
    /// </summary>
    public class UrlStore
    {
        /// <summary>
        /// Parameter less constructor for deserialization.
        /// </summary>
        public UrlStore()
        {
        }
        /// <summary>
        /// Constructor with specific values for both URLs.
        /// </summary>
        /// <param name="productionUrl"></param>
        /// <param name="testUrl"></param>
        public UrlStore(string productionUrl, string testUrl = null)
        {
            // The test URL defaults to null, so GetUrl(true) returns null unless a test URL is
            // supplied or set later.
            ProdUrl = productionUrl;
            TestUrl = testUrl;
        }
        /// <summary>
        /// URL for test environment.
        /// </summary>
        public string TestUrl { get; set; }
        /// <summary>
        /// URL for production environment.
        /// </summary>
        public string ProdUrl { get; set; }
        /// <summary>
        /// Gets the appropriate URL depending on the given test environment value.
        /// </summary>
        /// <param name="testClient">If true will return the test URL. If false will return the production URL.</param>
        /// <returns></returns>
        public string GetUrl(bool testClient)
        {
            // No fallback exists: when test mode is on and TestUrl is unset, the caller receives
            // null rather than the production URL.
            if (testClient)
                return TestUrl;
            else
                return ProdUrl;
        }
    }
}
