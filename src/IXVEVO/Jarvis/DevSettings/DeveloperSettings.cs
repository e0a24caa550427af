/*
 * Loads the developer switches once, in the constructor, from an XML file beside the program. The
 * properties have no setters, so a changed file takes effect only in a new instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXVEVO.Jarvis.DevSettings
{
    /// <summary>
    /// Reads the developer switches from DeveloperSettings.xml in the program's folder. Without
    /// the file every switch is off.
    /// </summary>
    public class DeveloperSettings : IDeveloperSettings
    {
        public const string FileName = "DeveloperSettings.xml";

        private readonly HashSet<string> _customFeatures = new HashSet<string>();

        public DeveloperSettings()
        {
            var path = Path.Combine(AppContext.BaseDirectory, FileName);
            // A missing file returns here, leaving every flag false and the feature set empty.
            if (!File.Exists(path))
            {
                return;
            }
            var root = XDocument.Load(path).Root;
            // Each flag is the text of a root child element. An absent element casts to null and
            // becomes false, while text that is not a boolean throws FormatException.
            IsOfficeModeOn = (bool?)root.Element("IsOfficeModeOn") ?? false;
            IsAwcByBleOnlyMode = (bool?)root.Element("IsAwcByBleOnlyMode") ?? false;
            IsTestMode = (bool?)root.Element("IsTestMode") ?? false;
            IsSkipOwsCompleted = (bool?)root.Element("IsSkipOwsCompleted") ?? false;
            // Names are trimmed. A missing CustomFeatures element gives null, which becomes an
            // empty sequence, and duplicate names collapse in the set.
            var features = root.Element("CustomFeatures")?.Elements("Feature").Select(e => e.Value.Trim());
            _customFeatures.UnionWith(features ?? Enumerable.Empty<string>());
        }

        public bool IsOfficeModeOn { get; }

        public bool IsAwcByBleOnlyMode { get; }

        public bool IsTestMode { get; }

        public bool IsSkipOwsCompleted { get; }

        public bool IsCustomFeatureEnabled(string featureName)
        {
            // Matching is exact and case-sensitive, as the set uses the default string comparer.
            return _customFeatures.Contains(featureName);
        }
    }
}
