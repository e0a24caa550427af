// Stand-in for macOS Foundation: the application bundle. Its InfoDictionary is read from the Info.plist (an Apple
// XML property list) in the program folder: the string values of its top <dict>, values of other kinds left out;
// with no such file it is empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Foundation
{
    public class NSBundle : NSObject
    {
        private static readonly Lazy<NSBundle> _mainBundle = new Lazy<NSBundle>(() => new NSBundle(AppContext.BaseDirectory));

        private readonly Lazy<NSDictionary> _infoDictionary;

        private NSBundle(string folder)
        {
            _infoDictionary = new Lazy<NSDictionary>(() => ReadInfoPlist(System.IO.Path.Combine(folder, "Info.plist")));
        }

        public static NSBundle MainBundle => _mainBundle.Value;

        public NSDictionary InfoDictionary => _infoDictionary.Value;

        private static NSDictionary ReadInfoPlist(string path)
        {
            var entries = new Dictionary<NSObject, NSObject>();
            if (!File.Exists(path))
            {
                return new NSDictionary(entries);
            }

            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            XDocument document;
            using (var reader = XmlReader.Create(path, settings))
            {
                document = XDocument.Load(reader);
            }

            var dict = document.Root?.Element("dict");
            if (dict != null)
            {
                var items = dict.Elements().ToList();
                for (var i = 0; i + 1 < items.Count; i++)
                {
                    if (items[i].Name.LocalName == "key")
                    {
                        var value = items[i + 1];
                        if (value.Name.LocalName == "string")
                        {
                            entries[new NSString(items[i].Value)] = new NSString(value.Value);
                        }
                        i++;
                    }
                }
            }
            return new NSDictionary(entries);
        }
    

        public string BundleIdentifier => InfoDictionary["CFBundleIdentifier"]?.ToString();
}
}
