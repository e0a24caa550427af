// Stand-in for macOS Foundation: the root object. Work sent to the main thread goes through the main
// loop that NSApplication.Main runs. Key-value observing has no observers here, so the change notices
// do nothing unless the object overrides them.
using System;

namespace Foundation
{
    public class NSObject : IDisposable
    {
        public NSObject()
        {
        }

        public NSObject(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; protected set; }

        public NSObject Self => this;

        /// <summary>
        /// The text describing the object; here the same as ToString.
        /// </summary>
        public virtual string Description => ToString();

        public void InvokeOnMainThread(Action action)
        {
            AppKit.NSApplication.MainLoop.Send(action);
        }

        public void BeginInvokeOnMainThread(Action action)
        {
            AppKit.NSApplication.MainLoop.Post(action);
        }

        public void WillChangeValue(string forKey)
        {
        }

        public virtual void DidChangeValue(string forKey)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
