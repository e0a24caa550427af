/*
 * A basic IExtensionCommand that stores its key and property dictionary and starts with empty
 * resource ids, no image, PageId.None and the active state; callers raise its two events through
 * the Invoke methods.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Jarvis.Logger;
using IXVEVO.ExtensionViewModels.CommonUi;

namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    public class GenericCommand : IExtensionCommand
    {
        private readonly IDictionary<string, string> _commandProperties;

        public GenericCommand(string commandKey, IDictionary<string, string> cmdProperties)
        {
            if (string.IsNullOrEmpty(commandKey))
            {
                throw new ArgumentNullException("commandKey");
            }            
            KeyName = commandKey;
            // Stores the caller's dictionary reference, which may be null;
            // CommandPropertiesDictionary returns that same reference.
            _commandProperties = cmdProperties;
            DisplayNameResId = string.Empty;
            DescriptionResId = string.Empty;
            ImageResourceUri = null;
            CommandPageType = PageId.None;
            SecondaryWindowTitle = null;
            IsActive = true;               

            // Falls back to an empty string when the dictionary is null or has no "AnalyticsLabel"
            // key.
            AnalyticsLabel = (_commandProperties == null || !_commandProperties.ContainsKey("AnalyticsLabel")) ?
                string.Empty : _commandProperties["AnalyticsLabel"];
        }        

        #region IExtensionCommand
        public string KeyName { get; protected set; }
        public string AnalyticsLabel { get; set; }
        public string DisplayNameResId { get; set; }
        public string DescriptionResId { get; set; }
        public bool IsActive { get; set; }
        public IDictionary<string, string> CommandPropertiesDictionary { get { return _commandProperties; } }
        public Uri ImageResourceUri { get; set; }
        public PageId CommandPageType { get; set; }
        public string SecondaryWindowTitle { get; set; }        

        public event ExecuteCallback ExecuteCallbackEvent;
        public void InvokeExecuteCallBackEvent(EventArgs args)
        {
            ExecuteCallbackEvent?.Invoke(this, args);
        }

        public event ExtensionCommandChangedEventHandler ExtensionCommandChangedEvent;
        public void InvokeExtensionCommandChangedEvent(ExtensionCommandChangedEventArgs args)
        {
            ExtensionCommandChangedEvent?.Invoke(this, args);
        }        
        #endregion
    }
}
