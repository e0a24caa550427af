/*
 * Carries two settable strings, the launch origin and the requested action.
 */
using System;

namespace IXVEVO.ExtensionsVm.ExtensionBase
{
    public interface IExtensionCommandEventArgs
    {
        string LaunchFrom { get; set; }
        string Action { get; set; }
    }
}
