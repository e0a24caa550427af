/*
 * Models where a smart task sends its output: printing, e-mail and a set of cloud repositories,
 * each with a selected flag and its own settings. DestinationViewModel owns one destination of
 * each kind, and its copy constructors duplicate the settings into new objects bound to a given
 * main view model. Cloud selection is stored on CloudDestinationType items. SaveToDestination
 * works out its own IsSelected from those items, and changing an item's flag passes the new value
 * to ConnectRepoDestination on the smart task view model. Enumerating DestinationViewModel
 * flattens all of this into ShortcutDestinations items whose send callbacks go through the main
 * view model.
 */
using HPResourceInstance.Abstractions;
using IXVEVO.SmartTasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.ExtensionsVm.SmartTasks
{
	/// <summary>
	/// Holds one destination of each kind and enumerates them as a flat list of
	/// ShortcutDestinations items.
	/// </summary>
	public class DestinationViewModel : IXVEVO.ExtensionViewModels.CommonUi.BindableBase, IEnumerable<ShortcutDestinations>
	{
		private readonly SmartTasksMainViewModel _stmainVm;
		public PrintDestination Print { get; }
		public EmailDestination Email { get; }
		public SaveToDestination SaveTo { get; }

		/// <summary>
		/// Print alone does not count here. Because SaveTo.IsSelected is computed from the
		/// repositories, this value follows each cloud toggle.
		/// </summary>
		public bool HasCloudSelected => Email.IsSelected || SaveTo.IsSelected;

		public DestinationViewModel(IResourceInstance resourceInstance, SmartTasksMainViewModel stmainVm)
		{
			_stmainVm = stmainVm;
			Print = new PrintDestination(resourceInstance);
			Email = new EmailDestination(resourceInstance);
			// SaveTo gets the main view model so it can build its repository list from that view
			// model's Repositories.
			SaveTo = new SaveToDestination(resourceInstance, _stmainVm);
		}

		public DestinationViewModel(DestinationViewModel other, SmartTasksMainViewModel stmainVm)
		{
			_stmainVm = stmainVm;
			// When other is null, Print, Email and SaveTo stay null and only the main view model
			// is set.
			if (other != null)
			{
				Print = new PrintDestination(other.Print);
				Email = new EmailDestination(other.Email);
				// The copy is bound to the new main view model, so toggling a cloud on the copy
				// reaches that view model's SmartTaskVm rather than the source's.
				SaveTo = new SaveToDestination(other.SaveTo, _stmainVm);
			}
		}

		/// <summary>
		/// The destinations one by one: print, e-mail, then each cloud repository. E-mail and the
		/// repositories send the pages there through the main view model.
		/// </summary>
		public IEnumerator<ShortcutDestinations> GetEnumerator()
		{
			// Print has no send callback. E-mail is the only item whose third argument is true.
			yield return new ShortcutDestinations(DestinationListItemId.Print, Print.IsSelected, false, null);
			yield return new ShortcutDestinations(DestinationListItemId.Email, Email.IsSelected, true, (dest, files) => _stmainVm.SendToDestinationAsync(this, dest, files));
			foreach (var cloud in SaveTo.Repositories)
			{
				// Each repository becomes its own item. The lambda captures this, so the callback
				// always passes this view model as the first argument, and the repository travels
				// as dest.
				yield return new ShortcutDestinations(cloud.Destination, cloud.IsCloudDestinationSelected, false, (dest, files) => _stmainVm.SendToDestinationAsync(this, dest, files));
			}
		}

		/// <summary>
		/// The non-generic enumerator delegates to the generic one, so both yield the same
		/// sequence.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	public class PrintDestination : DestinationProperties
	{
		public string Copies { get; set;  }
		public IXVEVO.SmartTasks.PrintConfigColor Color { get; set; }
		public IXVEVO.SmartTasks.PrintConfigPrintDuplex Duplex { get; set; }
		public bool IsSkippedByUser { get; set; }

		public PrintDestination(IResourceInstance resourceInstance) : base(resourceInstance)
		{
			// Copies is held as a string and starts at "1".
			Copies = "1";
		}

		public PrintDestination(PrintDestination other) : base(other)
		{
			if (other != null)
			{
				// Every print setting is copied, including the user's skip flag.
				Copies = other.Copies;
				Color = other.Color;
				Duplex = other.Duplex;
				IsSkippedByUser = other.IsSkippedByUser;
			}
		}
	}

	public class EmailDestination : DestinationProperties
	{
		public List<string> Recipients { get;}
		public string Subject { get; set; }
		public string Message { get; set; }

		public EmailDestination(IResourceInstance resourceInstance) : base(resourceInstance)
		{
			Recipients = new List<string>();
		}

		public EmailDestination(EmailDestination other) : base(other)
		{
			if (other != null)
			{
				Message = other.Message;
				Subject = other.Subject;
			}
			// A new list is built in both cases, so adding a recipient to the copy leaves the
			// source's list unchanged. A null source gives an empty list.
			Recipients = new List<string>(other?.Recipients ?? Enumerable.Empty<string>());
		}
	}

	public class DestinationProperties : IXVEVO.ExtensionViewModels.CommonUi.BindableBase
	{
		private bool _isSelected;

		/// <summary>
		/// The copy constructor reuses the same instance reference, so copies share it with their
		/// source.
		/// </summary>
		protected readonly IResourceInstance _resourceInstance;

		public string Title { get; set; }
		public string Icon { get; set; }
		public virtual bool IsSelected {
			get { return _isSelected; }
			set {
				// SetProperty is called only when the value actually differs.
				if (_isSelected != value)
				{
					SetProperty(ref _isSelected, value);					
				}
			}
		}

		public DestinationProperties(IResourceInstance resourceInstance)
		{
			_resourceInstance = resourceInstance;
		}

		public DestinationProperties(DestinationProperties other)
		{
			if (other != null)
			{
				Title = other.Title;
				Icon = other.Icon;
				// This assigns the field rather than the property, so copying raises no change
				// notification. For a SaveToDestination source it reads the overridden, computed
				// IsSelected, and the SaveTo getter then ignores the stored field.
				_isSelected = other.IsSelected;
				_resourceInstance = other._resourceInstance;
			}
		}
	}

	public class SaveToDestination : DestinationProperties
	{
		/// <summary>
		/// This is the single store of cloud choices. Repositories returns this same collection, so
		/// edits made through it change what IsSelected and SelectedDestinations report.
		/// </summary>
		private readonly System.Collections.ObjectModel.ObservableCollection<CloudDestinationType> _cloudDestinations;
		private readonly SmartTasksMainViewModel _stmainVm;

		public System.Collections.ObjectModel.ObservableCollection<CloudDestinationType> SupportedCloudDestinations
		{
			get {
				var returnValue = _cloudDestinations;
				// make sure this accessor does not downcast
				return returnValue ?? (System.Collections.ObjectModel.ObservableCollection<CloudDestinationType>)null;
			}
		}

		public SaveToDestination(IResourceInstance resourceInstance, SmartTasksMainViewModel stmainVm) : base(resourceInstance)
		{
			_stmainVm=stmainVm;
			_cloudDestinations = new System.Collections.ObjectModel.ObservableCollection<CloudDestinationType>();
			_cloudDestinations?.Clear();

			if (_stmainVm?.Repositories != null)
			{
				foreach (var repo in _stmainVm.Repositories)
				{
					// Destination is assigned before IsCloudDestinationSelected in the
					// initializer. A repository that arrives already selected therefore triggers
					// the setter's ConnectRepoDestination call with the correct Destination.
					_cloudDestinations.Add(new CloudDestinationType(_stmainVm) { Destination = repo.Destination, DisplayName = repo.DisplayName, Icon = repo.Icon, IsCloudDestinationSelected = repo.IsCloudDestinationSelected });
				}				
			}
		}

		public SaveToDestination(SaveToDestination other, SmartTasksMainViewModel stmainVm) : base(other)
		{
			_stmainVm=stmainVm;
			_cloudDestinations = new System.Collections.ObjectModel.ObservableCollection<CloudDestinationType>();
			if (other != null)
			{
				foreach (var dest in other._cloudDestinations)
				{
					// The copy constructor writes the selected field directly, so duplicating the
					// list sends no ConnectRepoDestination calls.
					_cloudDestinations.Add(new CloudDestinationType(dest, _stmainVm));
				}
			}
		}

		public override bool IsSelected {
			// True when at least one repository is selected. With an empty collection it is false.
			get => _cloudDestinations.Any(d => d.IsCloudDestinationSelected);
			set {
				// Selection has to be changed per repository, for example through
				// SetCloudSelected. Any assignment here throws.
				throw new InvalidOperationException("SaveToDestination.IsSelected should not be set!!!");
			}
		}

		public IEnumerable<string> SelectedDestinations
		{
			// The query is lazy and re-runs on each enumeration, so it always reflects the current
			// toggles.
			get => _cloudDestinations.Where(d => d.IsCloudDestinationSelected).Select(d => d.Destination);
		}

		public IEnumerable<string> SelectedDestinationsForDisplay
		{
			get => _cloudDestinations.Where(d => d.IsCloudDestinationSelected).Select(d => d.DisplayName);
		}

		public System.Collections.ObjectModel.ObservableCollection<CloudDestinationType> Repositories => _cloudDestinations;

		/// <summary>
		/// The selected clouds' names, e.g. "Dropbox, OneDrive".
		/// </summary>
		public string DisplayName => string.Join(", ", SelectedDestinationsForDisplay);

		/// <summary>
		/// Finds the first repository whose Destination equals typeString, using an ordinal,
		/// case-sensitive match. A null or empty string, or no match, does nothing. A value is
		/// written only when it differs, and that write makes the item call ConnectRepoDestination.
		/// </summary>
		public void SetCloudSelected(string typeString, bool val = true)
		{
			if ( !string.IsNullOrEmpty(typeString))
			{
				var found = _cloudDestinations.FirstOrDefault(d => d.Destination.Equals(typeString));
				if (found != null && found.IsCloudDestinationSelected != val) found.IsCloudDestinationSelected = val;
			}
		}
	}

	public class CloudDestinationType : IXVEVO.ExtensionViewModels.CommonUi.BindableBase
	{
		private bool _isCloudDestinationSelected;
		private string _destination;
		private Uri _icon;
		private string _displayName;

		private readonly SmartTasksMainViewModel _stMainVm;

		/// <summary>
		/// This is null when the main view model or its SmartTaskVm is null, and in that case
		/// toggles are not forwarded.
		/// </summary>
		public SmartTaskViewModel StVm => _stMainVm?.SmartTaskVm;
		public bool IsCloudDestinationSelected {
			get { return _isCloudDestinationSelected; }
			set
				{ if (_isCloudDestinationSelected != value)
					{
						// The forward below runs only on a real change, and only after the change
						// notification has been raised.
						_isCloudDestinationSelected = value;
						OnPropertyChanged(nameof(IsCloudDestinationSelected));

						// this hackish property has a know dependency on SmartTaskVm which is not ideal, but will have to do for now. 
						// it is how we send on/off commands to each repo. 
						// if IsCloudDestinationSelected APIs called from SmartTaskVm will make sure data flow the proper direction
						StVm?.ConnectRepoDestination(Destination, value);
					}
				} 
		}
		public string DisplayName {
			get { return _displayName; }
			set { _displayName = value;
				OnPropertyChanged(nameof(DisplayName));
			}
		}

		public Uri Icon { 
			get { return _icon; } 
			set { _icon = value;
				OnPropertyChanged(nameof(Icon));
			}
		}

		public string Destination { 
			get { return _destination; }
			set { _destination = value;
				OnPropertyChanged(nameof(Destination));
			}
		}

		/// <summary>
		/// The repository's type, as Destination.
		/// </summary>
		public string Name => Destination;

		public SmartTaskConstants.RepositoryConnectionState ConnectionState { get; set; }

		public CloudDestinationType(SmartTasksMainViewModel stmainVm)
		{
			_stMainVm = stmainVm;
		}

		public CloudDestinationType(CloudDestinationType other, SmartTasksMainViewModel stmainVm)
		{
			_stMainVm = stmainVm;
			if (other != null)
			{
				DisplayName = other.DisplayName;
				Icon = other.Icon;
				Destination = other.Destination;
				// Writing the field instead of the property means copying a repository sends no
				// command to SmartTaskVm.
				_isCloudDestinationSelected = other.IsCloudDestinationSelected;
			}
		}
		public override string ToString()
		{
			// For example, a selected item with Destination "x" and DisplayName "X" gives
			// "destName:x toggleVal:ON displayName:X".
			return "destName:" + Destination+ " toggleVal:"+(IsCloudDestinationSelected?"ON":"OFF")+ " displayName:" + (DisplayName);
		}
	}
}
