/*
 * Print settings: the number of copies, plus color and duplex, which stay null when unset.
 */
namespace IXVEVO.SmartTasks
{
    public class PrintConfig
    {
        public int NumberOfCopies { get; set; }

        public PrintConfigColor? Color { get; set; }

        public PrintConfigPrintDuplex? PrintDuplex { get; set; }
    }
}
