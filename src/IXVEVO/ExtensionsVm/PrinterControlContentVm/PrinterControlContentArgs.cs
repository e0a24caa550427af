/*
 * Carries the arguments for opening one kind of printer control content. The constructor stores
 * the command, content type and user type. It also maps five content types to a name string and an
 * analytics label.
 */
namespace IXVEVO.ExtensionsVm.PrinterControlContentVm
{
    using IXVEVO.ExtensionViewModels.CommonUi;

    public class PrinterControlContentArgs
    {
        /// <summary>
        /// When no user is passed, userType is UserType.Unknown.
        /// </summary>
        public PrinterControlContentArgs(IExtensionCommand extCommand, ContentType type, UserType user=UserType.Unknown)
        {
            this.Command = extCommand;
            this.ContentType = type;
            this.userType = user;
            // Each case sets the name to the enum member's name and the label to
            // "/PrinterControlContent/" plus that name. For example, OobeAgreement gives
            // "OobeAgreement" and "/PrinterControlContent/OobeAgreement".
            switch (type)
            {
                case ContentType.WelcomeContent:
                    this.ContentTypeString = "WelcomeContent";
                    this.AnalyticsLabel = "/PrinterControlContent/WelcomeContent";
                    break;
                case ContentType.OptinSettings:
                    this.ContentTypeString = "OptinSettings";
                    this.AnalyticsLabel = "/PrinterControlContent/OptinSettings";
                    break;
                case ContentType.OobeAgreement:
                    this.ContentTypeString = "OobeAgreement";
                    this.AnalyticsLabel = "/PrinterControlContent/OobeAgreement";
                    break;
                case ContentType.PinToStart:
                    this.ContentTypeString = "PinToStart";
                    this.AnalyticsLabel = "/PrinterControlContent/PinToStart";
                    break;
                // Any type not listed leaves ContentTypeString and AnalyticsLabel null.
                case ContentType.DataTransmissionOptin:
                    this.ContentTypeString = "DataTransmissionOptin";
                    this.AnalyticsLabel = "/PrinterControlContent/DataTransmissionOptin";
                    break;
            }
        }

        /// <summary>
        /// The setters are private, so these values can only be set from inside this class, which
        /// does so only in the constructor.
        /// </summary>
        public IExtensionCommand Command { get; private set; }
        public ContentType ContentType { get; private set; }
        public UserType userType { get; private set; }
        public string ContentTypeString { get; private set; }
        public string AnalyticsLabel { get; private set; }
    }
}
