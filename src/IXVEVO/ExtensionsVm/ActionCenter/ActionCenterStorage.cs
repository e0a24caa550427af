/*
 * Holds one printer's Action Center entries and storage-wide Flags in memory, and saves them to or
 * loads them from a JSON file in a folder named by model, then serial number. Only Flags and
 * Entries reach the file, since ModelName and SerialNumber are JsonIgnore. Those two are set by
 * the constructor or SetToDevice, which also clears everything, so the printer must be chosen
 * before Load, Save or GetLastWriteTime. Entries get IDs from AddEntry and carry per-entry flag
 * bits set by the Mark and SetFlag methods, and Update merges a set built from the printer's
 * alerts into the kept one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IXVEVO.ActionCenterVm.DataStructures;
using IXVEVO.CoreVm;
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using IXVEVO.Jarvis.Logger;
using IXVEVO.Jarvis.Storage;
using Newtonsoft.Json;

namespace IXVEVO.ExtensionsVm.ActionCenter
{
    /// <summary>
    /// The Action Center's alerts of one printer and what the user did with them, kept as JSON in
    /// ActionCenter.json of the printer's folder (its model, then its serial number) in the
    /// program's storage. Flags are the storage's own bits: 1 alert checking off, 4 IORefs shown,
    /// 16 no acknowledgment sent to the printer.
    /// </summary>
    public class ActionCenterStorage : IActionCenterStorage
    {
        private const string FileName = "ActionCenter.json";
        private const string TestFileName = "ActionCenterTest.json";
        private readonly IHPFileSystem _fileSystem;

        /// <summary>
        /// Starts empty for the given printer; the forced SetToDevice resets even when model and
        /// serial are both null.
        /// </summary>
        public ActionCenterStorage(IHPFileSystem fileSystem, string modelName, string serialNumber)
        {
            _fileSystem = fileSystem;
            Entries = new List<ActionCenterStorageEntry>();
            SetToDevice(modelName, serialNumber, true);
        }

        /// <summary>
        /// The alerts of the printer's alert table, none seen yet.
        /// </summary>
        public ActionCenterStorage(IHPFileSystem fileSystem, string modelName, string serialNumber, ProductAlertTable alertTable, SmartAppDeviceDataContract device)
            : this(fileSystem, modelName, serialNumber)
        {
            // A table without a list adds nothing; each alert gets its IORef from IORefUtils and
            // an ID from AddEntry.
            foreach (var alert in alertTable.ProductAlertsList ?? new List<ProductAlert>())
            {
                AddEntry(new ActionCenterStorageEntry(alert, IORefUtils.GetAlertIORef(alert, device)));
            }
        }

        [JsonIgnore]
        public string ModelName { get; private set; }

        [JsonIgnore]
        public string SerialNumber { get; private set; }

        public uint Flags { get; set; }

        public List<ActionCenterStorageEntry> Entries { get; set; }

        /// <summary>
        /// Takes the other's printer, flags and entries. Entries becomes a new list holding the
        /// same entry objects, so adding to or removing from either list leaves the other alone.
        /// </summary>
        public void Copy(ActionCenterStorage rhs)
        {
            ModelName = rhs.ModelName;
            SerialNumber = rhs.SerialNumber;
            Flags = rhs.Flags;
            Entries = rhs.Entries.ToList();
        }

        public void Reset()
        {
            Flags = 0;
            Entries = new List<ActionCenterStorageEntry>();
        }

        /// <summary>
        /// The entry gets the next ID.
        /// </summary>
        public void AddEntry(ActionCenterStorageEntry entry)
        {
            // One more than the highest ID held, or 1 when empty: IDs 1, 2 and 5 give 6. Any ID
            // the entry already had is overwritten, and once Update removes the highest entry its
            // ID can be given out again.
            entry.ID = Entries.Count == 0 ? 1 : Entries.Max(e => e.ID) + 1;
            Entries.Add(entry);
        }

        public ActionCenterStorageEntry FindEntry(uint ID)
        {
            return Entries.FirstOrDefault(e => e.ID == ID);
        }

        public void SetToDevice(string modelName, string serialNumber, bool bForce = false)
        {
            // Choosing the same model and serial keeps everything; any difference, or bForce,
            // clears flags and entries.
            if (bForce || modelName != ModelName || serialNumber != SerialNumber)
            {
                ModelName = modelName;
                SerialNumber = serialNumber;
                Reset();
            }
        }

        public void MarkEntriesAsSeenByUser()
        {
            // Sets entry bit 16 on every entry, whatever its source.
            SetFlagAllEntries(16u, true);
        }

        public bool MarkEntryAckedByUser(uint ID)
        {
            return MarkEntry(ID, 128u);
        }

        public bool MarkEntryDeleted(uint ID)
        {
            return MarkEntry(ID, 64u);
        }

        public bool MarkEntryDevAckSent(uint ID)
        {
            return MarkEntry(ID, 256u);
        }

        public int CountFlaggedEntries(uint flag)
        {
            return Entries.Count(e => e.IsFlagSet(flag));
        }

        /// <summary>
        /// The alerts the list shows (one an IORef, none deleted) without the flag.
        /// </summary>
        public int GetAlertIndicatorCount(uint flag)
        {
            // Counts distinct IORefs, not entries. Entries with IORefs 7, 7 and 9, none carrying
            // bit 64 (the bit MarkEntryDeleted sets) or flag, give 2; an IORef of 0 is never
            // counted.
            return Entries.Where(e => e.IORef > 0 && !e.IsFlagSet(64u) && !e.IsFlagSet(flag)).Select(e => e.IORef).Distinct().Count();
        }

        public void SetFlagAllEntries(uint flag, bool state, bool bOnlyDevEntries = false)
        {
            // With bOnlyDevEntries false every entry changes; with true only entries from the
            // printer change.
            foreach (var entry in Entries.Where(e => e.FromDevice || !bOnlyDevEntries))
            {
                entry.SetFlag(flag, state);
            }
        }

        public void SetFlagByIORef(uint ioRef, uint flag, bool state = true)
        {
            foreach (var entry in Entries.Where(e => e.IORef == ioRef))
            {
                entry.SetFlag(flag, state);
            }
        }

        public bool IsFlagSet(uint flag)
        {
            // Every bit of flag must be set: Flags 5 with flag 4 is true, with flag 6 false, and
            // flag 0 is always true.
            return (Flags & flag) == flag;
        }

        /// <summary>
        /// An alert the printer still reports keeps what the user did with it, one it no longer
        /// reports goes, a new one comes unseen. True when anything changed.
        /// </summary>
        public bool Update(ActionCenterStorage acsFromDevice)
        {
            var changed = false;
            // Only entries from the printer can be dropped; ToList takes a copy, so removing
            // entries does not disturb the enumeration.
            foreach (var gone in Entries.Where(e => e.FromDevice && !acsFromDevice.Entries.Any(e.IsSameAlert)).ToList())
            {
                Entries.Remove(gone);
                changed = true;
            }
            foreach (var reported in acsFromDevice.Entries)
            {
                var kept = Entries.FirstOrDefault(reported.IsSameAlert);
                if (kept == null)
                {
                    // The reported entry object itself is added and gets a new ID here.
                    AddEntry(reported);
                    changed = true;
                }
                else
                {
                    // A change of severity or priority counts as a change; new UserActions are
                    // copied but alone do not make the result true. The kept entry's flags stay as
                    // they were.
                    changed |= kept.Severity != reported.Severity || kept.Priority != reported.Priority;
                    kept.Severity = reported.Severity;
                    kept.Priority = reported.Priority;
                    kept.UserActions = reported.UserActions;
                }
            }
            return changed;
        }

        /// <summary>
        /// DateTime.MinValue while there is no file.
        /// </summary>
        public async Task<DateTime> GetLastWriteTime()
        {
            // Getting the folder creates the model and serial folders when they are missing, even
            // just to read the time.
            var folder = await GetFolderAsync();
            if (await folder.CheckExistsAsync(FileName) != JStorageExistenceCheckResult.FileExists)
            {
                return DateTime.MinValue;
            }
            return File.GetLastWriteTimeUtc((await folder.GetFileAsync(FileName)).FullPath);
        }

        public async Task<bool> Load(bool bTestCase = false)
        {
            // The test name is only read here; Save always writes the normal file.
            var name = bTestCase ? TestFileName : FileName;
            try
            {
                var folder = await GetFolderAsync();
                if (await folder.CheckExistsAsync(name) == JStorageExistenceCheckResult.FileExists)
                {
                    using (var reader = new StreamReader(await (await folder.GetFileAsync(name)).OpenAsync(JStorageFileAccess.Read)))
                    {
                        // The JSON fills a fresh object for the same printer, so a parse that
                        // fails part-way leaves this one untouched; Copy runs only after it
                        // succeeds.
                        var stored = new ActionCenterStorage(_fileSystem, ModelName, SerialNumber);
                        JsonConvert.PopulateObject(await reader.ReadToEndAsync(), stored);
                        Copy(stored);
                        return true;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                // Only IO and JSON errors are caught and logged; other exceptions propagate to the
                // caller.
                LogHelper.Default?.LogException(name, e);
            }
            // A missing file or a caught error clears flags and entries and returns false.
            Reset();
            return false;
        }

        /// <summary>
        /// The number of bytes written.
        /// </summary>
        public async Task<uint> Save()
        {
            var folder = await GetFolderAsync();
            // Replacing the file leaves no tail of a longer older file.
            var file = await folder.CreateFileAsync(FileName, JStorageCreationCollisionOption.ReplaceExisting);
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this, Formatting.Indented));
            using (var stream = await file.OpenAsync(JStorageFileAccess.ReadWrite))
            {
                await stream.WriteAsync(bytes, 0, bytes.Length);
            }
            // The count is of the UTF-8 bytes of the indented JSON, not of characters.
            return (uint)bytes.Length;
        }

        /// <summary>
        /// Sets the bit on the entry with that ID; false when no entry has that ID.
        /// </summary>
        private bool MarkEntry(uint ID, uint flag)
        {
            var entry = FindEntry(ID);
            entry?.SetFlag(flag);
            return entry != null;
        }

        private async Task<IHPFolder> GetFolderAsync()
        {
            var folder = await _fileSystem.GetLocalStorageFolderAsync();
            // A null model or serial becomes an empty folder name.
            folder = await folder.CreateFolderAsync(ModelName ?? string.Empty, JStorageCreationCollisionOption.OpenIfExists);
            return await folder.CreateFolderAsync(SerialNumber ?? string.Empty, JStorageCreationCollisionOption.OpenIfExists);
        }
    }
}
