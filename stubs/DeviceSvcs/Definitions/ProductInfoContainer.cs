// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): a printer's identity with its product configuration document.
namespace IXVEVO.Jarvis.DeviceSvcs.Definitions
{
    public class ProductInfoContainer
    {
        public string Uuid { get; set; }

        public string SerialNumber { get; set; }

        public string ModelName { get; set; }

        public string ProductNumber { get; set; }

        public PasswordStatusEnum IsPasswordSet { get; set; }

        /// <summary>
        /// Whether the printer can give an anonymous copy of its configuration.
        /// </summary>
        public bool PrivacySupported { get; set; }

        /// <summary>
        /// The product configuration as XML text.
        /// </summary>
        public string ProductConfigDynAsString { get; set; }

        /// <summary>
        /// The name of the printer's model family (its series).
        /// </summary>
        public string ModelNameFamily { get; set; }
    }
}
