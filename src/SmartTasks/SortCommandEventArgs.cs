/*
 * Event data carrying the SortItem that a sort command was raised with.
 */
using System;

namespace SmartTasks
{
    public class SortCommandEventArgs : EventArgs
    {
        public SortCommandEventArgs(SortItem sortItem)
        {
            SortItem = sortItem;
        }

        public SortItem SortItem { get; }
    }
}
