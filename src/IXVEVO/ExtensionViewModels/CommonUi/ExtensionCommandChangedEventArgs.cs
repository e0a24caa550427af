/*
 * Event data carrying an ExtensionCommandEventKind, fixed at construction because its setter is
 * private.
 */
using System;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class ExtensionCommandChangedEventArgs : EventArgs
    {
        public ExtensionCommandChangedEventArgs(ExtensionCommandEventKind kind)
        {
            Kind = kind;
        }

        public ExtensionCommandEventKind Kind { get; private set; }
    }
}
