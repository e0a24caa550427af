// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): copies state out of the stand-in printers so callers never change it by accident.
using Newtonsoft.Json;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public static class StandInCopy
    {
        public static T Of<T>(T value)
        {
            if (value == null)
            {
                return value;
            }
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }
    }
}
