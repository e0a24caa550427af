using System;

namespace IXVEVO.SmartTasks
{
    public static class SaveToDestinationTypeExtensions
    {
        /// <summary>
        /// The repository of a destination name such as "googledrive"; Unknown for any other name.
        /// </summary>
        public static SaveToDestinationType ToSaveToDestinationType(this string destination)
        {
            return Enum.TryParse(destination, true, out SaveToDestinationType type) ? type : SaveToDestinationType.Unknown;
        }
    }
}
