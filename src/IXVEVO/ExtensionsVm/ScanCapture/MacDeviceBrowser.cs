/*
 * Wraps ImageCaptureCore's ICDeviceBrowser to keep a list of scanners and pass their arrival and
 * removal on as .NET events. Start creates a browser, makes this object its delegate and chooses
 * which connection types to browse; Stop ends browsing. The framework then calls DidAddDevice and
 * the two DidRemoveDevice overloads, which ignore devices that are not ICScannerDevice, update
 * _scannerList and raise ScannerAddedEvent or ScannerRemovedEvent through the Raise methods.
 * Exceptions in these callbacks and in event handlers are logged and caught here, so they never
 * propagate back into the framework's delegate call.
 */
using System;
using ImageCaptureCore;
using IXVEVO.Jarvis.Logger;
using Foundation;
using AppKit;
namespace IXVEVO.ExtensionsVm.ScanCapture
{
	public class MacDeviceBrowser : NSObject, IICDeviceBrowserDelegate
	{
        /// <summary>
        /// May be null; every log call goes through ?., so a null logger just turns logging off.
        /// </summary>
        readonly ILogHelper _logger = null;

        //scanners.
		System.Collections.Generic.List<ICScannerDevice> _scannerList = new System.Collections.Generic.List<ICScannerDevice> ();

		/// <summary>
		/// Set only by the constructor and read by Start; the constructor's default of true limits
		/// browsing to local devices.
		/// </summary>
		bool _usbOnly=false;

		//event Handlers for Scanner added / Removed.
		public event EventHandler<DevBrowserEventArgs> ScannerAddedEvent = (a, c) => { };
		/// <summary>
		/// Both events start with an empty handler, so the Raise methods can invoke them with no
		/// null check even when nothing has subscribed.
		/// </summary>
		public event EventHandler<DevBrowserEventArgs> ScannerRemovedEvent = (a, c) => { };
		//for browsing the devices.
		ICDeviceBrowser _deviceBrowser;

		#region Device Browser constructor

		/// <summary>
		/// Only stores settings; no browsing happens until Start is called.
		/// </summary>
		public MacDeviceBrowser (ILogHelper logger, bool usbOnly = true)
		{
            _logger = logger;
			_usbOnly = usbOnly;
		}
		#endregion

		#region Device Browser Start / Stop
		public void Start ()
		{
			// Every call builds a new browser, and Stop acts only on the most recent one.
			_deviceBrowser = new ICDeviceBrowser ();
			_deviceBrowser.Delegate = this;

			//type of devices selected.
			_deviceBrowser.BrowsedDeviceTypeMask |= ICBrowsedDeviceType.Scanner |
                                                 ICBrowsedDeviceType.Local;


            //if only USB, flag we have set earlier
			if (!_usbOnly) {
                // Non-local connection types are added to the mask only when usbOnly is false.
                _deviceBrowser.BrowsedDeviceTypeMask |= ICBrowsedDeviceType.Shared |
                                                        ICBrowsedDeviceType.Bluetooth |
                                                        ICBrowsedDeviceType.Bonjour;
			}

            //begin browsing the devices.
            _deviceBrowser.Start();
		}
		public void Stop ()
		{
			// Calling this before Start, or after browsing has already ended, does nothing.
			if (_deviceBrowser != null) {
				if (_deviceBrowser.Browsing)
					_deviceBrowser?.Stop ();

			}
		}
		#endregion

		#region DeviceBrowserDelegate
		/// <summary>
		/// Notifies the delagate that a device has been added to the device browser
		/// </summary>
		/// <param name="browser">Browser.</param>
		/// <param name="device">Device.</param>
		/// <param name="moreComing">If set to <c>true</c> more coming.</param>
		public void DidAddDevice(ICDeviceBrowser browser, ICDevice device, bool moreComing)
		{
            try
            {
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Enter DidAddDevice()");
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : DidAddDevice(), DeviceName" + device?.Name);

                // Devices that are not scanners, such as cameras, are ignored.
                var tempScanner = device as ICScannerDevice;

                if (tempScanner != null)
                {
                    _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : DidAddDevice(), Scanner" + tempScanner);
                    // List.Add does not check for duplicates, so a device that is reported twice
                    // appears twice.
                    _scannerList?.Add(tempScanner);
                    _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : DidAddDevice(), Scannerlist" + _scannerList);
                    RaiseScannerAddedEvent(tempScanner);
                    _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : DidAddDevice(),RaiseScannerAddedEvent called");
                }
            }
            catch (Exception exc)
            {
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Enter  Catch Exception in DidAddDevice()");
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Exception in DidAddDevice()" + exc);
            }
        }
        /// <summary>
        /// Notifies the delagate that a device has been removed from the device browser.
        /// </summary>
        /// <param name="device">Device.</param>
        public void DidRemoveDevice(ICDevice device)
		{
            try
            {
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Enter DidRemoveDevice");
                var tempScanner = device as ICScannerDevice;
                if (tempScanner != null)
                {
                    _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : DidRemoveDevice Scanner Name" + tempScanner.Name);
                    // Remove does nothing if the device is absent, but the removed event is raised
                    // either way.
                    _scannerList?.Remove(tempScanner as ICScannerDevice);
                    _logger?.LogInfo(LogLevel.Info, "DidRemoveDevice1 : Removed scanner from _scannerList ");
                    RaiseScannerRemovedEvent(tempScanner);

                }
            }
            catch (Exception exc)
            {
                _logger?.LogError("MacDeviceBrowser : Exception in DidRemoveDevice" + exc);
            }
        }
		/// <summary>
		/// Notifies the delagae that a device has been remove from the device browser
		/// </summary>
		/// <param name="device">Device.</param>
		public void DidRemoveDevice(ICDeviceBrowser browser, ICDevice device, bool moreGoing)
		{
            // Does the same work as the single-argument overload.
            try
            {
                _logger?.LogInfo(LogLevel.Info, "Enter DidRemoveDevice2");

                var tempScanner = device as ICScannerDevice;
                if (tempScanner != null)
                {
                    _scannerList?.Remove(tempScanner as ICScannerDevice);
                    _logger?.LogInfo(LogLevel.Info, "DidRemoveDevice2 : Removed scanner from _scannerList ");
                    RaiseScannerRemovedEvent(tempScanner);
                }
            }
            catch (Exception exc)
            {
                _logger?.LogError("MacDeviceBrowser : Exception in DidRemoveDevice2" + exc);
            }

        }


		public bool RaiseScannerAddedEvent(ICScannerDevice scanner)
		{
            try
            {
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Enter RaiseScannerAddedEvent");
                // Handlers run synchronously on the thread that delivers the delegate callback; if
                // one throws, any later subscribers do not run and the method returns false.
                ScannerAddedEvent(this, new DevBrowserEventArgs(scanner));
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Exit RaiseScannerAddedEvent");
                    return true;
            }
            catch (Exception exc)
            {
                _logger?.LogError("MacDeviceBrowser : Enter  Catch Exception in RaiseScannerAddedEvent()");
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Exception in DidAddDevice()" + exc);
            }
            // Reached only when a handler threw; the delegate callbacks ignore this result.
            return false;
	    }



        public bool RaiseScannerRemovedEvent(ICScannerDevice scanner)
        {
            try
            {
                // Exceptions from handlers are logged at Info level here, not through LogError.
                ScannerRemovedEvent(this, new DevBrowserEventArgs(scanner));
                return true;
            }
            catch (Exception exc)
            {
                _logger?.LogInfo(LogLevel.Info, "MacDeviceBrowser : Exception RaiseScannerRemovedEvent" + exc);

            }
            return false;
        }


        /// <summary>
        /// DevBrowserEventArgs - DeviceBrowser event Arguements Class.
        /// </summary>
        public class DevBrowserEventArgs : EventArgs
		{
			/// <summary>
			/// Set once in the constructor, so handlers cannot replace the scanner.
			/// </summary>
			public ICScannerDevice Scanner { get; private set; }
			/// <summary>
			/// Initializes a new instance of the <see cref="DevBrowserEventArgs"/> class.
			/// </summary>
			/// <param name="scanner">Scanner.</param>
			public DevBrowserEventArgs(ICScannerDevice scanner)
			{
				Scanner = scanner;
			}
		}
		#endregion
	}
}
