/*
 * Maps device supply statuses and named UI assets to image or animation streams embedded as
 * manifest resources in the assembly. GetSupplyWarningAsset sorts a StatusType into a
 * missing-supply or a replace-supply warning through two private predicates, then fetches the
 * matching picture through GetGraphicAsset. Callers can also use GetGraphicAsset directly with any
 * Asset value. Separately, the constructor builds an ms-appx path to an Assets folder named after
 * the class's namespace and keeps it in a read-only field. No other state is shared, so the public
 * methods can be called in any order.
 */
using System;
using System.IO;
using System.Reflection;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.ExtensionViewModels.CommonUi {
    public class CommonUiHelper
         : ICommonUiHelper {
        /// <summary>
        /// Set once in the constructor and fixed for the life of the instance; holds the package
        /// URI of the Assets folder under the namespace-named folder.
        /// </summary>
        private readonly string _assetsPath;

        /// <summary>
        /// The namespace is read from the type's own metadata rather than written as a literal, so
        /// the path follows the class if its namespace changes.
        /// </summary>
        public CommonUiHelper() {
            var type = typeof(CommonUiHelper);
            string assemblyQualifiedName = type.AssemblyQualifiedName;
            string className = type.Name;
            // AssemblyQualifiedName starts with the namespace-qualified type name, so cutting just
            // before the first match of the short name, minus one for the dot, leaves only the
            // namespace. For example, "IXVEVO.ExtensionViewModels.CommonUi.CommonUiHelper, ..."
            // gives "IXVEVO.ExtensionViewModels.CommonUi". The type must sit in a namespace, or
            // the length becomes -1 and Substring throws.
            string locationPath = assemblyQualifiedName.Substring(0, assemblyQualifiedName.IndexOf(className, StringComparison.Ordinal) - 1);
            _assetsPath = "ms-appx:///"+ locationPath + @"/Assets";
        }

        /// <summary>
        /// The missing check runs first, so if a status were ever added to both lists the missing
        /// graphic would win. Any status in neither list yields null rather than a default image,
        /// so callers need a null check before using the stream.
        /// </summary>
        public Stream GetSupplyWarningAsset(StatusType state) {
            Stream result = null;
            if (ShouldShowMissing(state)) {
                result = GetGraphicAsset(Asset.SupplyMissing);
            }
            else if (ShouldShowReplace(state)) {
                result = GetGraphicAsset(Asset.SupplyReplace);
            }

            return result;
        }

        /// <summary>
        /// True only for the two replace statuses, low and critically low. For example,
        /// SUPPLY_REPLACELOW gives true, while SUPPLY_MISSING gives false here because
        /// ShouldShowMissing has already claimed it.
        /// </summary>
        private bool ShouldShowReplace(StatusType state) {
            var result = false;
            if (state == StatusType.SUPPLY_REPLACELOW ||
                state == StatusType.SUPPLY_REPLACECRITICALLY_LOW) {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Ten statuses share the missing graphic: missing, unknown or incompatible supplies, an
        /// open interlock, ink management, both marker-supply low levels, and missing or wrong
        /// pens. The marker-supply low levels fall here, not under ShouldShowReplace.
        /// </summary>
        private bool ShouldShowMissing(StatusType state) {
            var result = false;
            if (state == StatusType.SUPPLY_MISSING ||
                state == StatusType.SUPPLY_INKMANAGEMENT ||
                state == StatusType.SUPPLY_INTERLOCKOPEN ||
                state == StatusType.SUPPLY_MARKERSUPPLYLOW ||
                state == StatusType.SUPPLY_MARKERSUPPLYVERYLOW ||
                state == StatusType.SUPPLY_UNKNOWN ||
                state == StatusType.SUPPLY_INCOMPATIBLE ||
                state == StatusType.PEN_MISSING ||
                state == StatusType.PEN_BLACKINCORRECT ||
                state == StatusType.PEN_COLORINCORRECT) {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// The assembly comes from GetType(), the runtime type, so an instance of a subclass
        /// defined in another assembly would search that assembly's resources instead. Each Asset
        /// maps to one fixed manifest name built from the default namespace plus the folder path
        /// joined with dots, with spaces in file names kept. Renaming or moving an embedded file
        /// breaks the match silently, because GetManifestResourceStream returns null for a name it
        /// cannot find.
        /// </summary>
        public Stream GetGraphicAsset(Asset asset) {
            var myAssembly = GetType().GetTypeInfo().Assembly;

            switch (asset) {
                case Asset.SupplyMissing:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Supplies.supply missing.png");
                case Asset.SupplyReplace:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Supplies.supply replace.png");
                case Asset.SuppliesUnknown:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Supplies.supply unknown.png");
                case Asset.ShoppingCart:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.shopping cart.png");
                case Asset.ShoppingCartWhite:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.shopping cart white.png");
                case Asset.InstantInk:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Supplies.instant ink.png");
                case Asset.Browser:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.browser_icon.png");
                case Asset.Supplies:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.supplies.png");
                case Asset.SuppliesWhite:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.supplies white.png");
                case Asset.ProcessingIcon:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.processingIcon.png");
                case Asset.GreenCheckIcon:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.greenCheckIcon.png");
                case Asset.NotificationError:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Notifications.error.png");
                case Asset.NotificationWarning:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Notifications.warning.png");
                case Asset.NotificationInfo:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Notifications.info.png");
                case Asset.NotificationOffer:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.Notifications.offer.png");
                case Asset.FrontPanel:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.FrontPanel.png");
                case Asset.NoFrontPanel:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.NoFrontPanel.png");
                case Asset.Laser:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.Laser.png");
                case Asset.Recoverable:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.Recoverable.png");
                case Asset.NonRecoverable:
                    return
                        myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.NonRecoverable.png");
                case Asset.Sticker:
                    // Sticker is the only JPEG entry, so its name must keep the .jpg extension to
                    // match the embedded file.
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.PrinterSticker.jpg");
                case Asset.Lock:
                    return myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.lock.png");
                case Asset.EssentialLifestyle:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.essential_lifestyle.png");
                case Asset.LowEndLaserDocument:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.lowend_laser_document_downarrow.png");
                case Asset.LowEndLaserDownArrow:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.lowend_laser_downarrow.png");
                case Asset.ProductiveLanguage:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.productive_language_set.png");
                case Asset.SuperLowEndLaser:
                    return
                        myAssembly.GetManifestResourceStream("CommonUi.Portable.Assets.DeviceAuth.super_low_end_laser.png");
                // The Animation values return JSON files that share base names and a folder with
                // the DeviceAuth PNG entries above, pairing each of those still pictures with an
                // animation stream.
                case Asset.AnimationEssentialLifestyle:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.essential_lifestyle.json");
                case Asset.AnimationLowEndLaserDocument:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.lowend_laser_document_downarrow.json");
                case Asset.AnimationLowEndLaserDownArrow:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.lowend_laser_downarrow.json");
                case Asset.AnimationProductiveLanguage:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.productive_language_set.json");
                case Asset.AnimationSuperLowEndLaser:
                    return
                        myAssembly.GetManifestResourceStream(
                            "CommonUi.Portable.Assets.DeviceAuth.super_low_end_laser.json");
            }

            // Reached for any Asset value without a case, including enum members not yet mapped,
            // so the caller gets null just as it would for a missing resource.
            return null;
        }
    }
}
