// Stand-in for the printer protocol stack (IXVEVO.Jarvis.DeviceSvcs / Discovery): lets the saved device list name device contract types (SmartAppDeviceDataContract, ...) and nothing else.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace IXVEVO.Jarvis.DeviceSvcs.StandIn
{
    public class StandInDeviceTypeBinder : DefaultSerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            var type = base.BindToType(assemblyName, typeName);
            if (!typeof(DeviceDataContract).IsAssignableFrom(type))
            {
                throw new JsonSerializationException($"{typeName} is not a device contract");
            }
            return type;
        }
    }
}
