/*
 * Groups child records under a header title for a master list. The given list is copied into a new
 * ObservableCollection, so later additions to the original list do not appear here.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace IXVEVO.ExtensionViewModels.CommonUi
{
    public class MasterItemHeader
	{
		public string ItemHeader { get; set; } = string.Empty;
		public ObservableCollection<MasterItemRec> ChildItems { get; set; } = new ObservableCollection<MasterItemRec>();


        public MasterItemHeader(string groupTitle, List<MasterItemRec> childRecs)
		{
            ItemHeader = groupTitle;
            ChildItems = new ObservableCollection<MasterItemRec>();
            foreach (var c in childRecs)
            {
                ChildItems.Add(c);
            }
        }
    }
}
