using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Http;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;

namespace IXVEVO.HpConnected
{
    /// <summary>
    /// Entries carry two ids: an entry id that NextEntryID hands out, and a job id looked up
    /// separately through FindJobEntry.
    /// </summary>
    public interface IConnectedRemoteJobStorage
    {
        //------------------------------------------------
        //  Methods

        void Reset();

        /// <summary>
        /// Looks up by entry id, not job id. The two are not interchangeable.
        /// </summary>
        IConnectedRemoteJob FindEntry(uint entryID);
        IConnectedRemoteJob FindJobEntry(uint jobID);

        // Add an entry.
        void AddEntry(IConnectedRemoteJob entry);
        
        // MArk entries as "seen" by the user
        void MarkEntriesAsSeenByUser();

        // Mark entries as "acknowledged/viewed" by the user
        bool MarkEntryAckedByUser(uint entryID);

        // Mark an entry hidden
        bool MarkEntryHidden(uint entryID);

        // Count the number of jobs with this flag set
        int CountFlaggedEntries(uint flag);

        // Set or reset all entry flags.
        void SetFlagAllEntries(uint flag, bool state);

        // Check whether flag is set for any entry
        bool IsFlagSet(uint flag);

        // Remove entries if they get older than 7 days
        bool RemoveExpiredJobs(uint days = 7);

        // Reorders Job Entries
        void ReorderJobEntries();

        // Load from storage file
        Task<bool> Load(IHPFileSystem fileSystem, bool bTestCase=false);

        // Save to storage file
        Task<uint> Save(IHPFileSystem fileSystem);

        //------------------------------------------------
        //  Properties

        DateTime LastWriteTime { get; }

        /// <summary>
        /// The version of the storage format that Load and Save use.
        /// </summary>
        uint Version { get; }

        // Return file name for storage
        string StorageFileName { get; }

        // Next unique entry id
        uint NextEntryID { get; }

        /// <summary>
        /// A uint used as bit flags. CountFlaggedEntries, SetFlagAllEntries and IsFlagSet take the
        /// same flag values.
        /// </summary>
        uint Flags { get; }

        /// <summary>
        /// Returns a mutable List, so callers can change entries without going through AddEntry.
        /// </summary>
        List<IConnectedRemoteJob> Entries { get; }
    }

}
