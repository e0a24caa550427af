/*
 * Declares a resource lookup contract and an enumeration of resource module identifiers. An
 * implementation is set up through one of two Initialize overloads. It then answers string lookups
 * by id and image lookups as Uri values, and has a settable assets folder.
 */
using System;
using System.Reflection;
using IXVEVO.Jarvis.Logger;
using HPResourceInstance.Abstractions;

namespace HPResourceInstance.Abstractions
{
    public interface IResourceInstance
    {
        void Initialize(string module, Assembly moduleAssembly, string language = null);
        void Initialize(Assembly assembly, string relativePath, object caller);

        string GetString(string id);
        /// <summary>
        /// Get image Uri
        /// </summary>
        Uri GetImageUri(string imageName);

        string AssetsFolder
        {
            get; set;
        }
    }


    /// <summary>
    /// Members take implicit values counting up from None at zero, so default(ResourceModuleId) is
    /// None. Inserting a member shifts the numeric value of every member after it.
    /// </summary>
    public enum ResourceModuleId
    {
        None,

        PrinterControl,
        ActionCenter,
        ActivityCenter,
        CommonUi,
        CustomerFeedback,
        DevicePicker,
        GetPremiumSoftware,
        HelpAbout,
        HpConnected,
        InternalPrint,
        OobeSetup,
        OwsWebContent,
        Ews,
        NetworkInformation,
        PrinterInformation,
        PrinterSettings,
        Print,
        FilePicker,
        IppPrint,
        PrintQueueMgmt,
        ProductMaintenance,
        PsDr,
        RegionReset,
        Registration,
        ConnectAnywhere,
        ScanCapture,
        ShareTarget,
        SolutionFinder,
        Supplies,
        SupplyDetail,
        Support,
        UniversalFaxDriver,
        UsbToWireless,
        VirtualAlerts,
        DeviceStatus,

        Welcome,

        HelpContent,
        SmartTasks,
        SmartTasksAC,
        SoftFax,
        Personalize,
        JWebViews,
        CloudQueue,
        DefaultResientPreferenceRegion,
        FilePickerResourceModule,
        SoftFaxResources,
        PsDrSoftwareResource,
        PRINT_PHOTOS,
        CloudQueueResource,
        DevicepickerResourceModuleId,
        NetworkOfflineExtension,
        FileShareExtension,
        Scan,
        SettingsText,
        PrinterInfoText,
        CommonText,
		/// <summary>
		/// Default is the last member, so it holds the highest value rather than zero.
		/// </summary>
		Default
    }

}
