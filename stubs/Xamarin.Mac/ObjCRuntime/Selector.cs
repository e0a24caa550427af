// Stand-in for the Objective-C runtime: a method's selector, its exported name.
namespace ObjCRuntime
{
    public class Selector
    {
        public Selector(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
