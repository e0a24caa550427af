namespace IXVEVO.ExtensionsVm.Conventions
{
    /// <summary>
    /// What a caller that sends files to the print page asks of the job: the colour mode and sides
    /// (IPP keywords), the copies, and the callback the page reports to, an Action&lt;bool&gt; given
    /// whether the files printed.
    /// </summary>
    public class CustomPrintArgs
    {
        public string Color { get; set; }

        public string Duplex { get; set; }

        public uint NoOfCopies { get; set; }

        public object PrintCallback { get; set; }
    }
}
