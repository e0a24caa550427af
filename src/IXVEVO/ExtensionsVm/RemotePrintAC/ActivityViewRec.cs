/*
 * Wraps a single remote print job as a bindable view record for an activity list. It turns the
 * job's numeric status into an icon glyph, a colour name, an image stream, button flags and
 * localized title and body text. Static lookup tables are keyed first by status ID and then by
 * IconType, and every instance shares them. The constructor needs a fixed order: it attaches the
 * job, loads the images, stores the resource instance, and only then formats the date and text
 * strings. Changing StatusID or DisplayFlags re-raises change notifications for every derived
 * property through RefreshUI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using HPResourceInstance.Abstractions;

namespace IXVEVO.ExtensionsVm.RemotePrintAC
{
  /// <summary>
  /// Most job properties read through to RemoteJob on every access, so they reflect later changes
  /// to the job object. The text properties, by contrast, are snapshots that FormatTextStrings and
  /// FormatDateTimeStrings write.
  /// </summary>
  public class ActivityViewRec : BindableBase
  {
    // The possible status icons
    public enum IconType
    {
      eUndefined,
      eProcessing,
      eDone,
      eWarning,
      eError,
      eCanceled,
    }

    // Flags to indicate what buttons are enabled...
    public const uint eHasBeenRead = 0x00000001;
    public const uint eIsSelected = 0x00000002;
    public const uint eShowClearGlyph = 0x00000004;

    // cached i18n instance to use for language translation
    IResourceInstance _resourceInstance = null;

    // Actual display flags
    uint _displayFlags = 0;

    /// <summary>
    /// When this is null, the read-through getters return defaults: 0, an empty string or
    /// DateTime.MinValue.
    /// </summary>
    public IConnectedRemoteJob RemoteJob { get; set; }

    // XrefID
    public uint XrefID { get; set; }


    // StatusID
    public uint StatusID
    {
      get
      {
        if (RemoteJob == null)
          return 0;
        return RemoteJob.StatusID;
      }
      // A change rebuilds the status text and the Buttons mask, then re-raises every derived
      // property. Setting the value it already holds does nothing.
      set
      {
        if (value != RemoteJob.StatusID)
        {
          RemoteJob.StatusID = value;

          // Need to refresh our text status, because some of it
          // depends on our status - because we may have been updated
          // at a delayed pace...
          FormatTextStrings(); // recalculate dependent text strings

          // Update our buttons to match the new status
          if (StatusButtons.ContainsKey(value))
            Buttons = StatusButtons[value];

          // Refresh the UI if we belong to one
          RefreshUI();
        }
      }
    }
    public uint EntryID { get => (RemoteJob != null) ? RemoteJob.EntryID : 0; }
    public uint JobID { get => (RemoteJob != null) ? (uint)RemoteJob.JobID : 0; }
    public string JobName { get => (RemoteJob != null) ? RemoteJob.JobName : string.Empty; }
    public string Printer { get => (RemoteJob != null) ? RemoteJob.PrinterMakeModel : string.Empty; }
    public DateTime StartTime { get => (RemoteJob != null) ? RemoteJob.StartTime : DateTime.MinValue; }
    public DateTime EndTime { get => (RemoteJob != null) ? RemoteJob.EndTime : DateTime.MinValue; }
    public string DocumentName { get => (RemoteJob != null) ? RemoteJob.DocumentName : string.Empty; }
    /// <summary>
    /// Bitmask copied from StatusButtons whenever the status is set. Bit 1 means a cancel button
    /// and bit 2 means a clear button.
    /// </summary>
    public uint Buttons { get; set; }
    public uint Flags
    {
      get => (RemoteJob != null) ? RemoteJob.Flags : 0;
      // Writes through to RemoteJob. Only Flags is re-announced, not the other derived properties.
      set
      {
        if ((RemoteJob != null) && (value != RemoteJob.Flags))
        {
          RemoteJob.Flags = value;
          RaisePropertyChanged(() => Flags);
        }
      }
    }

    /// <summary>
    /// First stage of every status lookup. A status ID missing from this table yields no glyph, no
    /// image and a Black foreground.
    /// </summary>
    static Dictionary<uint, IconType> StatusIconMap = new Dictionary<uint, IconType>
      {
        { 30001, IconType.eUndefined}, // eRemotePrintNoActivity
        { 30002, IconType.eError},     // eRemotePrintError
        { 30003, IconType.eProcessing},// eRemotePrintProcessing
        { 30004, IconType.eDone},      // eRemotePrintSuccessful
        { 30005, IconType.eError},     // eRemotePrintFailed
        { 30006, IconType.eError},     // eRemotePrintInvalidFileType
        { 30007, IconType.eError},     // eRemotePrintInvalidFileSize
        { 30008, IconType.eError},     // eRemotePrintPasswordProtecte
        { 30009, IconType.eCanceled},  // eRemotePrintCancelRequest
      };

    /// <summary>
    /// Mapping between our status icon type and our icon stream.
    /// Typically this information is retrieved from the underlying assembly.
    /// </summary>
    static Dictionary<IconType, Stream> IconTypeStreams = new Dictionary<IconType, Stream>
    {
      { IconType.eUndefined, null},
      { IconType.eProcessing, null},
      { IconType.eDone, null},
      { IconType.eWarning, null},
      { IconType.eError, null},
      { IconType.eCanceled, null},
    };

    /// <summary>
    /// Mapping between our status icon type and our icon glyph.
    /// Typically this information is hardcoded for performance purposes.
    /// </summary>
    static Dictionary<IconType, string> StatusIconGlyphs = new Dictionary<IconType, string>
    {
      { IconType.eUndefined, "\uE855" },
      { IconType.eProcessing, "\uE85A" },
      { IconType.eDone, "\uE859" },
      { IconType.eWarning, "\uE85F" },
      { IconType.eError, "\uE858" },
      { IconType.eCanceled, "\uE858" },
    };

    /// <summary>
    /// Colour names for an unselected record, chosen by StatusIconForeground.
    /// </summary>
    static Dictionary<IconType, string> StatusIconForegrounds = new Dictionary<IconType, string>
    {
      { IconType.eUndefined, "Black" },
      { IconType.eProcessing, "HPBlue" },
      { IconType.eDone, "HPGreen" },
      { IconType.eWarning, "HPYellow" },
      { IconType.eError, "HPRed" },
      { IconType.eCanceled, "HPRed" },
    };

    /// <summary>
    /// Mapping between our status icon type and our icon stream.
    /// Typically this information is retrieved from the underlying assembly.
    /// </summary>
    public static Dictionary<IconType, Stream> StatusImageStreams = new Dictionary<IconType, Stream>
    {
      { IconType.eUndefined, null},
      { IconType.eProcessing, null},
      { IconType.eDone, null},
      { IconType.eWarning, null},
      { IconType.eError, null},
      { IconType.eCanceled, null},
    };

    /// <summary>
    /// Button masks per status. For example, 30003 (processing) maps to 1, so HasCancelBtn is true.
    /// 30004 maps to 2, so HasClearNotificationBtn is true. 30001 maps to 0, so there is no button.
    /// </summary>
    static Dictionary<uint, uint> StatusButtons = new Dictionary<uint, uint>
    {
      { 30001, 0 }, // eRemotePrintNoActivity
      { 30002, 2 },       // eRemotePrintError
      { 30003, 1 },       // eRemotePrintProcessing
      { 30004, 2 },       // eRemotePrintSuccessful
      { 30005, 2 },       // eRemotePrintFailed
      { 30006, 2 },       // eRemotePrintInvalidFileType
      { 30007, 2 },       // eRemotePrintInvalidFileSize
      { 30008, 2 },       // eRemotePrintPasswordProtecte
      { 30009, 2 },       // eRemotePrintCancelRequest
    };


    public Stream StatusImage
    {
      get
      {
        // Returns null when the status is unmapped or the image was never loaded. Every record
        // with the same icon type gets the same static Stream instance.
        Stream resultImage = null;

        // Map Status to StatusIcon
        if (StatusIconMap.ContainsKey(StatusID))
        {
          var statusIcon = StatusIconMap[StatusID];

          // Now fetch the streamed image...
          if (StatusImageStreams.ContainsKey(statusIcon))
            resultImage = StatusImageStreams[statusIcon];
        }

        return resultImage;
      }
    }
    /// <summary>
    /// These text setters go through SetProperty, which raises its own notification, so RefreshUI
    /// does not list them.
    /// </summary>
    string _titleText = string.Empty;
    public string TitleText { get => _titleText; set => SetProperty(ref _titleText, value); }

    string _fullTitleText = string.Empty;
    public string FullTitleText { get => _fullTitleText; set => SetProperty(ref _fullTitleText, value); }

    string _bodyText = string.Empty;
    public string BodyText { get => _bodyText; set => SetProperty(ref _bodyText, value); }

    string _dateTimeText = string.Empty;
    public string DateTimeText { get => _dateTimeText; set => SetProperty(ref _dateTimeText, value); }

    string _relativeDateTimeText = string.Empty;
    public string RelativeDateTimeText { get => _relativeDateTimeText; set => SetProperty(ref _relativeDateTimeText, value); }

    string _testDisplay = string.Empty;
    public string TestDisplay { get => _testDisplay; set => SetProperty(ref _testDisplay, value); }

    string _fullText = string.Empty;
    public string FullText { get => _fullText; set => SetProperty(ref _fullText, value); }

    public bool HasCancelBtn
    {
      get
      {
        // Tests bit 1 of the status's button mask. A status of 30003 gives mask 1, so the result
        // is true.
        var bRet = false;
        if (StatusButtons.ContainsKey(StatusID))
          bRet = BIT_SET(StatusButtons[StatusID], 1);
        return bRet;
      }
    }

    /// <summary>
    /// The clear glyph shows only when the record both offers a clear button and is selected.
    /// </summary>
    public bool HasClearNotificationGlyph { get => HasClearNotificationBtn && IsSelected; }

    public bool HasClearNotificationBtn
    {
      get
      {
        var bRet = false;
        // Tests bit 2 of the mask. A status of 30002 gives mask 2, so the result is true.
        if (StatusButtons.ContainsKey(StatusID))
          bRet = BIT_SET(StatusButtons[StatusID], 2);
        return bRet;
      }
    }

    public bool IsSelected { get => BIT_SET(DisplayFlags, eIsSelected); }

    public uint DisplayFlags
    {
      get => _displayFlags;
      set
      {
        // SetProperty reports whether the value changed. A real change refreshes everything, so
        // IsSelected, the glyph visibility and the icon colour follow the new flags.
        if (SetProperty(ref _displayFlags, value))
          RefreshUI();
      }
    }

    public string StatusIconForeground
    {
      get
      {
        var foreColor = "Black";
        // A selected record always uses White. Otherwise the status goes through StatusIconMap and
        // then StatusIconForegrounds, and falls back to Black.
        if (!BIT_SET(DisplayFlags, eIsSelected))
        {
          if (StatusIconMap.ContainsKey(StatusID))
          {
            var statusIcon = StatusIconMap[StatusID];

            // Now fetch the glyph information...
            if (StatusIconForegrounds.ContainsKey(statusIcon))
              foreColor = StatusIconForegrounds[statusIcon];
          }
        }
        else
          foreColor = "White";

        return foreColor;
      }
    }

    public string StatusIconGlyph
    {
      get
      {
        // Uses the same two-stage lookup as StatusImage. An unmapped status gives an empty glyph.
        var glyph = string.Empty;

        // Map Status to StatusIcon
        if (StatusIconMap.ContainsKey(StatusID))
        {
          var statusIcon = StatusIconMap[StatusID];

          // Now fetch the glyph information...
          if (StatusIconGlyphs.ContainsKey(statusIcon))
            glyph = StatusIconGlyphs[statusIcon];
        }

        return glyph;
      }
    }

    public override string ToString()
    {
      return EntryID.ToString() + ": " + TitleText;
    }

    /// <summary>
    /// Raises notifications for the read-through and computed properties, which have no setters of
    /// their own to announce changes.
    /// </summary>
    public void RefreshUI()
    {
      RaisePropertyChanged(() => EntryID);
      RaisePropertyChanged(() => StatusID);
      RaisePropertyChanged(() => JobID);
      RaisePropertyChanged(() => JobName);
      RaisePropertyChanged(() => Printer);
      RaisePropertyChanged(() => StartTime);
      RaisePropertyChanged(() => EndTime);
      RaisePropertyChanged(() => Buttons);
      RaisePropertyChanged(() => Flags);

      RaisePropertyChanged(() => IsSelected);
      RaisePropertyChanged(() => HasCancelBtn);
      RaisePropertyChanged(() => HasClearNotificationBtn);
      RaisePropertyChanged(() => HasClearNotificationGlyph);
      RaisePropertyChanged(() => StatusImage);
      RaisePropertyChanged(() => StatusIconGlyph);
      RaisePropertyChanged(() => StatusIconForeground);

      RaisePropertyChanged(() => TestDisplay);
      RaisePropertyChanged(() => DisplayFlags);
    }

    /// <summary>
    /// Replaces the job and re-announces all dependent properties. The text strings are not
    /// reformatted here.
    /// </summary>
    void Reset(IConnectedRemoteJob connectedRemoteJob)
    {
      RemoteJob = connectedRemoteJob;
      RefreshUI();
    }

    /// <summary>
    /// True only when every bit in Bit is also set in Mask. A Bit of 0 therefore always returns
    /// true.
    /// </summary>
    bool BIT_SET(uint Mask, uint Bit)
    {
      return (Mask & Bit) == Bit;
    }

    /// <summary>
    /// Fills the static maps once per process. A null helper skips both maps, including the one
    /// loaded from the assembly, so StatusImage returns null until a later call supplies a helper.
    /// </summary>
    public void InitImageObjects(ICommonUiHelper commonUiHelper)
    {
      // If we are not able to initialize through the commonUiHelper object,
      // we will fetch from the assembly when necessary...
      if (commonUiHelper == null)
        return;

      // Is our stream map initialized???  We only need to do this once,
      // because this map is a static...
      if (IconTypeStreams[IconType.eError] == null)
      {
        // Initialize our streams for Startup use...  We will populate the rest in when necessary...
        IconTypeStreams[IconType.eUndefined] = null;
        IconTypeStreams[IconType.eProcessing] = commonUiHelper.GetGraphicAsset(Asset.ProcessingIcon);
        IconTypeStreams[IconType.eDone] = commonUiHelper.GetGraphicAsset(Asset.GreenCheckIcon);
        IconTypeStreams[IconType.eWarning] = null;
        IconTypeStreams[IconType.eError] = commonUiHelper.GetGraphicAsset(Asset.NotificationError);
        IconTypeStreams[IconType.eCanceled] = commonUiHelper.GetGraphicAsset(Asset.NotificationError);
      }
      // The eError entry serves as the "already loaded" marker for the whole map.
      if (StatusImageStreams[IconType.eError] == null)
      {
        // The resources come from the assembly that defines this type. GetManifestResourceStream
        // returns null for a name that is not found.
        Assembly executingAssembly = GetType().GetTypeInfo().Assembly;
        StatusImageStreams[IconType.eUndefined] = executingAssembly.GetManifestResourceStream("ActivityCenterVm.Portable.Assets.printNull.png");
        StatusImageStreams[IconType.eProcessing] = executingAssembly.GetManifestResourceStream("ActivityCenterVm.Portable.Assets.printProcessing.png");
        StatusImageStreams[IconType.eDone] = executingAssembly.GetManifestResourceStream("ActivityCenterVm.Portable.Assets.printPrinted.png");
        StatusImageStreams[IconType.eWarning] = null;
        StatusImageStreams[IconType.eError] = executingAssembly.GetManifestResourceStream("ActivityCenterVm.Portable.Assets.printError.png");
        StatusImageStreams[IconType.eCanceled] = executingAssembly.GetManifestResourceStream("ActivityCenterVm.Portable.Assets.printError.png");
      }
    }

    public ActivityViewRec()
    {
      Reset(null);
    }

    /// <summary>
    /// The order matters. _resourceInstance must be assigned before formatting, because
    /// FormatTextStrings returns early without it. FormatDateTimeStrings must run first so that the
    /// processing and canceled cases can then blank DateTimeText.
    /// </summary>
    public ActivityViewRec(IConnectedRemoteJob connectedRemoteJob,
                           ICommonUiHelper commonUiHelper,
                           IResourceInstance resourceInstance)
    {
      Reset(connectedRemoteJob);
      InitImageObjects(commonUiHelper);

      _resourceInstance = resourceInstance;
      FormatDateTimeStrings();
      FormatTextStrings();

      // Update our buttons to match the new status
      if (StatusButtons.ContainsKey(StatusID))
        Buttons = StatusButtons[StatusID];
    }

    /// <summary>
    /// Ampersands are escaped first so that the entities added afterwards are not escaped twice.
    /// For example, "A&amp;B&lt;C" becomes "A&amp;amp;B&amp;lt;C". Null or empty input is returned
    /// unchanged.
    /// </summary>
    string SanitizeForXML(string input)
    {
      string output = input;

      if (!String.IsNullOrEmpty(output))
      {
        output = output.Replace("&", "&amp;");
        output = output.Replace(">", "&gt;");
        output = output.Replace("<", "&lt;");
        output = output.Replace("'", "&apos;");
        output = output.Replace("\"", "&quot;");
      }

      return output;
    }


    /// <summary>
    /// Fills TitleText and BodyText from localized resources chosen by status. Status IDs with no
    /// case leave the earlier text in place.
    /// </summary>
    void FormatTextStrings()
    {
      if ((RemoteJob == null) || (_resourceInstance == null))
        return;

      string fmt;
      // The document name is escaped once and reused as format argument 0 in every case.
      string strDocName = SanitizeForXML(RemoteJob.DocumentName);

      try
      {
        switch (RemoteJob.StatusID)
        {
          case 30001:
            TitleText = _resourceInstance.GetString("NoPrintActivityAvailable/Text");
            BodyText = _resourceInstance.GetString("SendFileToPrinter/Text");
            break;
          case 30002:
            TitleText = _resourceInstance.GetString("ErrorPrinting");
            fmt = _resourceInstance.GetString("ThereWasAnErrorPrinting");
            // Only the error case passes the printer model, as format argument 1.
            BodyText = string.Format(fmt, strDocName, SanitizeForXML(RemoteJob.PrinterMakeModel));
            break;
          case 30003:
            TitleText = _resourceInstance.GetString("PrintJobProcessing");
            fmt = _resourceInstance.GetString("FileBeingProcessed");
            BodyText = string.Format(fmt, strDocName);
            DateTimeText = string.Empty;  // Don't show a date/time next to a processing event...
            break;
          case 30004:
            TitleText = _resourceInstance.GetString("JobPrinted");
            fmt = _resourceInstance.GetString("FilePrintedSuccessfully");
            BodyText = string.Format(fmt, strDocName);
            break;
          case 30005:
            TitleText = _resourceInstance.GetString("StatusUnknown");
            fmt = _resourceInstance.GetString("StatusUnavailable");
            BodyText = string.Format(fmt, strDocName);
            break;
          case 30006:
            TitleText = _resourceInstance.GetString("ErrorPrinting");
            fmt = _resourceInstance.GetString("FileCannotPrintRemotely");
            BodyText = string.Format(fmt, strDocName);
            break;
          case 30007:
            TitleText = _resourceInstance.GetString("ErrorPrinting");
            fmt = _resourceInstance.GetString("FileExceedsRemotePrintingSize");
            BodyText = string.Format(fmt, strDocName);
            break;
          case 30008:
            TitleText = _resourceInstance.GetString("ErrorPrinting");
            fmt = _resourceInstance.GetString("FilePasswordProtected");
            BodyText = string.Format(fmt, strDocName);
            break;
          case 30009:
            TitleText = _resourceInstance.GetString("JobCanceled");
            fmt = _resourceInstance.GetString("PrintingCancelled");
            BodyText = string.Format(fmt, strDocName);
            DateTimeText = string.Empty;  // Don't show a date/time next to a canceled event...
            break;
        }
      }
      catch (Exception ex)
      {
        string e = ex.Message;
      }
    }

    /// <summary>
    /// Writes an absolute date and time string and, when resources are present, a relative label.
    /// </summary>
    void FormatDateTimeStrings()
    {
      if (RemoteJob == null)
        return;

      // First, we detail the day and time in string format...
      DateTimeText = RemoteJob.StartTime.ToString("D") + ", " + RemoteJob.StartTime.ToString("t");

      // Now, we create a string that details the relative date to today...
      if (_resourceInstance != null)
      {
        // The label depends on elapsed time, not on calendar days. diffDays truncates toward zero,
        // so 1.9 days gives 1 ("Yesterday") and 0.5 days gives 0 ("Today").
        TimeSpan diff = DateTime.Now - RemoteJob.StartTime;
        var diffDays = (int)diff.TotalDays;

        if (diff.TotalDays < 7)
        {
          var resKey = string.Empty;

          // For example, 3.4 days ago gives diffDays 3, so the start day's weekday name is used. A
          // start time in the future also gives a diff under 7 days and resolves to "Today".
          if (diffDays > 1)
          {
            resKey = RemoteJob.StartTime.DayOfWeek switch
            {
              DayOfWeek.Monday => "Monday",
              DayOfWeek.Tuesday => "Tuesday",
              DayOfWeek.Wednesday => "Wednesday",
              DayOfWeek.Thursday => "Thursday",
              DayOfWeek.Friday => "Friday",
              DayOfWeek.Sunday => "Sunday",
              _ => "Saturday"
            };
          }
          else
          {
            resKey = diffDays == 1 ? "Yesterday" : "Today";
          }

          RelativeDateTimeText = !string.IsNullOrEmpty(resKey) ? _resourceInstance.GetString(resKey) : string.Empty;
        }
        else
        {
          // At 7 or more days, the whole-day count fills the format. For example, 10.8 days gives
          // 10.
          var fmt = _resourceInstance.GetString("DaysAgoFmt");
          RelativeDateTimeText = string.Format(fmt, diffDays);
        }
      }
    }
  }
}
