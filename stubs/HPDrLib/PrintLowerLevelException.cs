// Stand-in for the vendor's print driver library (IXVEVO.HPDrLib): a failure below the print page, in the driver.
using System;

namespace IXVEVO.HPDrLib
{
    public class PrintLowerLevelException : Exception
    {
    }
}
