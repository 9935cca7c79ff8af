/*
 * Keeps a per-account cache of battle records and full battle logs, and converts battles to and
 * from a compact little-endian binary layout. Server payloads enter through AddFastLog, AddResult
 * and SaveFullLog, which fill Record entries in the shared _replayData dictionary: battle IDs of
 * 16 characters use the binary reader ParseResult2, and other IDs are read as JSON. LoadResults
 * and SaveResults move that dictionary to and from an index file named after the account GUID,
 * while SaveFullLog and FetchFullLog do the same for one battle's three data blocks. On the write
 * side, PrepareWrite sorts the defender's buildings and heroes into a PreData, and WriteMap,
 * WriteHero and WriteResult then emit the byte layouts. InitFullLog reverses those layouts through
 * _MapReader and _InitMap2, and their read order must mirror the write order, because map bytes
 * and per-building extras are read in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using CustomPlugins;


using UnityEngine;

#pragma warning disable 612, 618


namespace ValvaTix.Replay
{
    /// <summary>
    /// Singleton holding the record cache; most members are static and reach the single instance
    /// through Instance or _inst.
    /// </summary>
    class Manager : Singleton<Manager>
    {
        /// <summary>
        /// Account GUID as 16 bytes for the loaded index; null until LoadResults runs with a
        /// non-empty GUID. It names the index file, is passed to the cache file reader and writer,
        /// and stops LoadResults from reloading while it matches.
        /// </summary>
        private byte[] _GUID;
        /// <summary>
        /// Bit mask with one bit per ResultClass value, set by ResultGot and tested by IsResultGot;
        /// for example, class value 2 sets bit 0x4.
        /// </summary>
        private int _resultGot;
        /// <summary>
        /// All known records keyed by battle ID, filled from the index file and from server
        /// payloads; entries of class Other live only in memory, since SaveResults skips them.
        /// </summary>
        private Dictionary<string, Record> _replayData = new Dictionary<string, Record>();

        /// <summary>
        /// Creates or reuses a Defence record from a short server entry and overwrites its time and
        /// the opponent's name, AP change and head; Convert turns a missing numeric key into 0.
        /// </summary>
        public Record AddFastLog(string battleId, Hashtable data)
        {
            Record rec = _GetOrNewRecord(battleId, ResultClass.Defence);
            rec.Time = Convert.ToInt64(data["t"]);
            Record.Player op = rec.Opponent;
            op.Name = (string)data["name"];
            op.APChange = Convert.ToInt32(data["ap"]);
            op.Head = (EFObjectID)Convert.ToInt32(data["head"]);
            return rec;
        }
        /// <summary>
        /// The player fields come from the hashtable itself and the battle body from the base64
        /// string under data. A battle ID of exactly 16 characters selects the binary layout read
        /// by ParseResult2, and any other length treats the bytes as UTF-8 JSON. The mere presence
        /// of key r marks the battle as revenged.
        /// </summary>
        public void AddResult(string battleId, Hashtable data, ResultClass clz)
        {
            Record rec = _GetOrNewRecord(battleId, clz);
            ParsePlayer(data, rec.Opponent);
            var bindata = Convert.FromBase64String((string)data["data"]);
            if (battleId.Length != 16)
            {
                ParseResultLegacy(rec, _JsonDecode(bindata), data.ContainsKey("r"));
            }
            else
            {
                ParseResult2(rec, bindata, data.ContainsKey("r"));
            }
        }
        /// <summary>
        /// Reads the binary result header of a battle between two other players, filling the
        /// attacker from atk and the defender from def, and returns the offset just past that
        /// header so SaveFullLog can drop it. IDs that are not 16 characters long throw.
        /// </summary>
        private int AddOtherResult(string battleId, Hashtable data, byte[] result)
        {
            if (battleId.Length != 16)
            {
                throw new Exception("Legacy battle");
            }
            Record rec = _GetOrNewRecord(battleId, ResultClass.Other);
            ParsePlayer((Hashtable)data["atk"], rec.Opponent);
            ParsePlayer((Hashtable)data["def"], rec.AnotherPlayer);
            int offset = ParseResult2(rec, result, false);
            // For NPC battles the player tables are removed so that SaveFullLog, which stores the
            // remaining hashtable as RawData, does not persist them.
            if (rec.IsNPC)
            {
                data.Remove("atk");
                data.Remove("def");
            }
            return offset;
        }
        /// <summary>
        /// Loads the current account's index into _replayData, at most once per GUID, dropping
        /// records that are too old and trimming each class to 30.
        /// </summary>
        public static void LoadResults()
        {
            string szGuid = XCPlayerManager.Me.GUID;
            // Without a GUID for the current player nothing is loaded, and the dictionary stays as
            // it was.
            if (string.IsNullOrEmpty(szGuid))
            {
                return;
            }

            var me = Instance;
            byte[] guid = Manager.GUID_S2BA(szGuid);
            // Same GUID as the loaded index, so the dictionary is already current. _GUID is set
            // before reading, so a failed read also counts as loaded for this GUID.
            if (me._GUID != null && Manager.BinEqual(me._GUID, guid))
            {
                return;
            }
            me._GUID = guid;

            var records = me._replayData;
            records.Clear();

            long timeNow = EFGlobal.ServerTimeStamp;
            // Counts kept records per class for the trimming pass below; it has slots for class
            // values 0 and 1 only.
            int[] classCounter = new int[2];

            // load
            using (var reader = me._GetCacheFile() as BinaryReader)
            {
                // No index file, or a wrapper that is not a BinaryReader: start with an empty
                // dictionary.
                if (reader == null)
                {
                    return;
                }

                try
                {
                    while (true)
                    {
                        string id;
                        try
                        {
                            // The file is a sequence of battle ID strings each followed by a
                            // Record; running out of data while reading the next ID is the normal
                            // end of the file.
                            id = reader.ReadString();
                        }
                        catch (EndOfStreamException)
                        {
                            break;
                        }
                        Record rec = Record.Deserialize(reader);
                        // Records whose Time lies more than 2592000 behind the server time are
                        // dropped on load, and they vanish from the file at the next SaveResults.
                        if (timeNow - rec.Time > 2592000L)
                        {
                            continue;
                        }
                        // The ID comes from the key string stored before each record.
                        rec.Id = id;
                        records[id] = rec;
                        ++classCounter[(int)rec.Class];
                    }
                }
                catch (Exception)
                {
                    // Any other failure, including running out of data inside a record, treats the
                    // file as corrupt: it is closed and deleted, and the in-memory index is
                    // emptied.
                    me._DelCacheFile(reader);
                    records.Clear();
                    return;
                }
            }

            // auto clean
            bool need = false;
            for (int i = 0; i < classCounter.Length; ++i)
            {
                int count = classCounter[i];
                // Keeps at most 30 records per class. GetRecords sorts newest first, so entries
                // from index 30 on are the oldest. For example, 34 Defence records remove li[30]
                // to li[33], four in all, and the trimmed index is written back.
                if (count > 30) // max records
                {
                    var li = GetRecords((ResultClass)i);
                    for (int j = 30; j < count; ++j)
                    {
                        records.Remove(li[j].Id);
                    }
                    need = true;
                }
            }
            if (need)
            {
                SaveResults();
            }
        }
        /// <summary>
        /// Rewrites the whole index file from _replayData as key and Record pairs, the layout
        /// LoadResults reads; it does nothing before a GUID is loaded. Exceptions are logged
        /// through EFFileLog instead of propagating.
        /// </summary>
        public static void SaveResults()
        {
            try
            {
                var me = Instance;
                if (me._GUID == null)
                {
                    return;
                }

                using (var writer = me._GetCacheFile(true) as BinaryWriter)
                {
                    foreach (var kvp in me._replayData)
                    {
                        var rec = kvp.Value;
                        if (rec.Class == ResultClass.Other)
                        {
                            continue;
                        }
                        writer.Write(kvp.Key);
                        rec.Serialize(writer);
                    }
                }
            }
            catch (Exception x)
            {
                var fileLogger = EFGlobal.instance.GetComponent<EFFileLog>();
                if (fileLogger != null)
                {
                    fileLogger.LogCallBack(x.Message, x.StackTrace, LogType.Exception);
                }
            }
        }
        /// <summary>
        /// Reads a stored battle log: three length-prefixed blocks in SaveFullLog's order, then the
        /// Record appended after them, but only when the in-memory record is missing or not
        /// detailed. Returns null when no file exists, when the file ends before that record, or on
        /// any other read failure; in the last case the file is also deleted.
        /// </summary>
        public static FullLog FetchFullLog(string battleId)
        {
            using (var reader = Instance._GetCacheFile(false, battleId) as BinaryReader)
            {
                if (reader == null)
                {
                    return null;
                }

                try
                {
                    FullLog fl = new FullLog
                    {
                        ID = battleId,
                        ReplayData = _ReadBlockData(reader),
                        RawData = _ReadBlockData(reader),
                        HeroData = _ReadBlockData(reader)
                    };

                    Record rec = GetRecord(battleId);
                    if (rec == null || !rec.IsDetail)
                    {
                        try
                        {
                            // Replaces any existing entry, so later GetRecord calls such as the
                            // one in InitFullLog see the stored detail record.
                            _inst._replayData[battleId] = Record.Deserialize(reader);
                        }
                        catch (EndOfStreamException)
                        {
                            // A log saved without a result has no record after the blocks; with no
                            // usable record in memory the log is reported as unavailable, but the
                            // file is kept.
                            return null;
                        }
                    }

                    return fl;
                }
                catch (Exception)
                {
                    Instance._DelCacheFile(reader, battleId);
                    return null;
                }
            }
        }
        /// <summary>
        /// Builds a FullLog from a server payload and writes it to a per-battle cache file. With
        /// withResult the decoded bytes start with a result header, which AddOtherResult parses
        /// into an Other record, and only the bytes after it are kept as ReplayData.
        /// </summary>
        public static FullLog SaveFullLog(string battleId, Hashtable data, bool withResult)
        {
            var fl = new FullLog { ID = battleId };
            try
            {
                byte[] replay = Convert.FromBase64String((string)data["data"]);
                if (withResult)
                {
                    var offset = Instance.AddOtherResult(battleId, data, replay);
                    // For example, a 500-byte payload whose header ends at offset 120 keeps bytes
                    // 120 to 499, 380 in all.
                    replay = BinSlice(replay, offset, replay.Length - offset);
                }
                fl.ReplayData = replay;

                byte[] raw;
                Record rec = GetRecord(battleId);
                // The record must already exist, from AddOtherResult or an earlier AddResult.
                // Otherwise the exception is caught below, and the partly filled FullLog is still
                // returned.
                if (rec.IsNPC)
                {
                    // NPC maps travel as JSON: the hashtable minus the code and data keys is kept
                    // as is in memory and stored on disk as UTF-8 JSON; _InitMapLegacy accepts
                    // either form.
                    data.Remove("code");
                    data.Remove("data");
                    fl.RawData = data;
                    raw = Encoding.UTF8.GetBytes(Json.Encode(data));
                }
                else
                {
                    // Other battles carry the map and an optional hero table as base64 bytes. A
                    // missing hero key leaves HeroData null, which is written as a zero-length
                    // block.
                    fl.RawData = raw = Convert.FromBase64String((string)data["map"]);
                    if (data.ContainsKey("hero"))
                    {
                        fl.HeroData = Convert.FromBase64String((string)data["hero"]);
                    }
                }

                // File layout: replay block, raw map block, hero block, then the Record only when
                // withResult; FetchFullLog reads that Record back only when it needs it.
                using (var writer = Instance._GetCacheFile(true, battleId) as BinaryWriter)
                {
                    _WriteBlockData(writer, fl.ReplayData);
                    _WriteBlockData(writer, raw);
                    _WriteBlockData(writer, fl.HeroData);
                    if (withResult)
                    {
                        rec.Serialize(writer);
                    }
                }
            }
            catch (Exception x)
            {
                var fileLogger = EFGlobal.instance.GetComponent<EFFileLog>();
                if (fileLogger != null)
                {
                    fileLogger.LogCallBack(x.Message, x.StackTrace, LogType.Exception);
                }
            }

            return fl;
        }
        /// <summary>
        /// Lists the battle IDs of detailed records in the given class, in dictionary order.
        /// </summary>
        public static ArrayList GetDetailIds(ResultClass clz)
        {
            var li = new ArrayList();
            var records = Instance._replayData;
            foreach (var kvp in records)
            {
                var rec = kvp.Value;
                if (rec.IsDetail && rec.Class == clz)
                {
                    li.Add(kvp.Key);
                }
            }
            return li;
        }
        public static bool IsResultGot(ResultClass clz)
        {
            // Tests the bit set by ResultGot. C# masks an int shift count to its low five bits, so
            // this and ResultGot address the same bit.
            if ((Instance._resultGot & (1 << (int)clz)) == 0)
            {
                return false;
            }
            return true;
        }
        public static void ResultGot(ResultClass clz)
        {
            // The shift count is masked to 0 to 31, so the bit always lies within the int.
            Instance._resultGot |= 1 << ((int)clz & 0x1f);
        }
        public static void ResetResultGot()
        {
            // Clears all flags without creating the singleton when none exists yet.
            if (_inst != null)
            {
                _inst._resultGot = 0;
            }
        }
        public static Record GetRecord(string battleId)
        {
            Record rec;
            // Leaves rec null for unknown IDs.
            Instance._replayData.TryGetValue(battleId, out rec);
            return rec;
        }
        /// <summary>
        /// Returns the class's records newest first through Record.TimeDescSort; the trimming in
        /// LoadResults relies on this order.
        /// </summary>
        public static List<Record> GetRecords(ResultClass clz)
        {
            var li = new List<Record>();
            var records = _inst._replayData;
            foreach (var kvp in records)
            {
                if (kvp.Value.Class == clz)
                {
                    li.Add(kvp.Value);
                }
            }
            Record.TimeDescSort(li);
            return li;
        }
        /// <summary>
        /// Counts Defence and Attack records whose Time is strictly greater than time; Other
        /// records and those at or before time are not counted.
        /// </summary>
        internal static int GetUnreadRecordCount(int time)
        {
            int count = 0;
            var records = Instance._replayData;
            foreach (var kvp in records)
            {
                var rec = kvp.Value;
                if (rec.Time <= time)
                {
                    continue;
                }
                if (rec.Class == ResultClass.Defence || rec.Class == ResultClass.Attack)
                {
                    ++count;
                }
            }
            return count;
        }
        /// <summary>
        /// Builds an Attack record for the battle just fought from the live player, opponent,
        /// battle data and battle scene manager, then adds it to the index and saves the index.
        /// </summary>
        internal static void GenerateAttackRecord()
        {
            XCPlayerManager mng = XCPlayerManager.instance;
            BattleData bd = mng.battleData;
            PlayerData pd0 = mng.Player;
            PlayerData pd1 = mng.Opponent;
            XCBattleSceneManager bsm = (XCBattleSceneManager)EFCamera.instance.activeSceneManager;
            int star = bsm.star;
            // Time is taken from bd.RandSeed; stars, destruction and plundered amounts come from
            // the scene manager.
            var rec = new Record
            {
                Id = bd.BattleID,
                Class = ResultClass.Attack,
                Time = bd.RandSeed,
                Destroy = bsm.overallDamageRatio,
                Type = CurrentBattleType,
                Version = Record.ToIntVersion(Config.Version),
                Gold = bsm.goldPlundered,
                Food = bsm.foodPlundered,
                Star = star
            };
            // The flag bits match those _WriteResult writes into the binary header: 0x10 for NPC,
            // 0x1 when the attacker has a union, 0x2 when the defender has one.
            if (bd.IsNPC)
            {
                rec.Flag |= 0x10;
            }
            if (pd0.GuildInfo.HasGuild)
            {
                rec.Flag |= 0x1;
            }
            if (pd1.GuildInfo.HasGuild)
            {
                rec.Flag |= 0x2;
            }
            var ed = rec.Opponent;
            ed.ID = GUID_S2BA(pd1.GUID);
            ed.Name = pd1.GetNickName();
            ed.Head = pd1.CurLogo;
            ed.AP = pd1.GetAcheivePoint();
            // The AP change is picked by star count masked to 0 to 3; for example, star 2 reads
            // AttackPoints[2].
            ed.APChange = bd.AttackPoints[star & 0x3];
            ed.InitUnion(pd1.GuildInfo);
            bsm.GetAttackerArmy(pd0, rec);
            // Loads the index for the current GUID first, so that SaveResults writes the new
            // record together with the existing ones; Dictionary.Add throws if the battle ID is
            // already present.
            LoadResults();
            _inst._replayData.Add(rec.Id, rec);
            SaveResults();
        }
        /// <summary>
        /// When ret is true, deletes cached files in the ReplayData folder, keeping only the index
        /// files of other accounts; all exceptions are swallowed.
        /// </summary>
        internal static void ClearAll(Boolean ret)
        {
            if (ret == false)
            {
                return;
            }

            try
            {
                string path = Path.Combine(Application.temporaryCachePath, "ReplayData");
                if (!Directory.Exists(path))
                {
                    return;
                }

                // The current account's index name: null without an instance, the player's GUID
                // string before anything is loaded, and otherwise _GUID as 32 lowercase hex
                // digits.
                string guid = _inst == null ? null : _inst._GUID == null ? XCPlayerManager.Me.GUID : GUID_BA2S(_inst._GUID);
                var files = Directory.GetFiles(path);
                for (int i = 0; i < files.Length; ++i)
                {
                    var file = files[i];
                    var filename = Path.GetFileName(file);
                    // Names of exactly 32 characters are account index files, and those of other
                    // accounts are kept. Every other file, battle logs included, is deleted, as is
                    // the current account's index. With guid null every 32-character file
                    // survives.
                    if (filename.Length == 32 && filename != guid)
                    {
                        continue;
                    }
                    File.Delete(file);
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Parses a GUID string into 16 bytes: 32 hex digits directly, or 36 characters only if
        /// removing the dashes leaves 32. Any other length throws ArgumentException, and a non-hex
        /// digit throws from _C2I.
        /// </summary>
        public static byte[] GUID_S2BA(string guid)
        {
            switch (guid.Length)
            {
                case 32:
                    return _32GUID2BA(guid);
                case 36:
                    guid = guid.Replace("-", string.Empty);
                    if (guid.Length == 32)
                    {
                        return _32GUID2BA(guid);
                    }
                    break;
            }
            throw new ArgumentException("guid");
        }
        /// <summary>
        /// GUID_BA2S的长度参数
        /// </summary>
        public static class IDType
        {
            public const int Guild = 36;    //!< 帝国ID: 带'-'的大写格式
        }
        /// <summary>
        /// Formats 16 bytes as 32 lowercase hex digits or, with size 36, as uppercase 8-4-4-4-12
        /// groups; any other size throws. Each dash position counts the dashes inserted before it,
        /// so the second dash lands after 8 digits, a dash and 4 digits.
        /// </summary>
        public static string GUID_BA2S(byte[] guid, int size = 32)
        {
            if (guid.Length != 16)
            {
                throw new ArgumentException("guid");
            }
            var sb = new StringBuilder(size);
            for (int i = 0; i < guid.Length; ++i)
            {
                int ch = guid[i];
                int val = ch >> 4;
                // Turns each nibble into a hex digit: 0 to 9 become '0' to '9' and 10 to 15 become
                // 'a' to 'f', so byte 0x3c gives "3c".
                sb.Append((char)(val <= 9 ? '0' + val : 'a' + val - 10));
                val = ch & 0xf;
                sb.Append((char)(val <= 9 ? '0' + val : 'a' + val - 10));
            }
            switch (size)
            {
                case 32:
                    return sb.ToString();
                case 36:
                    sb.Insert(8, '-');
                    sb.Insert(13, '-');
                    sb.Insert(18, '-');
                    sb.Insert(23, '-');
                    return sb.ToString().ToUpperInvariant();
            }
            throw new ArgumentOutOfRangeException("size");
        }
        /// <summary>
        /// Reads two characters per byte, high nibble first; the string needs at least 32
        /// characters.
        /// </summary>
        private static byte[] _32GUID2BA(string guid)
        {
            int ignore = 0;
            var bin = new byte[16];
            for (int i = 0; i < 16; ++i)
            {
                char c1 = guid[ignore++];
                char c2 = guid[ignore++];
                bin[i] = (byte)((_C2I(c1) << 4) | _C2I(c2));
            }
            return bin;
        }
        /// <summary>
        /// Accepts hex digits in either case; anything else throws.
        /// </summary>
        private static int _C2I(char c)
        {
            if (c >= '0' && c <= '9')
            {
                return c - '0';
            }
            if (c >= 'a' && c <= 'f')
            {
                return 10 + (c - 'a');
            }
            if (c >= 'A' && c <= 'F')
            {
                return 10 + (c - 'A');
            }
            throw new ArgumentOutOfRangeException("c");
        }
        /// <summary>
        /// The same reference, including both null, counts as equal; otherwise both arrays must be
        /// non-null.
        /// </summary>
        internal static bool BinEqual(byte[] b1, byte[] b2)
        {
            if (b1 == b2)
            {
                return true;
            }
            if (b1.Length != b2.Length)
            {
                return false;
            }
            for (int i = 0; i < b1.Length; ++i)
            {
                if (b1[i] != b2[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Copies length bytes starting at start into a new array; a range outside data throws.
        /// </summary>
        internal static byte[] BinSlice(byte[] data, int start, int length)
        {
            var buffer = new byte[length];
            Buffer.BlockCopy(data, start, buffer, 0, length);
            return buffer;
        }
        /// <summary>
        /// Opens the index file (battleId null) or a battle's log file through
        /// WorseAgent.GetResultWR and returns the wrapper for the caller to cast. Files live in
        /// temporaryCachePath/ReplayData when that folder exists, and otherwise directly in
        /// temporaryCachePath with an RP prefix.
        /// </summary>
        private IDisposable _GetCacheFile(bool write = false, string battleId = null)
        {
            string tempPath = Application.temporaryCachePath;
            string path = Path.Combine(tempPath, "ReplayData");
            string preFix = String.Empty;
            if (!Directory.Exists(path))
            {
                path = tempPath;
                preFix = "RP";
            }

            string file = battleId ?? GUID_BA2S(_GUID);
            file = Path.Combine(path, preFix + file);

            // The byte array passed along is the account GUID, except for battle IDs not 16
            // characters long, which are GUID strings themselves and are converted.
            byte[] guid = _GUID;
            if (battleId != null && battleId.Length != 16)
            {
                guid = Manager.GUID_S2BA(battleId);
            }

            // Reading returns null when the file is absent; it passes mode 1 for the index and for
            // non-16-character battle IDs, and mode 0 for 16-character ones. Writing passes mode 2
            // for 16-character battle IDs and 3 otherwise.
            if (write == false)
            {
                return File.Exists(file)
                    ? WorseAgent.GetResultWR(file, battleId == null || battleId.Length != 16 ? 1 : 0, guid)
                    : null;
            }

            return WorseAgent.GetResultWR(file, battleId != null && battleId.Length == 16 ? 2 : 3, guid);
        }
        /// <summary>
        /// Closes the reader and deletes the file it read. Only the ReplayData folder is checked,
        /// and the name is built without the RP prefix.
        /// </summary>
        private void _DelCacheFile(BinaryReader reader, string battleId = null)
        {
            reader.Close();
            string tempPath = Application.temporaryCachePath;
            string path = Path.Combine(tempPath, "ReplayData");
            if (!Directory.Exists(path))
            {
                return;
            }

            battleId = battleId ?? GUID_BA2S(_GUID);
            battleId = Path.Combine(path, battleId);
            if (!File.Exists(battleId))
            {
                return;
            }
            File.Delete(battleId);
        }
        /// <summary>
        /// Returns the record for battleId, creating it with the given class when absent; an
        /// existing record is kept, but its class is overwritten.
        /// </summary>
        private Record _GetOrNewRecord(string battleId, ResultClass clz)
        {
            Record rec;
            if (_replayData.TryGetValue(battleId, out rec) == false)
            {
                _replayData.Add(battleId, rec = new Record { Id = battleId, Class = clz });
            }
            else if (rec.Class != clz)
            {
                rec.Class = clz; // 从记录中恢复
            }
            return rec;
        }
        /// <summary>
        /// Reads a block written by _WriteBlockData; a length of 0 or less yields null, so an empty
        /// array comes back as null.
        /// </summary>
        private static byte[] _ReadBlockData(BinaryReader reader)
        {
            int n = reader.ReadInt32();
            return n <= 0
                ? null
                : reader.ReadBytes(n);
        }
        private static void _WriteBlockData(BinaryWriter writer, byte[] data)
        {
            if (data != null)
            {
                writer.Write(data.Length);
                writer.Write(data);
            }
            else
            {
                writer.Write(0);
            }
        }
        /// <summary>
        /// Decodes UTF-8 JSON; a result that is not an object yields null.
        /// </summary>
        private static Hashtable _JsonDecode(byte[] bastr)
        {
            return Json.Decode(Encoding.UTF8.GetString(bastr)) as Hashtable;
        }
        /// <summary>
        /// Little-endian 24-bit unsigned value; for example, bytes 0x10 0x27 0x00 give 10000.
        /// </summary>
        private static int _ToUInt24(byte[] data, int offset)
        {
            return data[offset] | (data[offset + 1] << 8) | (data[offset + 2] << 16);
        }
        /// <summary>
        /// Reads one 5-byte equipment entry as WriteHero writes it. An int32 item code, formatted
        /// as 7 uppercase hex digits (0xA1B2C gives "00A1B2C"), selects the config. A flag byte
        /// follows: its low 7 bits are the level, and its top bit sets rif to 120 past server time,
        /// so 0x85 gives level 5 with rif set. Unknown codes or non-equipment configs throw.
        /// </summary>
        internal static Item DeserializeEquipment(ItemAssets IA, byte[] data, ref int p)
        {
            int cd = _ReadInt32(data, ref p);
            string cs = cd.ToString("X7");
            var itCf = IA.getItemConfig(cs);
            if (itCf == null)
            {
                throw new Exception("Invalid Item Code " + cs);
            }
            if ((itCf as EquipmentConfig) == null)
            {
                throw new Exception("Invalid Config Type " + cs);
            }
            int flags = data[p++];
            return new Equipment
            {
                item_guid = cs,
                item_code = cs,
                level = flags & 0x7f,
                place = 1,
                position = (int)((EquipmentConfig)itCf).part,
                stack = 1,
                ItCf = itCf,
                rif = (flags & 0x80) != 0 ? (int)EFGlobal.ServerTimeStamp + 120 : 0
            };
        }
        /// <summary>
        /// Maps the game manager's battle type onto the record's BattleType; types not listed give
        /// Undefined.
        /// </summary>
        internal static BattleType CurrentBattleType
        {
            get
            {
                switch (EFGameManager.instance.battleType)
                {
                    case EFGameManager.BattleType.NormalBattle:
                        return BattleType.Match;
                    case EFGameManager.BattleType.AppointBattle:
                        return BattleType.Revenge;
                    case EFGameManager.BattleType.ChallengeBattle:
                        return BattleType.Challenge;
                    case EFGameManager.BattleType.CityBattle:
                        return BattleType.Citywar;
                    case EFGameManager.BattleType.TryBattle:
                        return BattleType.Friend;
                }
                return BattleType.Undefined;
            }
        }

#region replay data encoding
        /// <summary>
        /// The defender's layout as grouped by PrepareWrite for WriteMap and
        /// _WriteDefenderBuildingSP: the four unique buildings, walls by level, defending heroes,
        /// decoration or nature objects by type, and all other objects sorted by position.
        /// </summary>
        public class PreData
        {
            public ObjectData mTownCenter;
            public ObjectData mCastle;
            public ObjectData mShrine;
            public ObjectData mLab;
            public Dictionary<int, List<ObjectData>> mWalls = new Dictionary<int, List<ObjectData>>();
            public List<ObjectData> mHeros = new List<ObjectData>();
            public Dictionary<int, List<ObjectData>> mObjects = new Dictionary<int, List<ObjectData>>();
            public List<ObjectData> mOthers = new List<ObjectData>();
        }
        /// <summary>
        /// Table-driven CRC-32 calculator.
        /// </summary>
        internal sealed class Crc32Provider
        {
            private uint[] _t;

            public Crc32Provider()
            {
                // Builds the 256-entry lookup table by shifting each byte value right eight times
                // and XORing in poly whenever the bit shifted out was 1.
                uint poly = 0xEDB88320;
                uint[] table = new uint[256];
                for (int i = 0; i < 256; i++)
                {
                    uint r = (uint)i;
                    for (int j = 0; j < 8; j++)
                        if ((r & 1) != 0)
                            r = (r >> 1) ^ poly;
                        else
                            r >>= 1;
                    table[i] = r;
                }
                _t = table;
            }

            /// <summary>
            /// Computes the checksum of size bytes from offset, starting from all ones and
            /// inverting the result.
            /// </summary>
            public uint Process(byte[] data, int offset, int size)
            {
                uint crc = 0xffffffff;
                uint[] table = _t;
                size += offset;
                for (int n = offset; n < size; n++)
                    crc = (crc >> 8) ^ table[(crc & 0xFF) ^ data[n]];
                return crc ^ 0xffffffff;
            }
        }
        /// <summary>
        /// Turns a binary map block into the list of hashtables used as build data. input is the
        /// map, while rdata and roffset, passed per call, walk the per-building extras in the
        /// replay block. Bytes 0 to 3 of input hold the wall-group, hero, decoration-type and
        /// other-building counts.
        /// </summary>
        private class _MapReader
        {
            private byte[] input;
            private int offset;

            private ArrayList output;

            public _MapReader(byte[] input)
            {
                this.input = input;
                this.output = new ArrayList();
                // Offset 4 skips the four count bytes.
                this.offset = 4;
            }

            /// <summary>
            /// Reads one 3-byte fixed-building entry (level, then a 16-bit position) and always
            /// advances 3 bytes. Position 0xffff, which _WriteFixedBuilding writes for a missing
            /// building, returns null and adds nothing. Bit 0x8000 marks an upgrade in progress,
            /// and the low 15 bits are the position.
            /// </summary>
            private Hashtable _ReadFixedBuilding(EFObjectID type)
            {
                int opOffset = offset;
                offset += 3;
                int pos = _ReadInt16(input, opOffset + 1);
                if (pos == 0xffff)
                {
                    return null;
                }

                Hashtable data;
                output.Add(data = new Hashtable {
                    { "build_type", (int)type },
                    { "build_id", 0 },
                    { "position", pos & 0x7fff },
                    { "level", (int)input[opOffset] },
                });
                if ((pos & 0x8000) != 0)
                {
                    data.Add("status", 9); // STATE_UpgradeFinish
                    data.Add("update_end_time", int.MaxValue);
                }
                else
                {
                    data.Add("status", 1); // STATE_Idle
                    data.Add("update_end_time", 0);
                }

                return data;
            }
            /// <summary>
            /// Reads the four fixed slots in WriteMap's order (town center, castle, shrine, lab),
            /// which fill input bytes 4 to 15. Only the castle consumes replay data: a count byte,
            /// then 3 bytes per troop for type, level and number.
            /// </summary>
            private void ReadFixedBuildings(byte[] rdata, ref int roffset, int rsize)
            {
                Hashtable data;

                // TC
                if ((data = _ReadFixedBuilding(EFObjectID.BID_TownCenter)) != null)
                {
                    // The town center gets zero stored resources.
                    data.Add("store_gold_num", 0);
                    data.Add("store_oil_num", 0);
                }

                // Wall: ignore

                // Castle
                if ((data = _ReadFixedBuilding(EFObjectID.BID_EmpireCastle)) != null)
                {
                    data.Add("total_vol", 0);
                    data.Add("cur_vol", 0);
                    // The castle counts as complete when its level is above 0; its troop count
                    // byte is read only when the castle entry is present.
                    data.Add("is_complete", (int)data["level"] > 0);
                    data.Add("last_request_time", 0);
                    ArrayList list = new ArrayList();
                    int count = rdata[roffset++];
                    for (int i = 0; i < count; ++i)
                    {
                        list.Add(new Hashtable
                        {
                            { "avatar_id", (int)EFUtility.TID_S2C(rdata[roffset++]) },
                            { "level", (int)rdata[roffset++] },
                            { "num", (int)rdata[roffset++] }
                        });
                    }
                    data.Add("solider_list", list);
                }

                // SC
                _ReadFixedBuilding(EFObjectID.BID_Shrine);

                // Lab
                if ((data = _ReadFixedBuilding(EFObjectID.BID_Laboratory)) != null)
                {
                    data.Add("is_research", false);
                    data.Add("research_id", 0);
                    data.Add("research_end_time", 0);
                }
            }
            /// <summary>
            /// Reads wall groups. input[0] gives the number of groups, and each group is a level
            /// byte, a count byte and count 16-bit positions. Every wall becomes build type 12 at
            /// that level.
            /// </summary>
            private void ReadWalls(bool TF_need_fix)
            {
                byte[] data = input;
                int typeCount = data[0];
                int offset = this.offset;
                var res = output;
                int allc = 0;

                for (int t = 0; t < typeCount; ++t)
                {
                    int lv;
                    int count;
                    // With TF_need_fix, a group of exactly 255 walls followed by a byte equal to
                    // the same level is read as a continuation, until 280 walls have been read
                    // over all groups. For example, 300 level-5 walls split by WriteMap into 255
                    // and 45 are then read within one group count.
                    do
                    {
                        lv = data[offset++];
                        count = data[offset++];
                        allc += count;
                        for (int i = 0; i < count; ++i)
                        {
                            res.Add(new Hashtable {
                                { "build_type", 12 },
                                { "build_id", 0 },
                                { "position", _ReadInt16(data, ref offset) & 0x7fff },
                                { "level", lv },
                                { "status", 1 },
                                { "update_end_time", 0 },
                            });
                        }
                    }
                    while (TF_need_fix && count == 255 && allc < 280 && data[offset] == lv);
                }

                this.offset = offset;
            }
            /// <summary>
            /// Reads input[2] type groups, each a type byte, a count and positions. The type maps
            /// as in OID_S2C (5 gives 106, 40 gives 509), and the level is fixed at 1.
            /// </summary>
            private void ReadDecorationOrNature()
            {
                byte[] data = input;
                int typeCount = data[2];
                int offset = this.offset;
                var res = output;

                for (int i = 0; i < typeCount; ++i)
                {
                    int type = data[offset++];
                    int count = data[offset++];
                    for (int j = 0; j < count; ++j)
                    {
                        res.Add(new Hashtable {
                            { "build_type", type + (type > 31 ? 469 : 101) },
                            { "build_id", 0 },
                            { "position", _ReadInt16(data, ref offset) & 0x7fff },
                            { "level", 1 },
                            { "status", 1 },
                            { "update_end_time", 0 },
                        });
                    }
                }

                this.offset = offset;
            }
            /// <summary>
            /// Reads input[3] entries, each a type, a level and a 16-bit word with the position in
            /// its low 15 bits and an upgrade flag in bit 15. Some types also consume extras from
            /// rdata, in the position-sorted order _WriteDefenderBuildingSP wrote them, so an entry
            /// reading the wrong byte count shifts all later ones.
            /// </summary>
            private void ReadNormalBuilding(byte[] rdata, ref int roffset, int rsize, PlayerData opponent)
            {
                byte[] data = input;
                int buildingCount = data[3];
                int offset = this.offset;
                int rd = roffset;
                var res = output;

                for (int i = 0; i < buildingCount; ++i)
                {
                    int type = data[offset++];
                    int level = data[offset++];
                    int status = _ReadInt16(data, ref offset);

                    EFStateID state;
                    Hashtable d;
                    res.Add(d = new Hashtable {
                        { "build_id", 0 },
                        { "position", status & 0x7fff },
                        { "level", level },
                    });
                    if ((status & 0x8000) != 0)
                    {
                        state = EFStateID.STATE_Upgrade;
                        d.Add("update_end_time", int.MaxValue);
                    }
                    else
                    {
                        state = EFStateID.STATE_Idle;
                        d.Add("update_end_time", 0);
                    }

                    // Types 128 to 191 become type + 573 (130 gives 703) and read one byte of
                    // effect end time, where 0 marks the building as failed. Types 192 to 255
                    // become type + 325 and read a 32-bit left_resource.
                    if (type > 127)
                    {
                        if (type < 192) // wp
                        {
                            type += 573;
                            int dd = rdata[rd++];
                            if (dd == 0)
                            {
                                state = EFStateID.STATE_Failure;
                            }
                            d.Add("effect_end_time", dd);
                        }
                        else // xtmine farm
                        {
                            type += 325;
                            d.Add("left_resource", _ReadInt32(rdata, ref rd));
                        }
                    }
                    else switch (type)
                    {
                        case 1: // union
                            d.Add("upgrade_building_id", 0);
                            break;
                        case 2: // gold
                        case 3: // food
                            // Gold and food collectors read an ambush type byte, then a 24-bit
                            // plundered amount; this is the little-endian split of the int32 the
                            // writer builds as plundered << 8 | type. A nonzero type is followed
                            // by the ambush soldier level, which is applied to the opponent, and
                            // the ambush count.
                            int ambtype = rdata[rd++];
                            d.Add("last_clear_time", int.MaxValue);
                            d.Add("plundered_num", _ToUInt24(rdata, rd));
                            rd += 3;
                            if (ambtype != 0)
                            {
                                EFObjectID ambush = EFUtility.TID_S2C(ambtype);
                                int ambuplv = rdata[rd++];
                                int ambcount = rdata[rd++];
                                d.Add("ambt", (int)ambush);
                                opponent.InitSoldierLevel(ambush, ambuplv);
                                d.Add("ambc", ambcount);
                            }
                            else
                            {
                                // No ambush is stored as empty strings rather than numbers.
                                d.Add("ambt", string.Empty);
                                d.Add("ambc", string.Empty);
                            }
                            break;
                        case 4:
                        case 5:
                            d.Add("resource_num", 0);
                            break;
                        case 24: // BT
                            // Bomb tower: a resource type byte, then a 24-bit amount.
                            d.Add("resource_type", (int)rdata[rd++]);
                            d.Add("resource_num", _ToUInt24(rdata, rd));
                            rd += 3;
                            break;
                    }

                    // build_type and status are added last because the branches above can change
                    // the type and the state.
                    d.Add("build_type", type);
                    d.Add("status", (int)state);
                }
                this.offset = offset;
                roffset = rd;
            }
            /// <summary>
            /// Reads input[1] heroes. Each is an ID byte plus 600, then a word whose low 12 bits
            /// are the position and top 3 bits the slot, where slot 0 falls back to the entry's
            /// 1-based order. Word 0x4123 gives slot 2 and position 0x123. Each hero's hp comes
            /// from 2 bytes of rdata, written in the same ID order.
            /// </summary>
            private void ReadRallyPoint(byte[] rdata, ref int roffset, int rsize, Dictionary<EFObjectID, HeroData> heroDict)
            {
                byte[] data = input;
                int count = data[1];
                int offset = this.offset;
                int rd = roffset;

                for (int i = 0; i < count; ++i)
                {
                    var heroId = 600 + (EFObjectID)data[offset++];
                    int pos = _ReadInt16(data, ref offset);
                    int si = pos >> 13;
                    pos &= 0xfff;
                    heroDict[heroId] = new HeroData
                    {
                        objectID = (int)heroId,
                        leftTopPos = pos,
                        slotIndex = si == 0 ? i + 1 : si,
                        defencePos = pos,
                        recoverStartTime = int.MaxValue,
                        hp = _ReadInt16(rdata, ref rd)
                    };
                }
                this.offset = offset;
                roffset = rd;
            }

            #region publics
            /// <summary>
            /// Wraps the collected entries as build data under key map.
            /// </summary>
            internal Hashtable Flush()
            {
                return new Hashtable
                {
                    { "map", output }
                };
            }
            /// <summary>
            /// Reads the whole map in WriteMap's order, while pr moves through the replay extras
            /// and ends just past them. heroDict is cleared first, so it holds only this map's
            /// heroes.
            /// </summary>
            internal void ReadAll(byte[] binReplayData, ref int pr, int defenceDataHeaderSize, Dictionary<EFObjectID, HeroData> heroDict, PlayerData opponent, bool tempFix)
            {
                heroDict.Clear();
                ReadFixedBuildings(binReplayData, ref pr, defenceDataHeaderSize);
                ReadWalls(tempFix);
                ReadRallyPoint(binReplayData, ref pr, defenceDataHeaderSize, heroDict);
                ReadDecorationOrNature();
                ReadNormalBuilding(binReplayData, ref pr, defenceDataHeaderSize, opponent);
            }
            /// <summary>
            /// Rewinds for a second attempt: clears output and returns to the first byte after the
            /// counts.
            /// </summary>
            internal void Reset()
            {
                output.Clear();
                offset = 4;
            }

            /// <summary>
            /// True when every map byte was consumed; _InitMap2 uses it to detect a misread.
            /// </summary>
            internal bool IsCompleteRead
            {
                get { return offset == input.Length; }
            }
            #endregion
        }
        /// <summary>
        /// Little-endian 32-bit read that advances p; a top byte of 0x80 or more yields a negative
        /// value.
        /// </summary>
        private static int _ReadInt32(byte[] data, ref int p)
        {
            int n = data[p] | (data[p + 1] << 8) | (data[p + 2] << 16) | (data[p + 3] << 24);
            p += 4;
            return n;
        }
        private static int _ReadInt24(byte[] data, ref int p)
        {
            int n = data[p] | (data[p + 1] << 8) | (data[p + 2] << 16);
            p += 3;
            return n;
        }
        private static int _ReadInt16(byte[] data, ref int p)
        {
            int n = data[p] | (data[p + 1] << 8);
            p += 2;
            return n;
        }
        /// <summary>
        /// Variants without ref read at fixed header offsets and leave the position unchanged.
        /// </summary>
        private static int _ReadInt32(byte[] data, int p)
        {
            return data[p] | (data[p + 1] << 8) | (data[p + 2] << 16) | (data[p + 3] << 24);
        }
        private static int _ReadInt16(byte[] data, int p)
        {
            return data[p] | (data[p + 1] << 8);
        }

        /// <summary>
        /// Adds level, star value and equipment from the hero block to heroes the map already
        /// placed. Per hero the block holds an ID, level, star, equipment count and 5 bytes per
        /// item. Heroes not in heroDict are skipped by size, 3 bytes plus 5 per item; null data
        /// leaves heroDict unchanged.
        /// </summary>
        private static void _ReadDefenderHeroData(byte[] data, Dictionary<EFObjectID, HeroData> heroDict)
        {
            if (data == null)
            {
                return;
            }
            int count = data[0];
            int si = 1;
            var IA = ItemAssets.Instance;
            for (int i = 0; i < count; ++i)
            {
                EFObjectID id = (EFObjectID)600 + data[si++];
                HeroData hero;
                // si now points at the level byte, so si + 2 is the equipment count.
                int length = data[si + 2];
                if (heroDict.TryGetValue(id, out hero))
                {
                    hero.level = data[si++];
                    hero.starValue = data[si++];
                    // Skips the count byte already read into length.
                    ++si;
                    for (int j = 0; j < length; ++j)
                    {
                        hero.equipment_list.Add(DeserializeEquipment(IA, data, ref si));
                    }
                }
                else
                {
                    si += 3 + length * 5;
                }
            }
        }

        /// <summary>
        /// Sorts the buildings of UpdateBuildingData and the defending heroes into pp, which should
        /// start empty because its pools are only appended to. The four unique buildings go into
        /// their fields and walls go by level. Types 101 to 112 and 501 to 571 go into mObjects by
        /// type, and everything else into mOthers.
        /// </summary>
        public static void PrepareWrite(PreData pp, Dictionary<EFObjectID, HeroData> heroDict)
        {
            var pool_w = pp.mWalls;
            var pool_d = pp.mObjects;
            var pool_o = pp.mOthers;
            var pool_h = pp.mHeros;

            List<ObjectData> v;
            var src = XCDataManager.instance.UpdateBuildingData;
            foreach (var bd in src)
            {
                var type = (EFObjectID)bd.objectID;
                switch (type)
                {
                    case EFObjectID.BID_TownCenter:
                        pp.mTownCenter = bd;
                        break;
                    case EFObjectID.BID_EmpireCastle:
                        pp.mCastle = bd;
                        break;
                    case EFObjectID.BID_Shrine:
                        pp.mShrine = bd;
                        break;
                    case EFObjectID.BID_Laboratory:
                        pp.mLab = bd;
                        break;
                    case EFObjectID.BID_Wall:
                        int lv = bd.level;
                        if (!pool_w.TryGetValue(lv, out v))
                        {
                            v = new List<ObjectData>();
                            pool_w.Add(lv, v);
                        }
                        v.Add(bd);
                        break;
                    case EFObjectID.DID_Build01:
                    case EFObjectID.DID_Build03:
                        pool_o.Add(bd);
                        break;
                    default:
                        if (((int)type > 100 && (int)type < 113)
                            || ((int)type > 500 && (int)type < 572))
                        {
                            if (!pool_d.TryGetValue((int)type, out v))
                            {
                                v = new List<ObjectData>();
                                pool_d.Add((int)type, v);
                            }
                            v.Add(bd);
                        }
                        else
                        {
                            pool_o.Add(bd);
                        }
                        break;
                }
            }
            // Only heroes with a positive defence position and slot are kept. Sorting heroes by ID
            // and the others by position fixes the order that the map and the replay extras share.
            foreach (HeroData hero in heroDict.Values)
            {
                if (hero.defencePos <= 0 || hero.slotIndex <= 0)
                {
                    continue;
                }
                pool_h.Add(hero);
            }
            pool_h.Sort(_IDComparer);
            pool_o.Sort(_PosComparer);
        }
        /// <summary>
        /// Writes the map block, growing data as needed, and returns its length. It holds four
        /// count bytes, then 3 bytes each for town center, castle, shrine and lab at offsets 4, 7,
        /// 10 and 13, then walls, heroes, decoration groups and other buildings.
        /// </summary>
        public static int WriteMap(ref byte[] data, PreData pp)
        {
            var pool_w = pp.mWalls;
            var pool_d = pp.mObjects;
            var pool_o = pp.mOthers;
            var pool_h = pp.mHeros;

            int offset = 0;
            int i;
            _EnsureSize(ref data, 16);
            data[0] = (byte)pool_w.Count;
            data[offset + 1] = (byte)pool_h.Count;
            data[offset + 2] = (byte)pool_d.Count;
            data[offset + 3] = (byte)pool_o.Count;
            _WriteFixedBuilding(pp.mTownCenter, data, 4);
            _WriteFixedBuilding(pp.mCastle, data, 7);
            _WriteFixedBuilding(pp.mShrine, data, 10);
            _WriteFixedBuilding(pp.mLab, data, 13);
            offset = 16;

            var keys = new List<int>(pool_w.Keys);
            keys.Sort();
            foreach (int key in keys)
            {
                var ls = pool_w[key];
                ls.Sort(_PosComparer);
                int count = ls.Count;
                // A group holds at most 255 walls, so a larger level is split, and each extra
                // group raises data[0]. For example, 300 walls of one level become groups of 255
                // and 45. The wall lists in pp are emptied as they are written.
                do
                {
                    int count1 = count;
                    if (count > 255)
                    {
                        count1 = 255;
                        ++data[0];
                    }
                    _EnsureSize(ref data, offset + count1 * 2 + 2);
                    data[offset++] = (byte)key;
                    data[offset++] = (byte)count1;
                    for (i = 0; i < count1; ++i)
                    {
                        _WriteInt16(data, ref offset, ls[i].leftTopPos);
                    }
                    ls.RemoveRange(0, count1);
                    count -= count1;
                }
                while (count > 0);
            }

            _EnsureSize(ref data, offset + pool_h.Count * 3);
            foreach (HeroData hero in pool_h)
            {
                data[offset++] = HID_C2S(hero.objectID);
                // Packs the position into the low 12 bits and the slot index into the top 3 bits,
                // the word ReadRallyPoint splits.
                _WriteInt16(data, ref offset, (hero.defencePos & 0xfff) | ((hero.slotIndex & 0x7) << 13));
            }

            keys.Clear();
            keys.AddRange(pool_d.Keys);
            keys.Sort();
            foreach (int key in keys)
            {
                var ls = pool_d[key];
                ls.Sort(_PosComparer);
                _EnsureSize(ref data, offset + ls.Count * 2 + 2);
                // Type byte through OID_C2S; for example, 106 gives 5.
                data[offset++] = OID_C2S(key);
                data[offset++] = (byte)ls.Count;
                foreach (ObjectData t in ls)
                {
                    _WriteInt16(data, ref offset, t.leftTopPos);
                }
            }

            _EnsureSize(ref data, offset + pool_o.Count * 4);
            foreach (ObjectData t in pool_o)
            {
                // Other buildings take 4 bytes each: a type through BID_C2S, the level and the
                // position.
                data[offset++] = BID_C2S(t.objectID);
                data[offset++] = (byte)t.level;
                _WriteInt16(data, ref offset, t.leftTopPos);
            }

            return offset;
        }
        /// <summary>
        /// Writes the hero block read by _ReadDefenderHeroData: a count byte, then per hero an ID,
        /// level, star, equipment count and 5 bytes per item; returns the length. data must already
        /// hold at least one byte for the count.
        /// </summary>
        public static int WriteHero(ref byte[] data, Dictionary<EFObjectID, HeroData> heroDict)
        {
            var datas = new List<HeroData>(heroDict.Values);
            datas.Sort(_IDComparer);

            int pr = 0;
            int heroCount = datas.Count;
            data[pr++] = (byte)heroCount;
            for (int idx = 0; idx < heroCount; ++idx)
            {
                var hero = datas[idx];
                var equipments = hero.equipment_list;
                int equipmentCount = equipments.Count;
                // Makes room for the 4 header bytes and 5 bytes per item before writing them.
                _EnsureSize(ref data, pr + 4 + equipmentCount * 5);

                data[pr] = HID_C2S(hero.objectID);
                data[pr + 1] = (byte)hero.level;
                data[pr + 2] = (byte)hero.starValue;
                data[pr + 3] = (byte)equipmentCount;
                pr += 4;
                for (var ei = 0; ei < equipmentCount; ++ei)
                {
                    var eqm = equipments[ei];
                    // Item codes are hex strings, parsed back into the number that
                    // DeserializeEquipment formats with X7.
                    _WriteInt32(data, ref pr, int.Parse(eqm.item_code, System.Globalization.NumberStyles.AllowHexSpecifier));
                    data[pr++] = (byte)eqm.level;
                }
            }

            return pr;
        }
        /// <summary>
        /// Writes the result header, then the defender block for non-NPC battles, then the random
        /// seed, and returns the total length; it returns 0 outside a battle scene. The array is
        /// zeroed first, so fields the writers only skip over stay 0.
        /// </summary>
        public static int WriteResult(ref byte[] data, BattleData bd, PreData pp)
        {
            var bsm = EFCamera.instance.activeSceneManager as XCBattleSceneManager;
            if (bsm == null)
            {
                return 0;
            }
            int offset = 0;
            System.Array.Clear(data, 0, data.Length);
            if (_WriteResult(ref data, ref offset, bsm.military))
            {
                _WriteDefenderBuildingSP(ref data, ref offset, pp);
            }
            _EnsureSize(ref data, offset + 4);
            _WriteInt32(data, ref offset, bd.RandSeed);
            return offset;
        }
        /// <summary>
        /// info must hold at least 13 bytes: gold at 0, food at 4 and the replay data length as 16
        /// bits at 11.
        /// </summary>
        public static void WriteInfo(byte[] info, XCBattleSceneManager bsm, int rdl)
        {
            _WriteInt32(info, 0, bsm.goldPlundered);
            _WriteInt32(info, 4, bsm.foodPlundered);
            _WriteInt16(info, 11, rdl); // replay data length
        }

        /// <summary>
        /// A missing building writes level 0 and position 0xffff, which _ReadFixedBuilding reads as
        /// absent.
        /// </summary>
        private static void _WriteFixedBuilding(ObjectData bd, byte[] data, int p)
        {
            if (bd == null)
            {
                data[p] = 0;
                data[p + 1] = 0xff;
                data[p + 2] = 0xff; // -1
            }
            else
            {
                data[p] = (byte)bd.level;
                _WriteInt16(data, p + 1, bd.leftTopPos);
            }
        }
        /// <summary>
        /// Writes the 16-byte union ID when the player has one, then the 16-bit AP and a zero AP
        /// change byte, 19 or 3 bytes in all; ParsePlayer reads the same shape.
        /// </summary>
        private static void _WriteResult_Union_AP(PlayerData pd, ref byte[] data, ref int p)
        {
            if (pd.GuildInfo.HasGuild)
            {
                _EnsureSize(ref data, p + 19);
                Buffer.BlockCopy(GUID_S2BA(pd.GuildInfo.GuildID), 0, data, p, 16);
                p += 16;
            }
            else
            {
                _EnsureSize(ref data, p + 3);
            }
            _WriteInt16(data, ref p, pd.GetAcheivePoint());
            data[p++] = 0; // unused ap change
        }
        /// <summary>
        /// Writes the 46-byte result header and the player blocks, and reserves the army area;
        /// returns false for NPC battles, which carry no defender block. Offsets match
        /// ParseResult2: 0 flags, 1 and 2 unit counts, 3 version, 5 battle type, 9 time, 13 not
        /// written here, 14 defender GUID, 30 attacker GUID.
        /// </summary>
        private static bool _WriteResult(ref byte[] output, ref int offset, AUAgent[] military)
        {
            var data = output;
            int pr = offset;
            var IA = XCPlayerManager.instance;
            var cpd = IA.Opponent;
            var mpd = IA.Player;
            var bd = IA.battleData;
            _EnsureSize(ref data, 46);

            // union flag u8t1
            int flag = 0;
            if (mpd.GuildInfo.HasGuild)
            {
                flag |= 1; // 0x1: attacker has union
            }
            if (!bd.IsNPC && cpd.GuildInfo.HasGuild)
            {
                flag |= 0x2; // 0x2: defender has union
            }
            if (bd.IsNPC)
            {
                flag |= 0x10; // 0x10: is NPC
            }
            data[pr++] = (byte)flag;

            // attacker troop counts u8t2
            int u1c = 0, s1c = 0;
            foreach (var unitAgent in military)
            {
                EFObjectID id = unitAgent.Id;
                // SmallCastle entries are not counted. IDs 601 to 607 count as special units (2
                // bytes each) and all others as units (3 bytes each).
                if (id == EFObjectID.BID_SmallCastle)
                {
                    continue;
                }
                if ((int)id > 600 && (int)id < 608) // [601, 607]
                {
                    ++s1c;
                }
                else
                {
                    ++u1c;
                }
            }
            data[pr++] = (byte)u1c;
            data[pr++] = (byte)s1c;

            // game version u16t4
            _WriteInt16(data, ref pr, Record.ToIntVersion(Config.Version));

            // battle type u8t6
            // time u32t7
            data[pr] = (byte)CurrentBattleType;
            // Bytes 6 to 8 are skipped, so the time lands at 9.
            pr = pr + 4;
            // Time is stored as 32 bits relative to BASE_TIMESTAMP.
            _WriteInt32(data, ref pr, (int)(EFGlobal.ServerTimeStamp - BASE_TIMESTAMP));

            Buffer.BlockCopy(GUID_S2BA(cpd.GUID), 0, data, pr + 1, 16);
            Buffer.BlockCopy(GUID_S2BA(mpd.GUID), 0, data, pr + 17, 16);
            // Moves 33 past offset 13, over the unwritten byte and the two 16-byte GUIDs, to 46.
            pr += 33;

            // NPC battles omit the defender's union and AP block; ParseResult2 skips it when
            // IsNPC.
            if (!bd.IsNPC)
            {
                _WriteResult_Union_AP(cpd, ref data, ref pr);
            }
            _WriteResult_Union_AP(mpd, ref data, ref pr);

            // Reserves gold and food (4 bytes each) and the army slots without writing them. For
            // example, 3 units and 1 special unit reserve 8 + 9 + 2 = 19 bytes.
            pr += 8 + u1c * 3 + /* unit size */ s1c * 2; /* special unit size */

            output = data;
            offset = pr;
            if (bd.IsNPC)
            {
                // For NPC battles the array is grown to cover the reserved area before returning.
                _EnsureSize(ref output, (int)pr);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes the defender block that _InitMap2 reads: a 16-bit block length, gold and food,
        /// castle troops, hero hp in mHeros order, then per-building extras in mOthers order. Those
        /// orders must match the map, or the reader's offsets drift.
        /// </summary>
        private static void _WriteDefenderBuildingSP(ref byte[] output, ref int offset, PreData pp)
        {
            int pr = offset;
            var data = output;

            var opponent = XCPlayerManager.instance.Opponent;

            _EnsureSize(ref data, pr + 10);
            // The first 2 bytes hold the block length, filled in at the end.
            pr = pr + 2; // repl length is fixed to 2
            _WriteInt32(data, ref pr, opponent.GetGold());
            _WriteInt32(data, ref pr, opponent.GetFood());

            // Castle troops
            if (pp.mCastle != null)
            {
                // Each castle troop takes 3 bytes, its type through TID_C2S, its level and its
                // number, as ReadFixedBuildings reads them.
                var troops = ((GuildCastleData)pp.mCastle).militaryList;
                int count = troops.Count;
                _EnsureSize(ref data, pr + 1 + count * 3);
                data[pr++] = (byte)count;
                for (int idx = 0; idx < count; ++idx)
                {
                    var t = troops[idx];
                    data[pr] = (byte)EFUtility.TID_C2S((EFObjectID)t.avatar_id);
                    data[pr + 1] = (byte)t.level;
                    data[pr + 2] = (byte)t.num;
                    pr += 3;
                }
            }
            else
            {
                // Without a castle a zero count is written.
                _EnsureSize(ref data, pr + 1);
                data[pr++] = 0;
            }

            // hero hp
            _EnsureSize(ref data, pr + pp.mHeros.Count * 3);
            // Two bytes of hp per hero, in the ID order PrepareWrite gave mHeros, which
            // ReadRallyPoint relies on.
            foreach (HeroData obj in pp.mHeros)
            {
                _WriteInt16(data, ref pr, (int)obj.hp);
            }

            // end time 
            foreach (ObjectData obj in pp.mOthers)
            {
                var type = (EFObjectID)obj.objectID;
                switch (type)
                {
                    case EFObjectID.BID_GoldMine:
                    case EFObjectID.BID_Farm:
                        var r1 = (ResourceCollectorData)obj;
                        // Shifts the plundered amount up 8 bits and puts the ambush type in the
                        // low byte, so the type comes first in little-endian order. For example,
                        // 1000 with type 3 gives 0x0003E803, stored as bytes 03 E8 03 00.
                        int plun = r1.plunderedResourceNum << 8;
                        EFObjectID ambt = (EFObjectID)(int)r1.ambushType;
                        // With a valid ambush the entry is 6 bytes (the combined int32, the
                        // opponent's soldier level for that type and the ambush count); otherwise
                        // it is 4.
                        if (Ambsys.IsValidAmbushType(ambt))
                        {
                            _EnsureSize(ref data, pr + 6);
                            plun |= EFUtility.TID_C2S(ambt);
                            _WriteInt32(data, ref pr, plun);
                            data[pr++] = (byte)opponent.GetSoldierLevel(ambt);
                            data[pr++] = (byte)r1.ambushCount;
                        }
                        else
                        {
                            _EnsureSize(ref data, pr + 4);
                            _WriteInt32(data, ref pr, plun);
                        }
                        break;
                    case EFObjectID.BID_BombTower:
                        // A resource type byte and a 24-bit amount, read back in
                        // ReadNormalBuilding's type 24 case.
                        var r2 = (BombTowerData)obj;
                        _EnsureSize(ref data, pr + 4);
                        data[pr++] = (byte)r2.resourceType;
                        _WriteInt24(data, ref pr, (int)r2.resourceNum);
                        break;
                    case EFObjectID.DID_Build01:
                    case EFObjectID.DID_Build03:
                        _EnsureSize(ref data, pr + 4);
                        _WriteInt32(data, ref pr, (int)((SpcDecorationData)obj).leftResource);
                        break;
                    default:
                        // Types 701 to 798 write one byte of effect end time.
                        if ((int)type > 700 && (int)type < 799)
                        {
                            _EnsureSize(ref data, pr + 1);
                            data[pr++] = (byte)((TrapData)obj).effectEndTime;
                        }
                        break;
                }
            }

            // The length counts its own 2 bytes; for example, a block ending 40 bytes after offset
            // stores 40. The ref write advances offset, which pr then overwrites.
            _WriteInt16(data, ref offset, pr - offset); // replay data size
            output = data;
            offset = pr;
        }

        /// <summary>
        /// Little-endian writers mirroring the _Read helpers; the ref overloads advance p.
        /// </summary>
        private static void _WriteInt32(byte[] data, ref int p, int i)
        {
            data[p++] = (byte)(i >> 0 & 255);
            data[p++] = (byte)(i >> 8 & 255);
            data[p++] = (byte)(i >> 16 & 255);
            data[p++] = (byte)(i >> 24 & 255);
        }
        private static void _WriteInt24(byte[] data, ref int p, int i)
        {
            data[p++] = (byte)(i >> 0 & 255);
            data[p++] = (byte)(i >> 8 & 255);
            data[p++] = (byte)(i >> 16 & 255);
        }
        private static void _WriteInt16(byte[] data, ref int p, int i)
        {
            data[p++] = (byte)(i >> 0 & 255);
            data[p++] = (byte)(i >> 8 & 255);
        }
        private static void _WriteInt32(byte[] data, int p, int i)
        {
            data[p + 0] = (byte)(i >> 0 & 255);
            data[p + 1] = (byte)(i >> 8 & 255);
            data[p + 2] = (byte)(i >> 16 & 255);
            data[p + 3] = (byte)(i >> 24 & 255);
        }
        private static void _WriteInt16(byte[] data, int p, int i)
        {
            data[p + 0] = (byte)(i >> 0 & 255);
            data[p + 1] = (byte)(i >> 8 & 255);
        }
        /// <summary>
        /// Grows data to at least totalSize, doubling when that is enough: length 46 needing 60
        /// becomes 92, and needing 200 becomes 200. Array.Resize allocates a new array, so callers
        /// must keep using the ref-updated reference.
        /// </summary>
        private static void _EnsureSize(ref byte[] data, int totalSize)
        {
            if (totalSize <= data.Length)
            {
                return;
            }
            int newSize = data.Length * 2;
            if (newSize < totalSize)
            {
                newSize = totalSize;
            }
            Array.Resize(ref data, newSize);
        }
        /// <summary>
        /// Orders objects by position; used for walls, decorations and other buildings.
        /// </summary>
        private static int _PosComparer(ObjectData d1, ObjectData d2)
        {
            return d1.leftTopPos.CompareTo(d2.leftTopPos);
        }
        /// <summary>
        /// Orders objects by ID; used for heroes.
        /// </summary>
        private static int _IDComparer(ObjectData d1, ObjectData d2)
        {
            return d1.objectID.CompareTo(d2.objectID);
        }

#endregion

        /// <summary>
        /// Hero IDs travel as offsets from 600; for example, 3 gives 603 and HID_C2S turns 603 back
        /// into 3.
        /// </summary>
        public static int HID_S2C(int id)
        {
            return 600 + id;
        }
        public static byte HID_C2S(int id)
        {
            return (byte)(id - 600);
        }
        /// <summary>
        /// Values above 31 add 469 and the others add 101; for example, 5 gives 106 and 40 gives
        /// 509.
        /// </summary>
        public static int OID_S2C(int id)
        {
            return id > 31 ? id + 469 : id + 101;
        }
        /// <summary>
        /// Subtracts 469 when the ID exceeds 113 and 101 otherwise: 106 gives 5 and 509 gives 40.
        /// </summary>
        public static byte OID_C2S(int id)
        {
            return (byte)(id > 113 ? id - 469 : id - 101);
        }
        /// <summary>
        /// IDs below 128 stay unchanged, 128 to 159 add 573 and 160 and up add 325; for example,
        /// 130 gives 703 and 170 gives 495.
        /// </summary>
        public static int BID_S2C(int id)
        {
            return id < 128 ? id : id < 160 ? id + 573 : id + 325;
        }
        /// <summary>
        /// IDs above 700 subtract 573, 501 to 700 subtract 325, and the rest stay unchanged.
        /// </summary>
        public static byte BID_C2S(int id)
        {
            return (byte)(id > 700 ? id - 573 : id > 500 ? id - 325 : id);
        }

        /// <summary>
        /// Fills a record from the legacy JSON result. The type is Revenged or Match according to
        /// isRevenged, and the attacker's GUID becomes the opponent ID.
        /// </summary>
        private static void ParseResultLegacy(Record rec, Hashtable data, bool isRevenged)
        {
            rec.Time = Convert.ToInt64(data["battle_time"]);
            rec.Star = Convert.ToInt32(data["star"]);
            rec.Destroy = Convert.ToInt32(data["destroy_percent"]);
            rec.Type = BattleType.Undefined;
            rec.Version = Record.ToIntVersion((string)data["version"]);
            rec.Gold = Convert.ToInt32(data["loot_gold"]);
            rec.Food = Convert.ToInt32(data["loot_oil"]);

            rec.Type = isRevenged ? BattleType.Revenged : BattleType.Match;

            // atk
            rec.Opponent.ID = GUID_S2BA((string)data["attack_uid"]);
            ArrayList atkArmy = data["attack_spend"] as ArrayList;
            if (atkArmy != null && atkArmy.Count != 0)
            {
                int cc = atkArmy.Count;
                var units = new List<Record.Unit>(cc);
                for (int i = 0; i < cc; ++i)
                {
                    Hashtable d = (Hashtable)atkArmy[i];
                    var id = (EFObjectID)Convert.ToInt32(d["avatar_id"]);
                    int lv = Convert.ToInt32(d["level"]);
                    // The SmallCastle entry is not a unit: it sets Castle, and when the opponent
                    // has a union its level becomes the banner.
                    if (id == EFObjectID.BID_SmallCastle)
                    {
                        rec.Castle = true;
                        if (rec.Opponent.HasUnion)
                        {
                            rec.Opponent.Union.Banner = lv;
                        }
                        continue;
                    }
                    units.Add(new Record.Unit { ID = id, Level = lv, Count = Convert.ToInt32(d["num"]) });
                }
                rec.Army = units.ToArray();
            }
        }
        /// <summary>
        /// Reads the binary result header written by _WriteResult and returns the offset just past
        /// the army area, where the defender block starts. rec.Class must be set first, because it
        /// decides which player block goes where.
        /// </summary>
        private static int ParseResult2(Record rec, byte[] data, bool isRevenged)
        {
            // The flag byte is kept in rec.Flag; its defender and attacker bits say whether each
            // player block carries a 16-byte union ID.
            var f = (Record.BinResultFlag)(rec.Flag = data[0]);
            bool hasDef = 0 != (f & Record.BinResultFlag.Second);
            bool hasAtk = 0 != (f & Record.BinResultFlag.First);
            int ui1Count = data[1];
            int ui2Count = data[2];

            rec.Version = _ReadInt16(data, 3);

            rec.Type = (BattleType)data[5];
            // A Match becomes Revenged when the caller saw the r key.
            if (rec.Type == BattleType.Match && isRevenged)
            {
                rec.Type = BattleType.Revenged;
            }

            // The time is stored relative to BASE_TIMESTAMP.
            rec.Time = _ReadInt32(data, 9) + BASE_TIMESTAMP;
            rec.Destroy = data[13];

            int readPos = 46;

            // players
            var cpd = rec.Opponent;
            var resultType = rec.Class;
            // For Attack, the opponent is the defender (GUID at 14) and the attacker's own block
            // is skipped. For Defence and Other, the opponent is the attacker (GUID at 30). For
            // Defence, the defender block's AP change goes onto the opponent. For Other, it fills
            // AnotherPlayer, and the AP changes are swapped so each player keeps its own.
            if (resultType == ResultClass.Attack)
            {
                cpd.ID = BinSlice(data, 14, 16);
                // NPC results have no defender block, so APChange is left as it was.
                if (!rec.IsNPC)
                {
                    cpd.APChange = ParsePlayer(cpd, data, ref readPos, hasDef);
                }
                ParsePlayer(null, data, ref readPos, hasAtk);
            }
            else
            {
                Record.Player anapd = null;
                if (resultType == ResultClass.Other)
                {
                    anapd = rec.AnotherPlayer;
                    anapd.ID = BinSlice(data, 14, 16);
                }
                cpd.ID = BinSlice(data, 30, 16);
                if (!rec.IsNPC)
                {
                    cpd.APChange = ParsePlayer(anapd, data, ref readPos, hasDef);
                }
                int atkAPChange = ParsePlayer(cpd, data, ref readPos, hasAtk);
                if (resultType == ResultClass.Other)
                {
                    anapd.APChange = cpd.APChange;
                    cpd.APChange = atkAPChange;
                }
            }

            // gold & food
            rec.Gold = _ReadInt32(data, ref readPos);
            rec.Food = _ReadInt32(data, ref readPos);

            // units
            var us = new List<Record.Unit>();
            int i;
            for (i = 0; i < ui1Count; ++i)
            {
                int sub = data[readPos++];
                // A zero type byte ends the list early, and the remaining reserved slots are
                // skipped. For example, 5 unit slots ending at i = 2 skip (5 - 2) * 3 - 1 = 8
                // bytes, less the type byte already read.
                if (sub == 0)
                {
                    readPos += (ui1Count - i) * 3 - 1;
                    break;
                }
                us.Add(new Record.Unit { ID = EFUtility.TID_S2C(sub), Level = data[readPos++], Count = data[readPos++] });
            }
            for (i = 0; i < ui2Count; ++i)
            {
                int sub = data[readPos++];
                if (sub == 0)
                {
                    readPos += (ui2Count - i) * 2 - 1;
                    break;
                }
                // Special units are heroes: ID 600 plus the byte, with a count of 1.
                us.Add(new Record.Unit { ID = (EFObjectID)600 + sub, Level = data[readPos++], Count = 1 });
            }
            rec.Army = us.ToArray();
            return readPos;
        }
        /// <summary>
        /// Reads a player's union ID (when hasUnion) and AP, or skips 18 or 2 bytes when player is
        /// null. It then returns the AP change byte as signed, so 0xF6 gives -10.
        /// </summary>
        private static int ParsePlayer(Record.Player player, byte[] data, ref int offset, bool hasUnion)
        {
            if (player != null)
            {
                if (hasUnion)
                {
                    player.Union.ID = BinSlice(data, offset, 16);
                    offset += 16;
                }
                player.AP = _ReadInt16(data, ref offset);
            }
            else
            {
                offset += hasUnion ? 18 : 2;
            }
            return (sbyte)data[offset++];
        }
        /// <summary>
        /// Copies name and head; union name and banner only when uname exists, and the union ID
        /// only when unuid exists too.
        /// </summary>
        private static void ParsePlayer(Hashtable data, Record.Player player)
        {
            player.Name = (string)data["name"];
            player.Head = (EFObjectID)Convert.ToInt32(data["head"]);
            if (data.ContainsKey("uname"))
            {
                var union = player.Union;
                union.Name = (string)data["uname"];
                union.Banner = Convert.ToInt32(data["flag"]);
                if (data.ContainsKey("unuid"))
                {
                    union.ID = GUID_S2BA((string)data["unuid"]);
                }
            }
        }

        /// <summary>
        /// Restores the opponent's base and the battle data from a FullLog and starts the replay.
        /// Legacy logs use JSON for map and replay. Newer ones decode the binary map, or the JSON
        /// map for NPC records, and pass the offset after the map extras to Replayer.Create.
        /// </summary>
        public static void InitFullLog(FullLog fl)
        {
            Replayer replayer;
            if (fl.Legacy)
            {
                _InitMapLegacy(fl);
                RecordData[] records;
                _InitReplayLegacy(fl, out records);
                replayer = Replayer.Create(records);
            }
            else
            {
                // The record must exist, for example from FetchFullLog or SaveFullLog.
                Record rec = GetRecord(fl.ID);
                int rd = 0;
                if (rec.IsNPC)
                {
                    _InitMapLegacy(fl);
                }
                else
                {
                    _InitMap2(fl, rec, ref rd);
                }
                replayer = Replayer.Create(fl.ReplayData, rd, rec);
            }
            XCReplaySceneManager.StartReplay(replayer);
        }
        /// <summary>
        /// Sets the opponent's map, resources, AP, heroes and guild from JSON. RawData is a
        /// Hashtable when it came straight from SaveFullLog, and UTF-8 bytes when it was read from
        /// the cache. The map may sit under a second map key, or be a string that
        /// WorseAgent.DecBuilds converts, using li when present.
        /// </summary>
        private static void _InitMapLegacy(FullLog fl)
        {
            Hashtable data = fl.RawData is Hashtable ? (Hashtable)fl.RawData : _JsonDecode((byte[])fl.RawData);
            var opponent = XCPlayerManager.instance.Opponent;
            object mapd = data["map"];
            if (mapd is Hashtable)
            {
                mapd = ((Hashtable)mapd)["map"];
            }
            if (mapd is string)
            {
                mapd = WorseAgent.DecBuilds((string)mapd, data.ContainsKey("li") ? Convert.ToInt32(data["li"]) : 0);
            }

            opponent.BuildData = new Hashtable { { "map", mapd } };
            opponent.InitGold(Convert.ToInt32(data["gold"]));
            opponent.InitFood(Convert.ToInt32(data["food"]));
            opponent.InitAcheivePoint(Convert.ToInt32(data["acheivePoint"]));
            var heroDict = opponent.heroDict;
            heroDict.Clear();
            var heroDa = (ArrayList)data["hero_list"];
            int n = heroDa.Count;
            for (int i = 0; i < n; ++i)
            {
                var itd = (Hashtable)heroDa[i];
                int si = Convert.ToInt32(itd["slot_index"]);
                int d = Convert.ToInt32(itd["position"]);
                // Heroes without a slot or a position are not defending and are left out.
                if (si <= 0 || d <= 0)
                {
                    continue;
                }
                int hi = Convert.ToInt32(itd["hero_id"]);
                var h = new HeroData
                {
                    objectID = hi,
                    level = Convert.ToInt32(itd["level"]),
                    slotIndex = si,
                    starValue = Convert.ToInt32(itd["star"]),
                    hp = Convert.ToInt32(itd["hp"]),
                    exp = Convert.ToInt32(itd["exp"]),
                    recoverStartTime = Convert.ToInt32(itd["recover_start_time"]),
                    defencePos = d
                };
                // slot_attack_index defaults to the defence slot.
                h.slotAttackIndex = itd.ContainsKey("slot_attack_index") ? Convert.ToInt32(itd["slot_attack_index"]) : h.slotIndex;

                if (itd.ContainsKey("equipment_list"))
                {
                    h.equipment_list.AddRange(XCItemDataManager.Instance.deserializeItems(itd["equipment_list"]));
                }

                h.IsDirty = false;
                heroDict[(EFObjectID)hi] = h;
            }
            var gi = opponent.GuildInfo;
            // HasGuild is set true only for a banner_id other than -1, and false only when the key
            // is absent; a -1 leaves GuildInfo as it was.
            if (data.ContainsKey("banner_id"))
            {
                int bi = Convert.ToInt32(data["banner_id"]);
                if (bi != -1)
                {
                    gi.HasGuild = true;
                    gi.BannerId = bi;
                    gi.GuildName = Convert.ToString(data["guild_name"]);
                }
            }
            else
            {
                gi.HasGuild = false;
            }
        }
        /// <summary>
        /// Decodes the legacy JSON replay: sets end time, random seed and init time on the battle
        /// data, then turns each playdata entry into a RecordData with its release time. Object IDs
        /// 601 to 607 get HeroData with hp, defence position and equipment.
        /// </summary>
        private static void _InitReplayLegacy(FullLog fl, out RecordData[] records)
        {
            Hashtable data = _JsonDecode(fl.ReplayData);
            var bd = XCPlayerManager.instance.battleData;
            bd.BattleTime = Convert.ToInt32(data["battle_end_time"]);
            bd.RandSeed = Convert.ToInt32(data["battle_rand_seed"]);
            bd.InitTime = Convert.ToInt32(data["battle_init_time"]);

            var pdList = (ArrayList)data["playdata"];
            int n = pdList.Count;
            records = new RecordData[n];
            for (int i = 0; i < n; ++i)
            {
                var pd = pdList[i] as Hashtable;
                AvatarData avatar = null;
                var it = (EFObjectID)Convert.ToInt32(pd["oid"]);
                if (((int)it > 600) && ((int)it < 608)) // 601~607
                {
                    var hero = new HeroData { hp = Convert.ToInt32(pd["hp"]), defencePos = Convert.ToInt32(pd["defence"]) };
                    if (pd.ContainsKey("equipment_list"))
                    {
                        hero.equipment_list.AddRange(
                            XCItemDataManager.Instance.deserializeItems(pd["equipment_list"]));
                    }
                    avatar = hero;
                }
                else
                {
                    avatar = new AvatarData();
                }
                avatar.uniqueID = Convert.ToInt32(pd["uid"]);
                avatar.objectID = Convert.ToInt32(pd["oid"]);
                avatar.leftTopPos = Convert.ToInt32(pd["position"]);
                avatar.level = Convert.ToInt32(pd["level"]);
                avatar.friend = Convert.ToBoolean(pd["friend"]);
                records[i] = new RecordData
                {
                    data = avatar,
                    ReleaseTime = Convert.ToInt32(pd["time"])
                };
            }
        }

        /// <summary>
        /// Rebuilds the opponent from the binary map in RawData and the defender block at the start
        /// of ReplayData, and returns in rdp the offset where the replay events follow. rd starts
        /// 10 bytes in, past the block length, gold and food.
        /// </summary>
        private static void _InitMap2(FullLog fl, Record rec, ref int rdp)
        {
            var player = XCPlayerManager.instance.Opponent;

            byte[] binReplayData = fl.ReplayData;
            int dataHeaderSize = _ReadInt16(binReplayData, 0);

            int rd = rdp + 10;

            var heroDict = player.heroDict;
            // RawData holds map bytes here; NPC records, whose RawData may be a Hashtable, go
            // through _InitMapLegacy instead.
            var mapData0 = (byte[])fl.RawData;
            var mapReader = new _MapReader(mapData0);
            try
            {
                mapReader.ReadAll(binReplayData, ref rd, dataHeaderSize, heroDict, player, false);
                // For records of version 10507, a read that throws IndexOutOfRangeException or
                // leaves map bytes unread is retried from the start with the wall continuation
                // rule on. For other versions the exception propagates.
                if (rec.Version == 10507)
                    if (!mapReader.IsCompleteRead)
                        throw new IndexOutOfRangeException();
            }
            catch (IndexOutOfRangeException)
            {
                if (rec.Version == 10507)
                {
                    mapReader.Reset();
                    rd = rdp + 10;
                    mapReader.ReadAll(binReplayData, ref rd, dataHeaderSize, heroDict, player, true);
                }
                else
                    throw;
            }
            // The decoded map replaces the opponent's build data.
            player.BuildData = mapReader.Flush();

            // Gold and food sit at offsets 2 and 6, after the 16-bit length.
            player.InitGold(_ReadInt32(binReplayData, 2));
            player.InitFood(_ReadInt32(binReplayData, 6));

            _ReadDefenderHeroData(fl.HeroData, heroDict);

            var platoonInfo = player.GuildInfo;
            Record.Player anotherPD = null;
            switch (rec.Class)
            {
                // In Defence the defender is the local player, so that player's own AP and guild
                // are used; Attack and Other take AP and union from the record's defender entry.
                case ResultClass.Defence:
                    var me = XCPlayerManager.Me;
                    var myPlatoonInfo = me.GuildInfo;
                    player.InitAcheivePoint(me.GetAcheivePoint());
                    // Assigns HasGuild and then tests it; banner and name are copied only when it
                    // is true.
                    if (platoonInfo.HasGuild = myPlatoonInfo.HasGuild)
                    {
                        platoonInfo.BannerId = myPlatoonInfo.BannerId;
                        platoonInfo.GuildName = myPlatoonInfo.GuildName;
                    }
                    break;
                case ResultClass.Attack:
                    anotherPD = rec.Opponent;
                    break;
                case ResultClass.Other:
                    anotherPD = rec.AnotherPlayer;
                    break;
            }
            if (anotherPD != null)
            {
                player.InitAcheivePoint(anotherPD.AP);
                if (platoonInfo.HasGuild = anotherPD.HasUnion)
                {
                    platoonInfo.BannerId = anotherPD.Union.Banner;
                    platoonInfo.GuildName = anotherPD.Union.Name;
                }
            }

            // data offset
            rdp = rd;
        }

        /// <summary>
        /// Base for the 32-bit times in binary results: the stored value is the server time minus
        /// this, and readers add it back.
        /// </summary>
        private const long BASE_TIMESTAMP = 1509465600L;
    }
}
