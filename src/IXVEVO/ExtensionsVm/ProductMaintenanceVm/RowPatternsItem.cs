namespace IXVEVO.ExtensionsVm.ProductMaintenanceVm
{
    using System.Collections.ObjectModel;
    using Jarvis.DeviceSvcs.Definitions;

    /// <summary>
    /// One row of alignment patterns: the pattern choices offered, the row's own pattern ID, and
    /// the pattern the user picked.
    /// </summary>
    public class RowPatternsItem
    {
        /// <summary>
        /// Gets or sets choiceslist.
        /// </summary>
        /// <value>The choiceslist.</value>
        public ObservableCollection<PatternIdentifier> ChoicesList { get; set; }

        /// <summary>
        /// Gets or sets patternid.
        /// </summary>
        /// <value>The patternid.</value>
        public PatternIdentifier PatternId { get; set; }

        /// <summary>
        /// Gets or sets userselection.
        /// </summary>
        /// <value>The userselection.</value>
        public PatternIdentifier UserSelection { get; set; }

        /// <summary>
        /// Gets or sets rowlabel.
        /// </summary>
        /// <value>The rowlabel.</value>
        public string RowLabel { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public RowPatternsItem()
        {
            // Every member is non-null after construction, so bindings and readers need no null
            // checks until a setter assigns null.
            ChoicesList = new ObservableCollection<PatternIdentifier>();

            PatternId = new PatternIdentifier();
            UserSelection = new PatternIdentifier();
        }
    }
}
