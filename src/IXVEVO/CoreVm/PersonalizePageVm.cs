/*
 * Builds the bindable list of tiles the user can personalize, and writes the user's changes back.
 * LoadTiles asks the capabilities view model for the tile set of the current region, wraps each
 * shown tile in a FunctionTileVm and sets the other tiles aside in _hiddenTiles. SaveTiles builds
 * a new tile set from TilesList in its current order and passes it to the capabilities view model,
 * together with the set stored by LoadTiles and the tiles that were set aside.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using IXVEVO.ExtensionViewModels.CommonUi;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.SysUtils;
using HPResourceInstance.Abstractions;

namespace IXVEVO.CoreVm
{
	/// <summary>
	/// ViewModel for personalize page
	/// </summary>
	public class PersonalizePageVm : BindableBase,IPersonalizePageVm
	{
		private readonly IApplicationCapabilitiesVm _appCaps;
		private readonly ILogHelper _logger;
		private readonly IResourceInstance _resourceInstance;
		private readonly ISystemInfo _sysInfo;
		/// <summary>
		/// Read once in the constructor; on Android a tile with no title is still shown.
		/// </summary>
		private HP_Platform _os;
		private SortedTiles _oldSortedTiles;
		private ObservableCollection<FunctionTileVm> _tiles;
		/// <summary>
		/// Keys are each tile's index in the full loaded list, so hidden tiles at positions 0 and 3
		/// get keys 0 and 3.
		/// </summary>
		private readonly Dictionary<int, FunctionTile> _hiddenTiles = new Dictionary<int, FunctionTile>();

		public ObservableCollection<FunctionTileVm> TilesList
		{
			get { return _tiles; }
			set { SetProperty(ref _tiles, value); }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PersonalizePageVm"/> class.
		/// </summary>
		public PersonalizePageVm(IApplicationCapabilitiesVm appCaps, ISystemInfo systemInfo, ILogHelper logger = null)
			: base(PageId.Personalize)
		{
			if (logger == null)
				throw new ArgumentNullException("logger");
			if (appCaps == null)
				throw new ArgumentNullException("appCaps");
			if (systemInfo == null)
				throw new ArgumentNullException("systemInfo");

			_logger = logger;
			_resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.Welcome);
			_appCaps = appCaps;
			_sysInfo = systemInfo;
			if (systemInfo != null)
				_os = systemInfo.GetPlatform();
		}

		/// <summary>
		/// Loads the tiles.
		/// </summary>
		public async Task LoadTiles()
		{
			_logger.LogEnter("LoadTiles");

			// Assigning a new collection raises the property change, so bound views pick up the
			// new list.
			TilesList = new ObservableCollection<FunctionTileVm>();
			_oldSortedTiles = await _appCaps.GetListToPersonalize(_sysInfo.GetCurrentRegion());

			if (_oldSortedTiles != null && _oldSortedTiles.Tiles != null && _oldSortedTiles.Tiles.Count > 0)
			{
				if (TilesList.Count > 0)
					TilesList.Clear();
				// Emptied before refilling because Dictionary.Add throws on a key that is already
				// present.
				if (_hiddenTiles.Count > 0)
					_hiddenTiles.Clear();

				var i = 0;
				foreach (var tile in _oldSortedTiles.Tiles)
				{
					if (!tile.IsToggleHidden)
					{
						// A tile with no title but a resource id gets a localized title and fixed
						// grey colours.
						if (string.IsNullOrEmpty(tile.Title) && !string.IsNullOrEmpty(tile.ResourceId))
						{
							tile.Title = _resourceInstance.GetString(tile.ResourceId);
							tile.TileColor = "#EEEEEE";
							tile.TextColor = "#4E4E4E";
						}
						// A tile whose title is still empty is kept only on Android; elsewhere it
						// is logged and set aside.
						if (!string.IsNullOrEmpty(tile.Title) || _os == HP_Platform.Android)
						{
							var addTile = new FunctionTileVm(tile, _logger)
							{
								IsFeatureChangedByUser = tile.IsFeatureChangedByUser,
								IsFeatureEnabledByUser = tile.IsFeatureEnabledByUser
							};
							TilesList.Add(addTile);
						}
						else
						{
							_logger.LogError("tile has not title");
							_hiddenTiles.Add(i, tile);
						}
					}
					else
					{
						_hiddenTiles.Add(i, tile);
					}

					// Counts every tile, hidden ones included, so the keys match positions in the
					// loaded list.
					i++;
				}
			}
			_logger.LogExit("LoadTiles");
		}

		public async Task SaveTiles()
		{
			_logger.LogEnter("SaveTiles");
			// Starts from the loaded set and empties its tile list, which is then refilled in the
			// order of TilesList.
			var newSortedTiles = new SortedTiles(_oldSortedTiles);
			newSortedTiles.Tiles.Clear();
			foreach (FunctionTileVm vm in TilesList)
			{
				// Copies each view model back into a FunctionTile, carrying over the user's
				// enabled and changed flags.
				var ft = new FunctionTile(vm.SortId,
					vm.IsFeatureEnabledByDefault,
					vm.ResourceId,
					vm.IsService,
					vm.HidePerRegion,
					vm.HideInPersonalize,
					vm.Title,
					vm.Description,
					vm.TileColor,
					vm.TileGlyph,
					vm.TileImage,
					vm.TextColor)
				{
					IsFeatureChangedByUser = vm.IsFeatureChangedByUser,
					IsFeatureEnabledByUser = vm.IsFeatureEnabledByUser
				};
				newSortedTiles.Tiles.Add(ft);
			}
			await _appCaps.UpdatePersonalizeTiles(_oldSortedTiles, newSortedTiles, _hiddenTiles, true);
			_logger.LogExit("SaveTiles");
		}
	}
}
