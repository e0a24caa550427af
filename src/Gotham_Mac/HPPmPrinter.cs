using System.Runtime.Serialization;
using PrintCore;

namespace Gotham_Mac
{
    /// <summary>
    /// The three members are the whole serialised form, so renaming one changes what is stored.
    /// </summary>
    [DataContract]
    public class HPPmPrinter
    {
        public HPPmPrinter()
        {
        }

        public HPPmPrinter(PMPrinter printer)
        {
            Name = printer.Name ?? string.Empty;

            if (printer.DeviceUrl != null && !(string.IsNullOrEmpty(printer.DeviceUrl.AbsoluteString)))
            {
                // The URL is upper-cased so values can be compared without caring about case.
                DeviceUrl = printer.DeviceUrl.AbsoluteString.ToUpper();
            }
            else
            {
                // Null or empty source values become empty strings, so none of the three
                // properties is null after this constructor.
                DeviceUrl = string.Empty;
            }

            MakeAndModel = printer.MakeAndModel ?? string.Empty;
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string DeviceUrl { get; set; }

        [DataMember]
        public string MakeAndModel { get; set; }
    }
}
