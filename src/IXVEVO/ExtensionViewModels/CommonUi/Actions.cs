/*
 * Declares the delegate types that IExtensionCommand uses for its execute and change events, and
 * the kinds of change event.
 */
using System;


namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public delegate void ExecuteCallback(object sender, EventArgs e);

    public delegate void ExtensionCommandChangedEventHandler(object sender, ExtensionCommandChangedEventArgs e);

    public enum ExtensionCommandEventKind
    {
        /// <summary>
        /// Undefined is 0, the value an unset field of this enum holds.
        /// </summary>
        Undefined = 0,
        IsActiveStateChanged  ,
        ActiveCommandRequest
    }
}
