namespace IXVEVO.ExtensionsVm.ActionCenter
{
    using System.Diagnostics.Contracts;
    using System.Collections.Generic;

    using IXVEVO.Jarvis.DeviceSvcs;
    using IXVEVO.Jarvis.DeviceSvcs.Definitions;

    /// <summary>
    ///     A collection of information gathered describing a job.
    /// </summary>
    public partial class IORefRec
    {
        #region Constants

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has an OK button.
        /// </summary>
        public const uint eOKBtn = 0x1;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Cancel button.
        /// </summary>
        public const uint eCancelBtn = 0x2;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the sidebar has a Close button.
        /// </summary>
        public const uint eCloseBtn = 0x4;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Send Ink Now button.
        /// </summary>
        public const uint eSendInkNowBtn = 0x8;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Shop for Supplies button.
        /// </summary>
        public const uint eShopForSuppliesBtn = 0x10;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Estimated InkLevels Button button.
        /// </summary>
        public const uint eEstInkLevelsBtn = 0x20;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Buy Now button.
        /// </summary>
        public const uint eBuyNowBtn = 0x40;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a No Thank you button its called skip for now 
        /// </summary>
        public const uint eNoThankYouBtn = 0x80;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Claim my reward button.
        /// </summary>
        public const uint eClaimMyRewardBtn = 0x100;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Help button.
        /// </summary>
        public const uint eHelpBtn = 0x200;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Yes button.
        /// </summary>
        public const uint eYesBtn = 0x400;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a No button.
        /// </summary>
        public const uint eNoBtn = 0x800;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Use Black Only button.
        /// </summary>
        public const uint eUseBlackOnlyBtn = 0x1000;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Use Color Only button.
        /// </summary>
        public const uint eUseColorOnlyBtn = 0x2000;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Continue button.
        /// </summary>
        public const uint eContinueBtn = 0x4000;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Align button.
        /// </summary>
        public const uint eAlignBtn = 0x8000;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a Get Supplies button.
        /// </summary>
        public const uint eGetSuppliesBtn = 0x10000;

        /// <summary>
        ///     The <see cref="IORefRec.buttons" /> value
        ///     if the job has a View Information button.
        /// </summary>
        public const uint eViewInformationBtn = 0x20000;

        #endregion

        #region Instance Properties

        /// <summary>
        ///     Gets or sets the unique ID assigned to this IORef or job.
        /// </summary>
        public uint ioRef;

        /// <summary>
        ///     Gets or sets a value indicating whether the information should be expanded.
        /// </summary>
        public bool expandedView;

        /// <summary>
        ///     Gets or sets a value indicating whether this job
        ///     has been turned to the read state.
        /// </summary>
        public bool hasBeenRead;

        /// <summary>
        ///     Gets or sets a value indicating whether this job's alert is for a tenant card
        /// </summary>
        public bool displayTenantText;

        /// <summary>
        ///     Gets or sets the alert identifier associated with this job.
        /// </summary>
        public ProductStatusAlertIDEnum alertID;

        /// <summary>
        ///     Gets or sets the severity associated with this job.
        /// </summary>
        public AlertSeverity severity;

        /// <summary>
        ///     Gets or sets the job's priority.
        /// </summary>
        public uint priority;

        /// <summary>
        ///     Gets or sets the text identifier of the title
        ///     that is to be used this job.
        /// </summary>
        public string titleTextResID;

        /// <summary>
        ///     Gets or sets a list of cartridges being effected.
        ///     they are identified in a resource that will
        ///     be looked up later.
        /// -1 indicating no devID defining a specific
        /// device family or family group like photo cartridges,
        /// color cartridges.
        /// Printer Cartridges or Print Heads when used
        /// will be specific to the device's supported
        /// consumable list.
        /// </summary>
        public string cartridgeListText;

        /// <summary>
        ///     Gets or sets the list of text identifiers to be
        ///     used when expanding this job.
        /// </summary>
        public List<ResRec> summaryTextResIDs;

        /// <summary>
        ///     Gets or sets the list of text identifiers to be
        ///     used when showing a the full text of this job.
        /// </summary>
        public List<ResRec> fullTextResIDs;

        /// <summary>
        ///     Gets or sets the list of text identifiers to be
        ///     used when showing a tenant alert.
        /// </summary>
        public List<ResRec> tenantTextResIDs;

        /// <summary>
        ///     Gets or sets the bitmap specifying which buttons
        ///     should be visible for this job.
        ///     The bits should be produced from applying
        ///     the buttons you want via the following bit fields
        ///     eOKButton | eCancelButton | eCloseButton |
        /// eSendInkNowButton | eShopForSuppliesButton | ...
        /// </summary>
        public uint buttons;

        #endregion

        #region Class Properties

        /// <summary>
        ///     Gets or sets the cross reference of alertIDs to actual AlertIDs.
        /// </summary>
        public static Dictionary<ProductStatusAlertIDEnum, IXVEVO.Jarvis.DeviceSvcs.Definitions.StatusType> CategoryXRef;

        /// <summary>
        ///     What to show if all carts supported would be displayed.
        /// </summary>
        private const string AllSupportedCartridges = "Black,Cyan,CyanMagentaYellow,Magenta,PhotoBlack,Yellow";

        /// <summary>
        ///     Gets the static list of IORef/Job data items.
        /// </summary>
        public static readonly IList<IORefRec> IORefData;

        #endregion

        #region Instance Methods

        /// <summary>
        ///     Reset the state of this object.
        /// </summary>
        public void Reset()
        {
            this.ioRef = 0;
            this.expandedView = false;
            this.hasBeenRead = false;
            this.displayTenantText = false;
            this.alertID = ProductStatusAlertIDEnum.None;
            this.severity = AlertSeverity.None;
            // A blank record takes the largest priority a uint can hold, so it cannot equal a
            // smaller priority value set on a table entry.
            this.priority = uint.MaxValue;
            // Empty strings rather than null let callers read these fields without a null check.
            this.titleTextResID = "";
            this.cartridgeListText = "";
            // Each reset creates new, empty lists, so the lists are never null and never shared
            // with the table after a reset.
            this.summaryTextResIDs = new List<ResRec>();
            this.tenantTextResIDs = new List<ResRec>();
            this.fullTextResIDs = new List<ResRec>();
            // Zero shows no buttons. Values are ORs of the single-bit e...Btn constants, so eOKBtn
            // | eCancelBtn gives 0x3. A new button constant needs the next unused bit, which is
            // 0x40000.
            this.buttons = 0;
        }

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public IORefRec()
        {
            // A record built this way holds the same defaults as one that has just been reset.
            this.Reset();
        }

        /// <summary>
        ///     Constructs a new object based on an IORef or Index, then populates
        ///     it from the static array.
        /// </summary>
        /// <param name="ioRefOrNegIndex">
        ///     If ioRefOrNegIndex is greater than zero it is the ioRef to find.
        ///     If ioRefOrNegIndex is less than or equal to zero, its absolute value is used as the index.
        /// </param>
        public IORefRec(int ioRefOrNegIndex)
        {
            var index = 0;
            if (ioRefOrNegIndex > 0)
            {
                // FindIndex returns -1 when no entry matches, and the range check below turns that
                // into an empty record.
                index = FindIndex(ioRefOrNegIndex);
            }
            else
            {
                // Zero and negative arguments are positions, so 0 is the first entry and -3 is the
                // fourth. Negating int.MinValue in an unchecked context stays negative, and the
                // range check below then rejects it.
                index = -ioRefOrNegIndex;
            }

            // Reset runs before the range check so that an identifier that is not found, or an
            // index outside the table, leaves a blank record with default values rather than a
            // half-filled one.
            this.Reset();
            if (index >= 0 && index < IORefData.Count)
            {
                // Every instance field is copied one by one. A field added to the class must be
                // added here and in Reset, or it keeps its default on records built from the
                // table.
                this.ioRef = IORefData[index].ioRef;
                this.alertID = IORefData[index].alertID;
                this.expandedView = IORefData[index].expandedView;
                this.hasBeenRead = IORefData[index].hasBeenRead;
                this.displayTenantText = IORefData[index].displayTenantText;
                this.severity = IORefData[index].severity;
                this.priority = IORefData[index].priority;
                this.titleTextResID = IORefData[index].titleTextResID;
                this.cartridgeListText = IORefData[index].cartridgeListText;
                // The three text lists are assigned by reference, so this record shares list
                // instances with its table entry. Adding to or removing from them here also
                // changes IORefData for every later lookup.
                this.summaryTextResIDs = IORefData[index].summaryTextResIDs;
                this.tenantTextResIDs = IORefData[index].tenantTextResIDs;
                this.fullTextResIDs = IORefData[index].fullTextResIDs;
                this.buttons = IORefData[index].buttons;
            }
        }

        #endregion

        #region Class Methods

        /// <summary>
        ///     For a status record that has unspecified category,
        ///     use its alertID to find a category.
        /// </summary>
        /// <param name="alertID">Not on record? Goto Unknown instead.</param>
        public static StatusType CategoryIDFromAlertID(ProductStatusAlertIDEnum alertID)
        {
            IXVEVO.Jarvis.DeviceSvcs.Definitions.StatusType category;
            // Any alertID with no entry in CategoryXRef maps to Unknown instead of throwing.
            if (!CategoryXRef.TryGetValue(alertID, out category))
            {
                category = IXVEVO.Jarvis.DeviceSvcs.Definitions.StatusType.Unknown;
            }

            return category;
        }

        /// <summary>
        ///     Locates an index into the static table of known jobs.
        /// </summary>
        /// <param name="ioRef">The job identifier to look for.</param>
        /// <returns>A static index into the table. Or -1 if not found.</returns>
        public static int FindIndex(int ioRef)
        {
            var ndx = 0;
            // This is a linear scan, so lookup cost grows with the table size.
            foreach (var ioRefRec in IORefData)
            {
                // The int argument and the uint field are both widened to long before comparing,
                // so a negative argument never matches. If two entries share an ioRef, the first
                // one in table order wins.
                if (ioRefRec.ioRef == ioRef)
                {
                    return ndx;
                }

                ndx += 1;
            }

            return -1;
        }

        /// <summary>
        ///     Generate a string from our enumeration for comparison to manually compiled list.
        /// </summary>
        /// <returns>The name without the prefixed eXXX_ part.</returns>
        public string AlertIDString()
        {
            var alert = this.alertID.ToString();
            // Only the first underscore counts, so a name like "eABC_Low_Ink" becomes "Low_Ink". A
            // name with no underscore, including the bare number that ToString gives for a value
            // not defined in the enum, is returned whole.
            var ndx = alert.IndexOf("_");
            if (ndx >= 0)
            {
                // chop off 'eXXX_' name prefix.
                alert = alert.Substring(ndx + 1);
            }

            return alert;
        }

        #endregion
    }
}
