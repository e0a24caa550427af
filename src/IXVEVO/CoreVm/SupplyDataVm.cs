using System;
using System.IO;
using System.Reflection;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;

namespace IXVEVO.CoreVm
{
	/// <summary>
	/// This represents the view-model for the supply information.
	/// </summary>
	public class SupplyDataVm : BindableBase
	{
		private SupplyStatusOutlineEnum _supplyOutline;
		private int _numRechargesAllowed;
		private bool _isPartOfTriColorSet;
		private bool _shouldShowInIncrementsOfTen;

		/// <summary>
		/// Supply information.
		/// </summary>
		public SupplyData Supply { get; private set; }

		/// <summary>
		/// Flag indicating whether this is a subscription Ink supply.
		/// </summary>
		public bool IsSubscription
		{
			get
			{
				return Supply.IsSubscription;
			}
		}

		/// <summary>
		/// Flag indicating if the supply is a tri-color supply.
		/// </summary>
		public bool IsTriColor
		{
			get
			{
				return Supply.IsTriColor;
			}
		}

		/// <summary>
		/// The supply code.
		/// </summary>
		public SupplyCodes SupplyCode
		{
			get
			{
				return Supply.SupplyCode;
			}
		}

		/// <summary>
		/// Supply color(s) in hex ( #ffff ) without a leading '#' and separated by commas (e.g. #0000ffff, #ffff00ff, ... )
		/// </summary>
		public string SupplyColor
		{
			get
			{
				return Supply.SupplyColor;
			}
		}

		/// <summary>
		/// The supply name.
		/// </summary>
		public string SupplyName
		{
			get
			{
				return Supply.SupplyName;
			}
		}

		/// <summary>
		/// The supply family name.
		/// </summary>
		public string SupplyFamilyName
		{
			get
			{
				return Supply.SupplyFamilyName;
			}
		}

		/// <summary>
		/// The supply name id for locale.
		/// </summary>
		public string SupplyId
		{
			get
			{
				return Supply.SupplyId;
			}
		}

		/// <summary>
		/// Whether the cartridge is installed.
		/// </summary>
		public string SupplyInstalled
		{
			get
			{
				return Supply.SupplyInstalled;
			}
		}

		/// <summary>
		/// The supply label.
		/// </summary>
		public string SupplyLabelCode
		{
			get
			{
                if(string.IsNullOrEmpty(Supply.SupplyLabelCode))
                {
					// A missing or empty label is shown as "U".
					return "U";
                }
                return Supply.SupplyLabelCode;
			}
		}

		/// <summary>
		/// The supply level.
		/// </summary>
		public int SupplyLevel
		{
			get
			{
				// The raw level passes through the rounding below. It is returned unchanged only
				// when ShouldShowInIncrementsOfTen is false.
				return ShowInIncrementsOfTen(Supply.SupplyLevel);
			}
		}

		/// <summary>
		/// The supply serial number.
		/// </summary>
		public string SupplySerialNumber
		{
			get
			{
				return Supply.SupplySerialNumber;
			}
		}

		/// <summary>
		/// The supply state.
		/// </summary>
		public StatusType SupplyState
		{
			get
			{
				return Supply.SupplyState;
			}
		}

		/// <summary>
		/// The supported supplies.
		/// </summary>
		public System.Collections.Generic.List<string> SupplySupportedList
		{
			get
			{
				return Supply.SupplySupportedList;
			}
		}

		/// <summary>
		/// The supply type.
		/// </summary>
		public string SupplyType
		{
			get
			{
				return Supply.SupplyType;
			}
		}

		/// <summary>
		/// Custom action information identifying the heal state of the
		/// supply and the actions that should be availabe to the user.
		/// </summary>
		public PendingConsumableActionData PendingActionData
		{
			get
			{
				return Supply.PendingActionData;
			}
		}

		/// <summary>
		/// The embedded asset for the symbol that should be shown on the MiniSupplyGaugeView
		/// </summary>
		public Stream WarningImage
		{
			get
			{
				var assembly = GetType().GetTypeInfo().Assembly;

				// States not listed here return null, and no symbol is shown. Each call opens a
				// new resource stream.
				switch (SupplyState)
				{
					case StatusType.consumableTooLowToUse:
						return assembly.GetManifestResourceStream("IXVEVO.CoreVm.Assets.notready.png");
					case StatusType.consumableMissing:
					case StatusType.consumableNearEnd_doNotUse:
					case StatusType.consumableAtLowThreshold:
					case StatusType.consumableNearEnd_unknownImpact:
					case StatusType.consumableUnknown:
					case StatusType.consumableWrongCartridgeTypeOrDamaged:
					case StatusType.consumableInvalidNonGenuineOem:
					case StatusType.consumableNearEnd:
					case StatusType.consumableUsedOrRefilled:
						return assembly.GetManifestResourceStream("IXVEVO.CoreVm.Assets.warning.png");
					case StatusType.consumableDefectiveReorder:
					case StatusType.consumableEmptyReorder:
						return assembly.GetManifestResourceStream("IXVEVO.CoreVm.Assets.error.png");
				}

				return null;
			}
		}

		/// <summary>
		/// The supply outline.
		/// </summary>
		public SupplyStatusOutlineEnum SupplyOutline
		{
			get { return _supplyOutline; }
			set
			{
				_supplyOutline = value;
				OnPropertyChanged("SupplyOutline");
			}
		}

		/// <summary>
		/// The number of times that the cartridge can be recharged.
		/// </summary>
		public int NumRechargesAllowed
		{
			get { return _numRechargesAllowed; }
			set
			{
				_numRechargesAllowed = value;
				OnPropertyChanged("NumRechargesAllowed");
			}
		}

		/// <summary>
		/// Whether the cartridge is part of a tri-color set of cartridges.
		/// In other words, if it is CMY.
		/// </summary>
		public bool IsPartOfTriColorSet
		{
			get { return _isPartOfTriColorSet; }
			set
			{
				_isPartOfTriColorSet = value;
				OnPropertyChanged("IsPartOfTriColorSet");
			}
		}

		public bool ShouldShowInIncrementsOfTen
		{
			get { return _shouldShowInIncrementsOfTen; }
			set
			{
				_shouldShowInIncrementsOfTen = value;
				OnPropertyChanged("ShouldShowInIncrementsOfTen");
			}
		}

		/// <summary>
		/// The view model constructor.
		/// </summary>
		/// <param name="supplyData">Supply information.</param>
		public SupplyDataVm(SupplyData supplyData)
		{
			if (supplyData == null)
				throw new ArgumentNullException("supplyData");
		    // Set before SetData so the first SupplyLevel notification already carries the rounded
		    // value.
		    ShouldShowInIncrementsOfTen = true;
			SetData(supplyData);
		}

		/// <summary>
		/// Rounds a level for display when the flag is on. 95 and above become 100, including
		/// values over 100. 90 to 94 become 90. 11 to 89 round up to the next ten: 11 becomes 20,
		/// 43 becomes 50, and 80 stays 80. 1 to 10 become 10. Zero and negative levels pass through
		/// unchanged, so an empty supply never shows as 10.
		/// </summary>
		public int ShowInIncrementsOfTen(int supplyLevel)
		{
			if (ShouldShowInIncrementsOfTen)
			{
				if (supplyLevel >= 95)
				{
					supplyLevel = 100;
				}
				else if (supplyLevel >= 90)
				{
					supplyLevel = 90;
				}
				else if (supplyLevel > 10)
				{
					supplyLevel = ((supplyLevel + 9) / 10) * 10;
				}
				else if (supplyLevel > 0 && supplyLevel <= 10)
				{
					supplyLevel = 10;
				}
				return supplyLevel;
			}
			return supplyLevel;
		}

		/// <summary>
		/// Sets the supply data into this model, firing the property changed events as needed.
		/// </summary>
		/// <param name="supplyData"></param>
		public void SetData(SupplyData supplyData)
		{
			if (supplyData == null)
			{
				return;
			}
			var old = Supply;
			Supply = supplyData;
			// This is a reference comparison. Passing the same instance again raises no events,
			// even if its fields were changed in place.
			if (Supply == old)
			{
				return;
			}
			// On the first call old is null, so every comparison is unequal and each event fires
			// once.
			if (Supply.IsSubscription != old?.IsSubscription)
			{
				OnPropertyChanged("IsSubscription");
			}
			if (Supply.IsTriColor != old?.IsTriColor)
			{
				OnPropertyChanged("IsTriColor");
			}
			if (Supply.SupplyCode != old?.SupplyCode)
			{
				OnPropertyChanged("SupplyCode");
			}
			if (Supply.SupplyColor != old?.SupplyColor)
			{
				OnPropertyChanged("SupplyColor");
			}
			if (Supply.SupplyName != old?.SupplyName)
			{
				OnPropertyChanged("SupplyName");
			}
			if (Supply.SupplyFamilyName != old?.SupplyFamilyName)
			{
				OnPropertyChanged("SupplyFamilyName");
			}
			if (Supply.SupplyId != old?.SupplyId)
			{
				OnPropertyChanged("SupplyId");
			}
			if (Supply.SupplyInstalled != old?.SupplyInstalled)
			{
				OnPropertyChanged("SupplyInstalled");
			}
			if (Supply.SupplyLabelCode != old?.SupplyLabelCode)
			{
				OnPropertyChanged("SupplyLabelCode");
			}
			if (Supply.SupplyLevel != old?.SupplyLevel)
			{
				OnPropertyChanged("SupplyLevel");
			}
			if (Supply.SupplySerialNumber != old?.SupplySerialNumber)
			{
				OnPropertyChanged("SupplySerialNumber");
			}
			if (Supply.SupplyState != old?.SupplyState)
			{
				OnPropertyChanged("SupplyState");
			}

			if (Supply.SupplyType != old?.SupplyType)
			{
				OnPropertyChanged("SupplyType");
			}
			if (Supply.PendingActionData != old?.PendingActionData)
			{
				OnPropertyChanged("PendingActionData");
			}
			// No event is raised when the new data has no recharge state, even if the old data had
			// one.
			if (Supply.RechargeStateData != null && Supply.RechargeStateData.NumRechargesAllowed != old?.RechargeStateData?.NumRechargesAllowed)
			{
				NumRechargesAllowed = Supply.RechargeStateData.NumRechargesAllowed;
			}
			// These two are raised on every change of instance. The list is not compared, and the
			// image is derived from SupplyState.
			OnPropertyChanged("SupplySupportedList");
			OnPropertyChanged("WarningImage");
		}
	}
}
