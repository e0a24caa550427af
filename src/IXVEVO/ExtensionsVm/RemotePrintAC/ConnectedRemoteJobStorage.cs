/*
 * Keeps remote print jobs in memory and persists them as one indented JSON file in the local
 * storage folder. Entries get increasing IDs from NextEntryID and carry bit flags. AddEntry marks
 * each new entry unseen, and MarkEntriesAsSeenByUser turns exactly the unseen ones into recently
 * added, so that mark lasts until the next such call. Load resets and then replaces the state from
 * the file; Save writes version, flags, next ID and entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IXVEVO.HpConnected;
using IXVEVO.Jarvis.DeviceSvcs.HpConnected;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.ExtensionsVm.RemotePrintAC
{
    /// <summary>
    /// The remote print jobs the user sent, kept as JSON in the app's storage folder. A job added
    /// is unseen until the activity list first shows it; it is marked recently added (flag 512)
    /// for that one showing.
    /// </summary>
    public class ConnectedRemoteJobStorage : IConnectedRemoteJobStorage
    {
        /// <summary>
        /// Distinct single-bit masks, so each can be set and tested on an entry's flags without
        /// touching the others.
        /// </summary>
        public const uint eAcked = 0x00000001;
        public const uint eHidden = 0x00000040;
        public const uint eRecentlyAdded = 0x00000200;
        public const uint eUnseen = 0x00000400;

        public DateTime LastWriteTime { get; private set; }

        public uint Version => 1;

        public string StorageFileName => "ConnectedRemoteJobs.json";

        /// <summary>
        /// Starts at 1 and only grows while adding, so a removed entry's ID is not handed out
        /// again; Reset puts it back to 1 and Load takes it from the file.
        /// </summary>
        public uint NextEntryID { get; private set; } = 1;

        public uint Flags { get; private set; }

        public List<IConnectedRemoteJob> Entries { get; private set; } = new List<IConnectedRemoteJob>();

        public void Reset()
        {
            Entries.Clear();
            NextEntryID = 1;
            Flags = 0;
        }

        public IConnectedRemoteJob FindEntry(uint entryID)
        {
            return Entries.FirstOrDefault(e => e.EntryID == entryID);
        }

        public IConnectedRemoteJob FindJobEntry(uint jobID)
        {
            return Entries.FirstOrDefault(e => e.JobID == jobID);
        }

        public void AddEntry(IConnectedRemoteJob entry)
        {
            // Post-increment: with NextEntryID 5 the entry gets ID 5 and the counter becomes 6.
            entry.EntryID = NextEntryID++;
            entry.SetFlag(eUnseen, true);
            Entries.Add(entry);
        }

        public void MarkEntriesAsSeenByUser()
        {
            foreach (var entry in Entries)
            {
                // Example: an entry added since the last call has unseen set, so it becomes
                // recently added; an entry already seen loses recently added.
                entry.SetFlag(eRecentlyAdded, entry.IsFlagSet(eUnseen));
                entry.SetFlag(eUnseen, false);
            }
        }

        public bool MarkEntryAckedByUser(uint entryID)
        {
            return FindEntry(entryID)?.SetFlag(eAcked, true) ?? false;
        }

        public bool MarkEntryHidden(uint entryID)
        {
            return FindEntry(entryID)?.SetFlag(eHidden, true) ?? false;
        }

        public int CountFlaggedEntries(uint flag)
        {
            return Entries.Count(e => e.IsFlagSet(flag));
        }

        public void SetFlagAllEntries(uint flag, bool state)
        {
            foreach (var entry in Entries)
            {
                entry.SetFlag(flag, state);
            }
        }

        public bool IsFlagSet(uint flag)
        {
            return Entries.Any(e => e.IsFlagSet(flag));
        }

        /// <summary>
        /// Drops the jobs started more than the days ago; true when it dropped one.
        /// </summary>
        public bool RemoveExpiredJobs(uint days = 7)
        {
            // Example: with the default 7 days, a job whose StartTime is eight days before now is
            // removed. Times are compared in local time.
            var oldest = DateTime.Now.AddDays(-days);
            return Entries.RemoveAll(e => e.StartTime < oldest) > 0;
        }

        /// <summary>
        /// The newest job first.
        /// </summary>
        public void ReorderJobEntries()
        {
            // Assigns a new sorted list, so a reference someone holds to the old Entries list no
            // longer follows it.
            Entries = Entries.OrderByDescending(e => e.StartTime).ToList();
        }

        /// <summary>
        /// Reads the stored jobs; true also when none are stored yet, false when the file cannot be
        /// read.
        /// </summary>
        public async Task<bool> Load(IHPFileSystem fileSystem, bool bTestCase = false)
        {
            var path = Path.Combine(fileSystem.GetLocalStorageFolderPath(), StorageFileName);
            // Resetting first means a missing file leaves an empty store with NextEntryID 1 rather
            // than whatever was loaded before.
            Reset();
            if (!File.Exists(path))
            {
                return true;
            }
            try
            {
                var stored = JObject.Parse(await File.ReadAllTextAsync(path));
                Flags = stored.Value<uint>("Flags");
                NextEntryID = stored.Value<uint>("NextEntryID");
                // Stored entries are deserialized as the concrete ConnectedRemoteJob type and then
                // exposed through the interface.
                Entries = stored["Entries"].ToObject<List<ConnectedRemoteJob>>().Cast<IConnectedRemoteJob>().ToList();
                LastWriteTime = File.GetLastWriteTime(path);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Default?.LogException(path, ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the jobs; gives how many it wrote.
        /// </summary>
        public async Task<uint> Save(IHPFileSystem fileSystem)
        {
            var folder = fileSystem.GetLocalStorageFolderPath();
            // Creates the folder when it is absent so the write does not fail for a missing
            // directory; the file is then overwritten whole.
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, StorageFileName);
            var stored = new JObject
            {
                ["Version"] = Version,
                ["Flags"] = Flags,
                ["NextEntryID"] = NextEntryID,
                ["Entries"] = JArray.FromObject(Entries)
            };
            await File.WriteAllTextAsync(path, stored.ToString(Formatting.Indented));
            LastWriteTime = File.GetLastWriteTime(path);
            return (uint)Entries.Count;
        }
    }
}
