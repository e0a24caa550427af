// Stand-in for the macOS native floating point type (nfloat): a 64-bit value as on 64-bit Macs, converting like
// Xamarin's: implicitly from integers and float and to double, explicitly from double and to float and integers.
#pragma warning disable CS8981 // the type is named in lower case, as the code writes it

namespace System
{
    public readonly struct nfloat : IEquatable<nfloat>, IComparable<nfloat>
    {
        private readonly double _value;

        public nfloat(double value)
        {
            _value = value;
        }

        public static implicit operator nfloat(long value)
        {
            return new nfloat(value);
        }

        public static implicit operator nfloat(float value)
        {
            return new nfloat(value);
        }

        public static explicit operator nfloat(double value)
        {
            return new nfloat(value);
        }

        public static implicit operator double(nfloat value)
        {
            return value._value;
        }

        public static explicit operator float(nfloat value)
        {
            return (float)value._value;
        }

        public static explicit operator int(nfloat value)
        {
            return (int)value._value;
        }

        public static explicit operator long(nfloat value)
        {
            return (long)value._value;
        }

        public static nfloat operator +(nfloat value)
        {
            return value;
        }

        public static nfloat operator -(nfloat value)
        {
            return new nfloat(-value._value);
        }

        public static nfloat operator ++(nfloat value)
        {
            return new nfloat(value._value + 1);
        }

        public static nfloat operator --(nfloat value)
        {
            return new nfloat(value._value - 1);
        }

        public static nfloat operator +(nfloat left, nfloat right)
        {
            return new nfloat(left._value + right._value);
        }

        public static nfloat operator -(nfloat left, nfloat right)
        {
            return new nfloat(left._value - right._value);
        }

        public static nfloat operator *(nfloat left, nfloat right)
        {
            return new nfloat(left._value * right._value);
        }

        public static nfloat operator /(nfloat left, nfloat right)
        {
            return new nfloat(left._value / right._value);
        }

        public static nfloat operator %(nfloat left, nfloat right)
        {
            return new nfloat(left._value % right._value);
        }

        public static bool operator ==(nfloat left, nfloat right)
        {
            return left._value == right._value;
        }

        public static bool operator !=(nfloat left, nfloat right)
        {
            return left._value != right._value;
        }

        public static bool operator <(nfloat left, nfloat right)
        {
            return left._value < right._value;
        }

        public static bool operator >(nfloat left, nfloat right)
        {
            return left._value > right._value;
        }

        public static bool operator <=(nfloat left, nfloat right)
        {
            return left._value <= right._value;
        }

        public static bool operator >=(nfloat left, nfloat right)
        {
            return left._value >= right._value;
        }

        public int CompareTo(nfloat other)
        {
            return _value.CompareTo(other._value);
        }

        public bool Equals(nfloat other)
        {
            return _value.Equals(other._value);
        }

        public override bool Equals(object obj)
        {
            return obj is nfloat other && Equals(other);
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override string ToString()
        {
            return _value.ToString();
        }
    }
}
