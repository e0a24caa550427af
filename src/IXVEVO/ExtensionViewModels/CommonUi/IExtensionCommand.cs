/*
 * Describes a command an extension exposes, including its key, its name and description resource
 * ids, its target page and its properties. Each event is paired with an Invoke method, because C#
 * lets only the declaring class raise an event directly.
 */
using System;
using System.Collections.Generic;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public interface IExtensionCommand
    {
        string KeyName { get; }
        string AnalyticsLabel { get; set; }
        string DescriptionResId { get; }
        string DisplayNameResId { get; }
        bool IsActive { get; set; }
        Uri ImageResourceUri { get; }
        PageId CommandPageType { get; }
        string SecondaryWindowTitle { get; }
        IDictionary<string, string> CommandPropertiesDictionary { get; }
        event ExecuteCallback ExecuteCallbackEvent;
        void InvokeExecuteCallBackEvent(EventArgs args);
        event ExtensionCommandChangedEventHandler ExtensionCommandChangedEvent;
        void InvokeExtensionCommandChangedEvent(ExtensionCommandChangedEventArgs args);
    }
}
