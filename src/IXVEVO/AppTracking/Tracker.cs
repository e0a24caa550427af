/*
 * Tracker takes all of its behaviour from Tracker_Base and adds only a shared instance, which is
 * created on the first read of Instance.
 */
using IXVEVO.AppTracking.Abstractions;
using IXVEVO.Jarvis.Auth;
using IXVEVO.Jarvis.DeviceSvcs;
using Pdsmq;
using IXVEVO.Jarvis.DevSettings;
using IXVEVO.Jarvis.Logger;

namespace IXVEVO.AppTracking
{
    public class Tracker : Tracker_Base, ITracker
    {
        private static ITracker _instance;
        public static ITracker Instance { get => _instance ?? (_instance = new Tracker()); }
    }
}
