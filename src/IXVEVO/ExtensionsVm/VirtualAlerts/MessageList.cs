/*
 * MessageList holds the array of messages found under the "messages" key. Each MessageInfo mixes
 * contract members (id, title, subtitle, thumbnail, and create and end date text) with
 * runtime-only properties such as ShellTitleBar, Parameter, the DateTime values and
 * PromoHtmlContent. Deserialization leaves those runtime-only properties at their defaults.
 * CreateDate and EndDate are not filled from the date strings here, so something else must set
 * them before the display strings are useful.
 */
namespace IXVEVO.ExtensionsVm.VirtualAlerts
{
    [System.Runtime.Serialization.DataContract]
    public class MessageList
    {
        [System.Runtime.Serialization.DataMember(Name = "messages")]
        public MessageInfo[] MessageInfoList { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class MessageInfo
    {
        public delegate void VirtualAlertsPromoRemoveEventHandler(object sender);

        public event VirtualAlertsPromoRemoveEventHandler RemoveButtonClickedEvent;

        public IXVEVO.ExtensionViewModels.CommonUi.IShellTitleBar ShellTitleBar { get; set; }

        public object Parameter { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "messageId")]
        public string MessageId { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "messageTitle")]
        public string Title { get; set; }
        
        [System.Runtime.Serialization.DataMember(Name = "messageSubtitle")]
        public string SubTitle { get; set; }
        
        [System.Runtime.Serialization.DataMember(Name = "messageThumbnailUrl")]
        public string Image { get; set; }

        [System.Runtime.Serialization.DataMember(Name = "createDateTime")]
        public string CreateDateFullStr { get; set; }

        public System.DateTime CreateDate { get; set; }
        /// <summary>
        /// Month, day and year are joined by hyphens with no zero padding and no culture settings.
        /// A default DateTime gives "1-1-1".
        /// </summary>
        public string CreateDateShortStr
        {
            get
            {
                return CreateDate.Month.ToString() + "-" + CreateDate.Day.ToString() + "-" + CreateDate.Year.ToString();
            }
        }

        [System.Runtime.Serialization.DataMember(Name = "toDate")]
        public string EndDateFullStr { get; set; }

        public System.DateTime EndDate { get; set; }
        /// <summary>
        /// The "d" short date pattern follows the current culture, so this string can differ in
        /// order and separator from CreateDateShortStr.
        /// </summary>
        public string EndDateStr
        {
            get
            {
                return EndDate.ToString("d");
            }
        }

        public string PromoHtmlContent { get; set; }

        /// <summary>
        /// This raises RemoveButtonClickedEvent with this message as the sender. It does nothing
        /// when no handler is attached.
        /// </summary>
        public void RemoveMessage()
        {
            if (RemoveButtonClickedEvent != null)
            {
                RemoveButtonClickedEvent(this);
            }
        }
    }
}
