// Stand-in for macOS Foundation: a point in time. It converts from a DateTime of Utc or Local kind (an Unspecified
// one is refused, as on macOS) and back to a DateTime in UTC.
using System;

namespace Foundation
{
    public class NSDate : NSObject
    {
        private readonly DateTime _utc;

        private NSDate(DateTime utc)
        {
            _utc = utc;
        }

        public static explicit operator NSDate(DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Unspecified)
            {
                throw new ArgumentException("The Kind property of the DateTime is Unspecified; it must be Utc or Local.", nameof(dateTime));
            }
            return new NSDate(dateTime.ToUniversalTime());
        }

        public static explicit operator DateTime(NSDate date)
        {
            return date._utc;
        }

        public override string ToString()
        {
            return _utc.ToString("yyyy-MM-dd HH:mm:ss") + " +0000";
        }
    }
}
