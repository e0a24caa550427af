/*
 * Describes one offer message: its dates, texts, media and image links, redeem, email, post-action
 * and terms buttons, and the email template name. Every value is a string that is passed on as it
 * is, with no parsing or checks here. Because the class is a data contract, only members marked
 * DataMember are serialized, and each one is read and written under the key given in Name and not
 * under its C# name. A C# property can therefore be renamed without changing the wire format, but
 * changing a Name breaks matching with the incoming data.
 */
namespace IXVEVO.ExtensionsVm.VirtualAlerts
{
    /// <summary>
    /// The class has no access modifier, so it is internal and cannot be used outside its assembly.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    class MessageDetails
    {
        [System.Runtime.Serialization.DataMember(Name = "offerType")]
        public string OfferType { get; set; }

        /// <summary>
        /// The dates stay as the raw text received. Any comparison or formatting has to parse them
        /// first.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "fromDate")]
        public string FromDate { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "toDate")]
        public string ToDate { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "offerTitle")]
        public string OfferTitle { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "offerPrompt")]
        public string OfferPrompt { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "offerDescription")]
        public string OfferDescription { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "offerInstructions")]
        public string OfferInstructions { get; set; }

        /// <summary>
        /// The URLs are not checked or turned into Uri objects, so an empty or badly formed value
        /// arrives at the consumer unchanged.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "mediaUrl")]
        public string MediaUrl { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "imageUrl")]
        public string ImageUrl { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "imageAltText")]
        public string ImageAltText { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "redeemButtonUrl")]
        public string RedeemButtonUrl { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "redeemButtonText")]
        public string RedeemButtonText { get; set; }

        /// <summary>
        /// The email texts cover entry, the button, and the success and error replies. Each one is
        /// independent and may be missing from the data, in which case it stays null.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "enterEmailText")]
        public string EnterEmailText { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "emailButtonText")]
        public string EmailButtonText { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "emailSuppliedSuccessMessage")]
        public string EmailSuppliedSuccessMessage { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "emailSuppliedErrorMessage")]
        public string EmailSuppliedErrorMessage { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "postActionButtonText")]
        public string PostActionButtonText { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "postActionUrl")]
        public string PostActionUrl { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "termsButtonText")]
        public string TermsButtonText { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "termsUrl")]
        public string TermsUrl { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "termsDescription")]
        public string TermsDescription { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "emailTemplateName")]
        public string EmailTemplateName { get; set; }
    }
}
