namespace IXVEVO.ExtensionsVm.SupportVm
{
    /// <summary>
    /// What the product identification is asked with: the product, and the language and country
    /// the links are wanted in.
    /// </summary>
    public class SupportInfoRequest
    {
        public SupportInfoRequest(string languageCode, string countryCode, string productNumber)
        {
            LanguageCode = languageCode;
            CountryCode = countryCode;
            ProductNumber = productNumber;
        }

        public string LanguageCode { get; }

        public string CountryCode { get; }

        public string ProductNumber { get; }
    }
}
