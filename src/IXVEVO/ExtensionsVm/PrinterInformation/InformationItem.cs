using System;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.PrinterInformation
{
    /// <summary>
    /// One row of the printer information list: a label and its value, and what clicking the row
    /// does (null for a row that only shows).
    /// </summary>
    public class InformationItem
    {
        public string Id { get; set; }

        public string Label { get; set; }

        public string InfoValue { get; set; }

        public Func<InformationItem, Task> ItemAction { get; set; }

        /// <summary>
        /// False for the first row of a column.
        /// </summary>
        public bool SeparatorVisibility { get; set; }
    }
}
