using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using IXVEVO.ExtensionsVm.ExtensionBase;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace Gotham_Mac
{
    /// <summary>
    /// The program's application capabilities: its extensions, app items and home tile order come
    /// from ApplicationCapabilities.xml, AppItems.xml and SortedTiles.xml in the program's folder.
    /// </summary>
    public class MacApplicationCapabilities : ApplicationCapabilitiesBase
    {
        private const string AppSortedTilesFile = "app_sortedTiles.xml";

        public MacApplicationCapabilities(IHPFileSystem fileSystem, IAppStorage appStorage, ILogHelper logger)
            : base(new[] { new Lazy<IExtensionCapabilities>(() => new HomeExtensionCapabilities(logger)) }, fileSystem)
        {
            ExtensionXmlLoader = () => File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "ApplicationCapabilities.xml"));
            AppItemsXmlLoader = () => File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "AppItems.xml"));
            // Saves the shipped tile order where GetSortedTiles reads the app's configuration.
            SortedAppItemsXml = async () =>
            {
                var xml = await File.ReadAllTextAsync(Path.Combine(AppContext.BaseDirectory, "SortedTiles.xml"));
                using (var reader = new StringReader(xml))
                {
                    await appStorage.SaveObject(AppSortedTilesFile, (SortedTiles)new XmlSerializer(typeof(SortedTiles)).Deserialize(reader));
                }
                return xml;
            };
        }
    }
}
