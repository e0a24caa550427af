// Stand-in for macOS ImageCaptureCore: what a device tells its delegate (session, readiness, errors,
// status); each does nothing unless overridden. It also takes the key-value notices an NSObject gets.
using System;
using Foundation;
using ObjCRuntime;

namespace ImageCaptureCore
{
    /// <summary>
    /// Every method here has an empty body, so calling base.DidRemoveDevice does nothing, unlike
    /// Xamarin.Mac, where that method is required and its base throws
    /// You_Should_Not_Call_base_In_This_Method.
    /// </summary>
    public class ICDeviceDelegate : NSObject
    {
        public virtual void CommitEditing(NSObject objDelegate, Selector didCommitSelector, IntPtr contextInfo)
        {
        }

        public virtual void DidChange(NSKeyValueChange changeKind, NSIndexSet indexes, NSString forKey)
        {
        }

        public virtual void DidChange(NSString forKey, NSKeyValueSetMutationKind mutationKind, NSSet objects)
        {
        }

        public virtual void DidRemoveDevice(ICDevice device)
        {
        }

        public virtual void DidOpenSession(ICDevice device, NSError error)
        {
        }

        public virtual void DidCloseSession(ICDevice device, NSError error)
        {
        }

        public virtual void DidBecomeReady(ICDevice device)
        {
        }

        public virtual void DidChangeName(ICDevice device)
        {
        }

        public virtual void DidEncounterError(ICDevice device, NSError error)
        {
        }

        public virtual void DidReceiveButtonPress(ICDevice device, NSString buttonType)
        {
        }

        public virtual void DidReceiveCustomNotification(ICDevice device, NSDictionary<NSString, NSObject> notification, NSData data)
        {
        }

        public virtual void DidReceiveStatusInformation(ICDevice device, NSDictionary<NSString, NSObject> status)
        {
        }
    }
}
