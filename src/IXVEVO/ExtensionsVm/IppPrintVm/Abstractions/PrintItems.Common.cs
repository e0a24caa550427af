/*
 * Enumerates printing options whose numbers are explicit. Orientation and print quality are
 * unsigned values starting at 3, job types run 0 to 2, and private pickup modes start at Invalid =
 * -1.
 */
using System;
using System.Runtime.Serialization;

using IXVEVO.Jarvis.DeviceSvcs;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    /// <summary>
    /// These explicit numbers are what the members convert to as integers. Changing 3 or 4 changes
    /// what any numeric use of them sees.
    /// </summary>
    [DataContract]
    public enum OrientationSupported : UInt32
    {
        Portrait = 3,
        LandScape = 4
    }

    [DataContract]
    public enum PrintQualitySupported : UInt32
    {
        Draft = 3,
        Normal = 4,
        High = 5
    }

    [DataContract]
    public enum PrintingJobType
    {
        Unknown = 0,
        Photo = 1,
        Document = 2
    }

    public enum IppPrintJobType
    {
        Unknown = 0,
        Image = 1,
        PDF = 2,
        PCL = 3
    }

    public enum PrivatePickupMode
    {
        Invalid = -1,
        Off = 0,
        On = 1,
        Required = 2,
        releaseWhenPrivateMode = 3,
        releaseWhenLocalAuthentication = 4,
        printWhenPrivateMode = 5
    }
}
