/*
 * Defines the XML-serializable form of a tile layout: SortedTiles is the root and holds a version,
 * a sort type, a default order and a list of FunctionTile entries. Each tile persists its sort id,
 * default enablement and any user override as attributes. Display text, colours, glyph and the
 * hidden flag are runtime-only and marked XmlIgnore. IsToggleEnabled resolves the effective on/off
 * state from the user override once one is recorded, otherwise from the default. The copy
 * constructor builds new FunctionTile objects tile by tile through Clone.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;


namespace IXVEVO.ExtensionViewModels.CommonUi
{
    [XmlRoot("Root")]
    public class SortedTiles
    {
        [XmlElement("Version")]
        public string Version { get; set; }
        [XmlElement("SortType")]
        public SortType SortType { get; set; }

        [XmlElement("DefaultSortOrder")]
        public string DefaultSortOrder { get; set; }
        [XmlArray("Tiles"), XmlArrayItem("Tile")]
        public List<FunctionTile> Tiles { get; set; }

        /// <summary>
        /// Lists only tiles whose IsToggleHidden is false, each SortId followed by ", ". So tiles
        /// A, B (hidden) and C end the text with "A, C, ".
        /// </summary>
        public override string ToString()
        {
            var b = new StringBuilder();
            b.Append($"SortedTiles: ({Version}):({SortType}) : ");
            if (Tiles != null)
            {
                foreach (var t in Tiles)
                {
                    if (!t.IsToggleHidden) { b.Append(t.SortId + ", "); }
                }
            }
            return b.ToString();
        }

        public SortedTiles() { }

        /// <summary>
        /// A null source leaves every property at its default, including a null Tiles. Otherwise
        /// Tiles becomes a new list of Clone copies, so changing a copied tile does not touch the
        /// source, and IsToggleHidden resets to false on each copy.
        /// </summary>
        public SortedTiles(SortedTiles fromOldTiles)
        {
            if (fromOldTiles == null) { return; }
            Version = fromOldTiles.Version;
            SortType = fromOldTiles.SortType;
            DefaultSortOrder = fromOldTiles.DefaultSortOrder;
            Tiles = new List<FunctionTile>();
            foreach (var t in fromOldTiles.Tiles)
            {
                Tiles.Add(FunctionTile.Clone(t));
            }
        }

        /// <summary>
        /// Returns a tile only when exactly one entry has the given SortId; no match and duplicate
        /// ids both give null.
        /// </summary>
        public FunctionTile GetTile(string sortId)
        {
            if (Tiles.Any())
            {
                var t = Tiles.Where(t1 => t1.SortId == sortId);
                if (t != null && t.Count() == 1)
                {
                    return t.First();
                }
            }
            return null;
        }

    }

    [XmlType("Tile")]
    public class FunctionTile
    {
        private bool _isToggleEnabled;

        [XmlAttribute]
        public string SortId { get; set; }
        [XmlAttribute]
        public bool IsFeatureEnabledByDefault { get; set; }
        /// <summary>
        /// XmlSerializer omits an attribute whose value equals its DefaultValue, so false is not
        /// written, and an absent attribute leaves the property false on reading.
        /// </summary>
        [XmlAttribute, DefaultValue(false)]
        public bool IsFeatureChangedByUser { get; set; }
        [XmlAttribute]
        public bool IsFeatureEnabledByUser { get; set; }
        [XmlAttribute]
        public string ResourceId { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool IsService { get; set; }
        [XmlAttribute, DefaultValue(false)]
        public bool HidePerRegion { get; set; }

        [XmlAttribute, DefaultValue(false)]
        public bool HideInPersonalize { get; set; }

        /// <summary>
        /// XmlIgnore members are neither written nor read, so after deserialization they keep their
        /// defaults until code fills them in.
        /// </summary>
        [XmlIgnore]
        public string Title { get; set; }

        [XmlIgnore]
        public string Description { get; set; }

        [XmlIgnore]
        public string TileColor { get; set; }

        [XmlIgnore]
        public string TileGlyph { get; set; }

        [XmlIgnore]
        public bool TileImage { get; set; }

        [XmlIgnore]
        public string TextColor { get; set; }

        [XmlIgnore]
        public bool IsToggleHidden { get; set; }

        /// <summary>
        /// The getter recomputes the effective state on each read, preferring the user choice once
        /// IsFeatureChangedByUser is set, and caches it in _isToggleEnabled. The setter compares
        /// against that cached value (false before any read) and, on a difference, records the
        /// value as an explicit user choice. For example, default true with no user change reads
        /// true; setting false then stores IsFeatureEnabledByUser false and IsFeatureChangedByUser
        /// true.
        /// </summary>
        [XmlIgnore]
        public bool IsToggleEnabled
        {
            get
            {
                if (IsFeatureChangedByUser)
                    _isToggleEnabled = IsFeatureEnabledByUser;
                else
                    _isToggleEnabled = IsFeatureEnabledByDefault;

                return _isToggleEnabled;
            }
            set
            {
                if (value != _isToggleEnabled)
                {
                    IsFeatureEnabledByUser = value;
                    IsFeatureChangedByUser = true;
                    _isToggleEnabled = value;
                }
            }
        }


        public FunctionTile()
        {
        }

        /// <summary>
        /// Leaves both user-override flags false, so IsToggleEnabled starts out equal to isEnabled.
        /// </summary>
        public FunctionTile(
                string sortId,
                bool isEnabled,
                string resourceId = null,
                bool isService = false,
                bool hidePerRegion = false,
                bool hideInPersonalize = false,
                string localizedTitle = null,
                string localizedDescription = null,
                string tileColor = null,
                string tileGlyph = null,
                bool tileImage = false,
                string textColor = null)
        {
            SortId = sortId;
            IsFeatureEnabledByDefault = isEnabled;
            ResourceId = resourceId;
            IsService = isService;
            HidePerRegion = hidePerRegion;
            HideInPersonalize = hideInPersonalize;
            Title = localizedTitle;
            Description = localizedDescription;
            TileColor = tileColor;
            TileGlyph = tileGlyph;
            TileImage = tileImage;
            TextColor = textColor;
         }

        public override string ToString()
        {
            return "FunctionTile:(" + SortId + "):(Toggle:" + (IsToggleEnabled ? "ON" : "OFF") + ") resId:" + ResourceId +
                    " title:" + Title + " desc:" + Description + " "
                    + $"byDefault:{(IsFeatureEnabledByDefault ? "ON" : "OFF")} typeIsService:{IsService} HidePerRegion:{HidePerRegion} hidePers:{HideInPersonalize} " +
                    "byUser:" + (IsFeatureEnabledByUser ? "ON" : "OFF") + " "
                    + (IsToggleHidden ? "Hide" : "Show");
        }

        /// <summary>
        /// Copies what the constructor takes plus IsFeatureChangedByUser and IsFeatureEnabledByUser.
        /// IsToggleHidden goes back to false.
        /// </summary>
        public static FunctionTile Clone(FunctionTile t)
        {
            if (t == null) { return null; }

            return new FunctionTile(t.SortId, t.IsFeatureEnabledByDefault, t.ResourceId, t.IsService, t.HidePerRegion,
                    t.HideInPersonalize, t.Title, t.Description, t.TileColor, t.TileGlyph, t.TileImage, t.TextColor)
            {
                IsFeatureChangedByUser = t.IsFeatureChangedByUser,
                IsFeatureEnabledByUser = t.IsFeatureEnabledByUser
            };
        }

    }
}
