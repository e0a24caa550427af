// Stand-in for macOS Foundation: a range of characters, from Location for Length.
namespace Foundation
{
    public struct NSRange
    {
        public NSRange(nint location, nint length)
        {
            Location = location;
            Length = length;
        }

        public nint Location { get; set; }

        public nint Length { get; set; }
    }
}
