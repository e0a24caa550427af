/*
 * Turns a device product alert into a numeric reference used to look up help content for that
 * alert. GetAlertIORef first uses the number carried in the alert's string identifier. Only when
 * that yields zero on a toner device does it fall back to the static LaserXRef table. It then
 * adjusts the table's base number by the alert's consumable type, jam location or door location.
 * The table is the only shared state, and the shown code only reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.Jarvis.DeviceSvcs;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Storage;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.DevSettings;


namespace IXVEVO.ActionCenterVm.DataStructures
{
	/// <summary>
	/// IO ref utils.
	/// </summary>
	public class IORefUtils
	{
		/// <summary>
		/// Base reference for each alert kind, used only as the fallback and as the starting value
		/// that GetAlertIORef offsets or replaces. Kinds missing here never get a fallback, so they
		/// return 0 when the alert's own identifier is not numeric. The initializer adds entries
		/// one by one, so a duplicate key would throw when the type is first used.
		/// </summary>
		private static Dictionary<ProductStatusAlertIDEnum, UInt32> LaserXRef =
			new Dictionary<ProductStatusAlertIDEnum, UInt32>()
		{
			{ ProductStatusAlertIDEnum.CleanEngineFuser, 75000},
			{ ProductStatusAlertIDEnum.CleanEngineLSU, 75005},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeConsumableEmpty, 75010},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeWithHighVoltagePT, 75015},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeWithIncompletePaperExit, 75020},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeWithManualFeedPaperJam, 75025},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeWithMediaChange, 75030},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeWithPaperJam, 75035},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeWithTonerDispenseJam, 75040},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeDeveloperReservoirEmpty, 75045},
			{ ProductStatusAlertIDEnum.CartridgeMalfunction, 75195},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeRetryMotorHomingTimeOut, 75050},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeDCMotorHomingTimeOut, 75055},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeDCMotorControlEncoder, 75060},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeDeveloperReservoirFull, 75065},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeHotLongMode1, 75070},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeLowAmbient, 75075},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeTonerSoftwareCollision, 75080},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeTonerInvalidPrintModeTonerClearSpot, 75085},
			{ ProductStatusAlertIDEnum.CreateSpaceForPaper, 75095},
			{ ProductStatusAlertIDEnum.ReplaceCartridgeTonerInvalidPrintModeMoistureCleanSpot, 75090},
			{ ProductStatusAlertIDEnum.PaperJamInternalPosition1A, 75100},
			{ ProductStatusAlertIDEnum.PaperJamInternalPosition1B, 75105},
			{ ProductStatusAlertIDEnum.PullPaperOut, 75110},
			{ ProductStatusAlertIDEnum.DisplayDisabled, 75115},
			{ ProductStatusAlertIDEnum.CertificateError, 75120},
			{ ProductStatusAlertIDEnum.ReplaceCartridge, 75125},
			{ ProductStatusAlertIDEnum.PartialPaperDrawer, 75130},
			{ ProductStatusAlertIDEnum.JunkPaper, 75135},
			{ ProductStatusAlertIDEnum.RemoveJam, 75140},
			{ ProductStatusAlertIDEnum.UseSimplex, 75145},
			{ ProductStatusAlertIDEnum.ReinstallCartridge, 75150},
			{ ProductStatusAlertIDEnum.UnrecommendedConsumable, 75155},
			{ ProductStatusAlertIDEnum.ReinstallItemXInLocationY, 75160},
			{ ProductStatusAlertIDEnum.CorrectPaperSize, 75165},
			{ ProductStatusAlertIDEnum.CartridgeIsPartiallyLocked, 75170},
			{ ProductStatusAlertIDEnum.InstallLegacyNonHPOCartridge, 75175},
			{ ProductStatusAlertIDEnum.CartridgeIsLocked, 75180},
			{ ProductStatusAlertIDEnum.PaperJam, 75185},
			{ ProductStatusAlertIDEnum.ConsumableOut, 75190},
			{ ProductStatusAlertIDEnum.ConsumableLow, 75200},

			// FULL Emulation Supply Allerts
			{ProductStatusAlertIDEnum.SetupHP_K550SeriesRemoveShippingtape, 85002},
			{ProductStatusAlertIDEnum.PgGeneralLaserStationWasteConsumableunexpectedlyremoved , 85008},
 			{ProductStatusAlertIDEnum.FuserMissingUnknownState , 85009},
			{ProductStatusAlertIDEnum.FuserMalfunctionSeeManualForInstructions , 85011},
			{ProductStatusAlertIDEnum.FuserXIncorrectlyInstalled , 85012},
			{ProductStatusAlertIDEnum.PgGeneralLaserStationFuserFoulingOilServiceRequired , 85013},
			{ProductStatusAlertIDEnum.TransferKitFailureSeeManualForInstructions , 85018},
			{ProductStatusAlertIDEnum.OPCLowLifeToUpdatePositionInformation , 85019},
		};

		/// <summary>
		/// Gets the alert IORef.
		/// There is a mapping in VM that maps a product alert to an IO ref number which the app uses to fetch a SmartApp ,
		/// instance from IO Home.  These IO refs link to help files about the alert.
		/// </summary>
		/// <returns>The alert IO ref.</returns>
		/// <param name="alert">Device alert object.</param>
		/// <param name="device">Device data contract.</param>
		public static UInt32 GetAlertIORef(ProductAlert alert, SmartAppDeviceDataContract device)
		{
			// Zero means no reference. UInt32.TryParse writes 0 to the out value when StringId is
			// null, empty, non-numeric, negative or above UInt32.MaxValue, so all of those fall
			// through to the table lookup below. For example, "12345" gives 12345.
			UInt32 iORef = 0;
			UInt32.TryParse(alert.StringId, out iORef);
			// For an ink-tank device whose ConsumableOut alert is about the WAI consumable type,
			// the parsed identifier is discarded, and the result stays 0 unless the toner branch
			// below also applies. The null-conditional makes a null device skip this check instead
			// of throwing.
			if ((device?.SupplyType == "inkTank") && (alert.ProductStatusAlertId == ProductStatusAlertIDEnum.ConsumableOut) && (alert.ProductAlertDetails.AlertDetailsConsumableType == AlertDetailsConsumableTypeEnum.WAI))
			{
				iORef = 0;
			}
			// The fallback runs only when the alert gave no usable number, the device is present
			// and reports toner, and the alert kind has a table entry. ContainsKey guards the
			// indexer on the next line, which would otherwise throw KeyNotFoundException.
			if ((iORef == 0) && device != null && device.IsTonerDevice && LaserXRef.ContainsKey(alert.ProductStatusAlertId))
			{
				iORef = LaserXRef[alert.ProductStatusAlertId];
				AlertDetailsConsumableTypeEnum consumableType;
				switch (alert.ProductStatusAlertId)
				{
					// These assignments repeat the values already taken from the table.
					// CorrectPaperSize is the one case where the table value 75165 is replaced,
					// here by 85017.
					case ProductStatusAlertIDEnum.SetupHP_K550SeriesRemoveShippingtape:
						iORef = 85002;
						break;
					case ProductStatusAlertIDEnum.PgGeneralLaserStationWasteConsumableunexpectedlyremoved:
						iORef = 85008;
						break;
					case ProductStatusAlertIDEnum.FuserMissingUnknownState:
						iORef = 85009;
						break;
					case ProductStatusAlertIDEnum.FuserMalfunctionSeeManualForInstructions:
						iORef = 85011;
						break;
					case ProductStatusAlertIDEnum.FuserXIncorrectlyInstalled:
						iORef = 85012;
						break;
					case ProductStatusAlertIDEnum.PgGeneralLaserStationFuserFoulingOilServiceRequired:
						iORef = 85013;
						break;
					case ProductStatusAlertIDEnum.CorrectPaperSize:
						iORef = 85017;
						break;
					case ProductStatusAlertIDEnum.TransferKitFailureSeeManualForInstructions:
						iORef = 85018;
						break;
					case ProductStatusAlertIDEnum.OPCLowLifeToUpdatePositionInformation:
						iORef = 85019;
						break;
					case ProductStatusAlertIDEnum.CleanEngineFuser:
					case ProductStatusAlertIDEnum.ReplaceCartridgeConsumableEmpty:
					case ProductStatusAlertIDEnum.ReplaceCartridgeWithHighVoltagePT:
					case ProductStatusAlertIDEnum.ReplaceCartridgeWithIncompletePaperExit:
					case ProductStatusAlertIDEnum.ReplaceCartridgeWithMediaChange:
					case ProductStatusAlertIDEnum.ReplaceCartridgeWithPaperJam:
					case ProductStatusAlertIDEnum.ReplaceCartridgeWithTonerDispenseJam:
					case ProductStatusAlertIDEnum.CreateSpaceForPaper:
					case ProductStatusAlertIDEnum.PaperJamInternalPosition1B:
					case ProductStatusAlertIDEnum.JunkPaper:
					case ProductStatusAlertIDEnum.CartridgeIsLocked:
					case ProductStatusAlertIDEnum.ConsumableOut:
						// ProductAlertDetails must be non-null for the kinds grouped here.
						// PrintCollectionUnit adds 1 to the base, so ReplaceCartridgeWithPaperJam
						// goes from 75035 to 75036. Cartridge swaps the base for a fixed number,
						// and any other consumable type keeps the table value.
						consumableType = alert.ProductAlertDetails.AlertDetailsConsumableType;
						switch (consumableType)
						{
							case AlertDetailsConsumableTypeEnum.PrintCollectionUnit:
								iORef = iORef + 1;
								break;
							case AlertDetailsConsumableTypeEnum.Cartridge:
								// The cartridge numbers replace the base rather than offset it;
								// for example, ConsumableOut goes from 75190 to 85007.
								// CleanEngineFuser, PaperJamInternalPosition1B and
								// CartridgeIsLocked hit the default case here and keep their table
								// values.
								switch (alert.ProductStatusAlertId)
								{
									case ProductStatusAlertIDEnum.ReplaceCartridgeWithHighVoltagePT:
										iORef = 85003;
										break;
									case ProductStatusAlertIDEnum.CreateSpaceForPaper:
										iORef = 85004;
										break;
									case ProductStatusAlertIDEnum.ReplaceCartridgeWithMediaChange:
										iORef = 85005;
										break;
									case ProductStatusAlertIDEnum.ReplaceCartridgeWithTonerDispenseJam:
										iORef = 85006;
										break;
									case ProductStatusAlertIDEnum.ConsumableOut:
										iORef = 85007;
										break;
									case ProductStatusAlertIDEnum.ReplaceCartridgeWithPaperJam:
										iORef = 85010;
										break;
									case ProductStatusAlertIDEnum.ReplaceCartridgeConsumableEmpty:
										iORef = 85014;
										break;
									case ProductStatusAlertIDEnum.ReplaceCartridgeWithIncompletePaperExit:
										iORef = 85015;
										break;
									case ProductStatusAlertIDEnum.JunkPaper:
										iORef = 85016;
										break;

									default:
										break;
								}
								break;
							default:
								break;
						}
						break;
					case ProductStatusAlertIDEnum.ReplaceCartridgeDeveloperReservoirFull:
						// Offset by jam location: 75065 becomes 75066 for DuplexTrack, 75067 for
						// DuplexTransferSection and 75068 for PrinterBackFromConnector. Any other
						// location keeps 75065.
						switch (alert.ProductAlertDetails.AlertDetailsJamLocationType)
						{
							case AlertDetailsJamLocationEnum.DuplexTrack:
								iORef = iORef + 1;
								break;
							case AlertDetailsJamLocationEnum.DuplexTransferSection:
								iORef = iORef + 2;
								break;
							case AlertDetailsJamLocationEnum.PrinterBackFromConnector:
								iORef = iORef + 3;
								break;
						}
						break;
					case ProductStatusAlertIDEnum.ReplaceCartridgeWithManualFeedPaperJam:
						// Only DuplexDoor changes the result, from 75025 to 75026. Any other door
						// location keeps the base.
						switch (alert.ProductAlertDetails.AlertDetailsDoorCoverLocationType)
						{
							case AlertDetailsDoorCoverLocationEnum.DuplexDoor:
								iORef = iORef + 1;
								break;
						}
						break;
					case ProductStatusAlertIDEnum.CartridgeIsPartiallyLocked:
						// ManualFeed turns 75170 into 75171 and BehindTonerCollectionDoor into
						// 75172. Other locations keep 75170.
						switch (alert.ProductAlertDetails.AlertDetailsJamLocationType)
						{
							case AlertDetailsJamLocationEnum.ManualFeed:
								iORef = iORef + 1;
								break;
							case AlertDetailsJamLocationEnum.BehindTonerCollectionDoor:
								iORef = iORef + 2;
								break;
						}
						break;
					// Table kinds not listed in this switch return their table value unchanged;
					// for example, PaperJam gives 75185.
					default:
						break;
				}
			}
			// The result is 0 when neither the alert identifier nor the toner table produced a
			// reference.
			return iORef;
		}
	}
}
