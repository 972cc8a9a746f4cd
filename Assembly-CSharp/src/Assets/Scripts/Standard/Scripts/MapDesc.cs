/*
 * Describes a playable map, including its settings, player slots, goals, loot, bosses, dialogs and
 * trigger events, and converts it between three forms: a fresh default map, a versioned binary
 * stream read and written through Serializer, and a named-key DatabaseObject record. The
 * Serializer constructor must read values in exactly the order Save writes them, and SaveVersion
 * checks skip or default the values that older streams lack. The database constructor reads named
 * keys with fallbacks, and SaveToDB writes those same keys but leaves out empty collections. The
 * rest is Unity immediate-mode GUI for editing and for the map list, which reports per frame
 * whether anything changed, plus loot queries over map, boss and goal loot.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class MapDesc
    {
        /// <summary>
        /// Returned by DoGUIForLaunch to tell the caller what the user asked for this frame.
        /// Nothing means no button or toggle fired, and only one value comes back per call, so a
        /// later check in that method overrides an earlier one.
        /// </summary>
        public enum MapDescriptionListGUIResult
        {
            Nothing,
            Launch,
            Edit,
            PromoteToTest,
            PromoteToLive,
        }

        /// <summary>Modifies the key, after a map is loaded and before it's saved (on launch). Note that the key must still follow the same 'key rules' as when the desc was originally created.</summary>
        public void ModifyKey(string key)
        {
            // Only Key changes here. Boss entries whose keys were built from the earlier key keep
            // them, and DisplayName will now show the new key if no display name was ever set.
            Key = key;
        }

        /// <summary>
        /// Null or empty means no display name, and the getter below then falls back to Key.
        /// </summary>
        private string _displayName;
        /// <summary>This is the user-friendly displayName as would be show in lists and such</summary>
        public string DisplayName
        {
            get
            {
                // A new map built with key "forest" sets this to empty, so DisplayName returns
                // "forest". SaveToDB writes the getter's value, so after a database round trip
                // "forest" is stored as a real display name.
                if (string.IsNullOrEmpty(_displayName))
                    return Key;
                return _displayName;
            }
            private set
            {
                _displayName = value;
            }
        }

        /// <summary>key is the unique key for this mapdesc used by the system to identify it.</summary>
        public string Key { get; private set; }

        /// <summary>
        /// Built with this object in the default constructor, or restored from the stream or
        /// database. Dialog loading and the player, boss and dialog GUIs all receive this same
        /// instance.
        /// </summary>
        public MapTagManager MapTagManager { get; private set; }


        /// <summary>When this MapDesc was last saved.</summary>
        public DateTime LastSaveTime { get; private set; }

        /// <summary>
        /// Stored as the enum name in both formats. Enum.Parse in the stream constructor throws if
        /// the name is not a member, while the database path falls back to Live.
        /// </summary>
        public MapState MapState { get; private set; }


        /// <summary>List of Popseg strings that this map requires a player to have.</summary>
        public List<string> PopSegRestrictions { get; private set; }


        /// <summary>This is the level of the map, meaning players who choose to play on it will be at least this level</summary>
        public int Level { get; private set; }

        /// <summary>
        /// Free text. The default constructor leaves it null, the database path falls back to
        /// "Medium", and both save methods write null as an empty string.
        /// </summary>
        public string Difficulty { get; private set; }

        /// <summary>
        /// Read and written by both formats but not edited by any GUI in this class.
        /// </summary>
        public int Priority { get; private set; }

        /// <summary>
        /// Written in both formats as TimeSpan.ToString(), for example "4.00:00:00", and parsed
        /// back with a four-day fallback. The default constructor leaves it at TimeSpan.Zero.
        /// </summary>
        public TimeSpan GameLength { get; private set; }

        /// <summary>
        /// False for a new map but true when a database record lacks the key.
        /// </summary>
        public bool TimedGame { get; private set; }

        /// <summary>
        /// Defaults to 0 in both the default constructor and the database path.
        /// </summary>
        public int GoldCap { get; private set; }

        /// <summary>
        /// The default constructor leaves this at 0, while a database record without the key yields
        /// -1.
        /// </summary>
        public int GoldToWin { get; private set; }

        /// <summary>
        /// False for a new map, true as the database fallback.
        /// </summary>
        public bool ShowTimer { get; private set; }

        /// <summary>
        /// Always false until a new enough stream or a database value sets it, so older streams
        /// load with hints off.
        /// </summary>
        public bool ShowHints { get; private set; }

        /// <summary>
        /// True in every path that lacks a stored value: the new map, the database fallback and
        /// streams older than SaveVersion.TimeBasedXP.
        /// </summary>
        public bool TimeBasedXP { get; private set; }


        ///<summary>The default number of bosses to use when starting a fresh world.</summary>
        public int NumActiveBosses { get; private set; }

        /// <summary>
        /// Holds every player slot read from a stream, but database loading drops Inactive slots,
        /// so an Inactive slot survives only the binary format.
        /// </summary>
        public List<MapPlayerDesc> MapPlayerDescs { get; private set; }

        /// <summary>
        /// Empty for a new map. SaveToDB omits the "GoalsByStar" key when this is empty.
        /// </summary>
        public List<MapGoalDesc> MapGoalDescs { get; private set; }

        /// <summary>
        /// Its HasAny, HasCrownsLoot and HasLootWithKeyFilter checks are the first ones the loot
        /// queries at the end of the class consult.
        /// </summary>
        public LootPackage LootPackage { get; private set; }

        /// <summary>
        /// Edited as a radio-style choice on the WorldGen tab and passed to each goal's GUI.
        /// </summary>
        public MapSize MapSize { get; private set; }

        /// <summary>
        /// Also gates the "Launch World" button in DoGUIForLaunch, which is drawn only when this is
        /// true.
        /// </summary>
        public bool UseSavedWorld { get; private set; }

        /// <summary>
        /// True for a new map but false when an old stream or a database record lacks the value, so
        /// loaded maps can differ from fresh ones.
        /// </summary>
        public bool GenerateHarvestables { get; private set; }

        /// <summary>
        /// Follows the same defaults as GenerateHarvestables: true when new, false when missing
        /// from storage.
        /// </summary>
        public bool GenerateMiniBosses { get; private set; }

        /// <summary>
        /// Chosen on the WorldGen tab from the keys of LibraryConfig.RingInfos. The database
        /// fallback is "default", and null is saved as an empty string.
        /// </summary>
        public string WorldBuildingKey { get; private set; }

        /// <summary> The gold all joinable players will start with </summary>
        public int InitialGold { get; private set; }

        /// <summary> The gold all mentors will start with </summary>
        public int InitialMentorGold { get; private set; }

        /// <summary> Bonus XP earned in the world </summary>
        public BonusXpDesc BonusXPDesc { get; private set; }

        /// <summary> Rate at which stars are awarded </summary>
        public int XpPerStar { get; private set; }

        /// <summary>
        /// Streams older than SaveVersion.InitialEventTriggerMgr get an empty manager. In the
        /// database form it reads and writes its values directly on the map's own record.
        /// </summary>
        public TriggerEventMgr TriggerEventMgr { get; private set; }

        /// <summary>
        /// Each entry counts as one player in GetNumPlayersForPlayersArray. A new map starts with
        /// exactly one.
        /// </summary>
        public List<MapBossDesc> MapBossDescs { get; private set; }

        /// <summary> When true, hide Game UI elements like the Bottom bar (and other UI displayed during gameplay)</summary>
        public bool HideGameUIDuringIntroDialogs { get; private set; }

        /// <summary>
        /// Replaced wholesale by UpdateIntroDialogsWithDeprecatedOverrides, and edited in place by
        /// DoDialogGUI.
        /// </summary>
        public List<DialogDesc> IntroDialogs { get; private set; }

        /// <summary>
        /// Edited by the "Completions" mode of DoDialogGUI, which reorders and removes entries in
        /// this same list.
        /// </summary>
        public List<DialogDesc> CompletionDialogs { get; private set; }


        /// <summary>
        /// Builds a fresh map: two joinable players, one boss, 200000 starting gold for both
        /// players and mentors, 5 XP per star, and empty goals and dialogs. Level, Priority,
        /// GoldCap, GoldToWin and GameLength stay at zero, and Difficulty stays null.
        /// </summary>
        public MapDesc(string key, MapSize mapSize, bool useSavedWorld, string worldBuildingKey)
        {
            Key = key;
            ShowHints = false;
            ShowTimer = false;
            TimeBasedXP = true;

            // A new map gets the creation time, so DoGUIForLaunch reports that neither the test
            // nor the live copy has it until a promotion stores matching ticks.
            LastSaveTime = DateTime.UtcNow;
            MapState = MapState.Dev; // gives the default value.
            DisplayName = string.Empty;
            TimedGame = false;
            PopSegRestrictions = new List<string>();
            NumActiveBosses = 1;
            MapPlayerDescs = new List<MapPlayerDesc>();
            MapSize = mapSize;
            UseSavedWorld = useSavedWorld;
            GenerateHarvestables = true;
            GenerateMiniBosses = true;
            WorldBuildingKey = worldBuildingKey;
            // Created after the collections it may read are assigned. The player loop below is
            // still empty at this point.
            MapTagManager = new MapTagManager(this);

            // Count is read before each add, so the first pass asks for start location 1 and the
            // second for 2. Location 0 is left for the boss created below.
            for (var i = 0; i < 2; i++)
            {
                var index = MapPlayerDescs.Count;
                MapPlayerDescs.Add(new MapPlayerDesc(MapPlayerDescType.Joinable, StandardMapTags.GetStandardStartLocByIndex(index + 1)));
            }

            MapGoalDescs = new List<MapGoalDesc>(); // initially empty

            LootPackage = new LootPackage();

            InitialGold = 200000;
            InitialMentorGold = 200000;
            BonusXPDesc = new BonusXpDesc();

            XpPerStar = 5;

            // For key "forest" this gives one boss keyed "boss_forest" at "std_start_loc_0". The
            // Bosses tab's "Add Boss" button builds the same pair.
            MapBossDescs = new List<MapBossDesc> {new MapBossDesc("boss_" + key, "std_start_loc_0")};

            HideGameUIDuringIntroDialogs = false;
            IntroDialogs = new List<DialogDesc>();
            CompletionDialogs = new List<DialogDesc>();

            TriggerEventMgr = new TriggerEventMgr();
        }


        /// <summary>
        /// Reads the binary form written by Save. Every read must stay in step with Save's write
        /// order, or every later value is misread. Each SaveVersion branch matches a value that
        /// only newer streams contain, and such values either default or are skipped.
        /// </summary>
        public MapDesc(Serializer serializer)
        {
            // MapState comes first because Save writes it first. An unknown name makes Enum.Parse
            // throw and aborts the whole load.
            MapState = (MapState)Enum.Parse(typeof(MapState), serializer.GetString());
            Key = serializer.GetString();
            MapTagManager = new MapTagManager(serializer);

            // Save writes the raw Ticks, and rebuilding from ticks alone gives an unspecified
            // DateTimeKind. That is harmless because DoGUIForLaunch compares Ticks only.
            if (serializer.SaveVersion >= SaveVersion.LastSaveTimeAddedToMapDesc)
            {
                LastSaveTime = new DateTime(serializer.GetLong());
            }
            else
            {
                // Streams from before this value existed load as saved now, so they will not match
                // any test or live save time.
                LastSaveTime = DateTime.UtcNow;
            }

            NumActiveBosses = serializer.GetInt();
            DisplayName = serializer.GetString();
            Level = serializer.GetInt();
            Difficulty = serializer.GetString();
            Priority = serializer.GetInt();
            GoldCap = serializer.GetInt();
            GoldToWin = serializer.GetInt();
            TimedGame = serializer.GetBoolean();
            // Example: "1.12:00:00" becomes 1 day and 12 hours, while any unparsable text becomes
            // 4 days. Note that `o` is the TryParse output, not a stored value.
            GameLength = TimeSpan.TryParse(serializer.GetString(), out var o) ? o : new TimeSpan(4, 0, 0, 0);
            ShowTimer = serializer.GetBoolean();

            if (serializer.SaveVersion >= SaveVersion.TimeBasedXP) TimeBasedXP = serializer.GetBoolean();
            else TimeBasedXP = true;

            // Starts false so that streams from before BeginHintWork, which have no boolean here,
            // load with hints off.
            ShowHints = false;
            if (serializer.SaveVersion >= SaveVersion.BeginHintWork)
            {
                ShowHints = serializer.GetBoolean();
            }

            PopSegRestrictions = new List<string>();
            var numPopSegRestrictions = serializer.GetInt();
            for (var i = 0; i < numPopSegRestrictions; i++)
            {
                PopSegRestrictions.Add(serializer.GetString());
            }

            // Save never writes this block, so it is present only in streams older than
            // RemoveRequiredInventory.
            if (serializer.SaveVersion < SaveVersion.RemoveRequiredInventory)
            {
                // Old style class file overrides no longer supported.
                // Eat overrides to keep data stream correct
                int intDialogCount = serializer.GetInt();
                for (int i = 0; i < intDialogCount; i++)
                {
                    serializer.GetString();
                }
            }

            MapPlayerDescs = new List<MapPlayerDesc>();
            var numPlayers = serializer.GetInt();
            for (var i = 0; i < numPlayers; i++)
            {
                var playerDesc = new MapPlayerDesc(serializer);
                MapPlayerDescs.Add(playerDesc);
            }


            // Get MapGoalDescs
            MapGoalDescs = new List<MapGoalDesc>();
            // Goals are count-prefixed like every list in this stream. Each one is built empty and
            // then filled by Load, unlike players and bosses, which read themselves in their
            // constructors.
            var numGoals = serializer.GetInt();
            for (var i = 0; i < numGoals; i++)
            {
                var goalDesc = new MapGoalDesc();
                goalDesc.Load(serializer);
                MapGoalDescs.Add(goalDesc);
            }

            LootPackage = new LootPackage(serializer);

            // The name must match a MapSize member or Enum.Parse throws.
            MapSize = (MapSize)Enum.Parse(typeof(MapSize), serializer.GetString());
            UseSavedWorld = serializer.GetBoolean();
            // For older streams both flags keep the bool default of false, not the true that a new
            // map gets.
            if (serializer.SaveVersion >= SaveVersion.AddedGenerateHarvestablesMapDesc)
            {
                GenerateHarvestables = serializer.GetBoolean();
                GenerateMiniBosses = serializer.GetBoolean();
            }

            WorldBuildingKey = serializer.GetString();

            InitialGold = serializer.GetInt();
            // Mentor gold starts as a copy of player gold. An old stream with InitialGold 5000
            // therefore loads with InitialMentorGold 5000, and newer streams overwrite it with
            // their own value.
            InitialMentorGold = InitialGold;
            if (serializer.SaveVersion >= SaveVersion.InitialMentorGold)
            {
                InitialMentorGold = serializer.GetInt();
            }

            // Older streams carried a string and an int here. Both are read and discarded only so
            // the following reads stay aligned.
            if (serializer.SaveVersion < SaveVersion.ConversionToLocationTags)
            {
                serializer.GetString();
                serializer.GetInt();
            }

            XpPerStar = serializer.GetInt();

            BonusXPDesc = new BonusXpDesc(serializer);

            // Older streams leave this at false.
            if (serializer.SaveVersion >= SaveVersion.OptionToHideGameUIDuringIntroDialogs)
            {
                HideGameUIDuringIntroDialogs = serializer.GetBoolean();
            }

            IntroDialogs = new List<DialogDesc>();
            var numIntroDialogs = serializer.GetInt();
            for (int i = 0; i < numIntroDialogs; i++)
            {
                var dialog = new DialogDesc();
                // Dialogs resolve against the tag manager, which is why MapTagManager must be
                // built near the top, before any dialog loads.
                dialog.Load(serializer, MapTagManager);
                IntroDialogs.Add(dialog);
            }

            CompletionDialogs = new List<DialogDesc>();
            var numCompletionDialogs = serializer.GetInt();
            for (int i = 0; i < numCompletionDialogs; i++)
            {
                var dialog = new DialogDesc();
                dialog.Load(serializer, MapTagManager);
                CompletionDialogs.Add(dialog);
            }

            MapBossDescs = new List<MapBossDesc>();
            var countbosses = serializer.GetInt();
            for (var i = 0; i < countbosses; i++)
            {
                var bossDesc = new MapBossDesc(serializer);
                MapBossDescs.Add(bossDesc);
            }

            // Older streams have no trigger data, so they get an empty manager instead of one read
            // from the stream.
            if (serializer.SaveVersion >= SaveVersion.InitialEventTriggerMgr)
            {
                TriggerEventMgr = new TriggerEventMgr(serializer);
            }
            else
            {
                TriggerEventMgr = new TriggerEventMgr();
            }

        }



        /// <summary>
        /// Reads the database form written by SaveToDB, using named keys with per-key fallbacks.
        /// Several fallbacks differ from a new map's values, as the comparisons below show.
        /// </summary>
        public MapDesc(DatabaseObject obj)
        {
            // Because this falls back to Live, a record with no MapState loads as Live, not Dev
            // like a new map.
            MapState = obj.GetEnumValueInObj("MapState", MapState.Live); // Defaulting to live when not stored.

            Key = obj.GetStringValueInObj("Key", "Unknown");

            // When the record has no "TagManager" entry, null is passed in instead of a
            // sub-object.
            MapTagManager = new MapTagManager(obj.Contains("TagManager") ? obj.GetObject("TagManager") : null);

            if (obj.Contains("LastSaveTime"))
            {
                LastSaveTime = obj.GetDateTime("LastSaveTime");
            }
            else
            {
                LastSaveTime = DateTime.UtcNow;
            }

            // Falls back to 0 here, whereas a new map starts with 1.
            NumActiveBosses = obj.GetIntValueInObj("NumActiveBosses", 0);

            // This fallback becomes a real display name, so a record with no name shows "Unknown
            // Display Name" and not its key.
            DisplayName = obj.GetStringValueInObj("DisplayName", "Unknown Display Name");
            Level = obj.GetIntValueInObj("Level", 0);
            Difficulty = obj.GetStringValueInObj("Difficulty", "Medium");
            Priority = obj.GetIntValueInObj("Priority", 0);
            GoldCap = obj.GetIntValueInObj("GoldCap", 0);
            GoldToWin = obj.GetIntValueInObj("GoldToWin", -1);
            TimedGame = obj.GetBoolValueInObj("TimedGame", true);
            ShowTimer = obj.GetBoolValueInObj("ShowTimer", true);
            TimeBasedXP = obj.GetBoolValueInObj("TimeBasedXP", true);
            ShowHints = obj.GetBoolValueInObj("ShowHints", false);
            // The fallback "4.00:00" parses as 4 days, 0 hours and 0 minutes, the same span as the
            // explicit fallback below.
            var gameLengthString = obj.GetStringValueInObj("GameLength", "4.00:00");
            if (TimeSpan.TryParse(gameLengthString, out var r))
                GameLength = r;
            else
                GameLength = new TimeSpan(4, 0, 0, 0);

            PopSegRestrictions = new List<string>();
            var popSegRestrictionsArray = obj.GetArray("PopSegRestrictions");
            if (popSegRestrictionsArray != null)
            {
                for (var i = 0; i < popSegRestrictionsArray.Count; i++)
                {
                    var popSeg = popSegRestrictionsArray.GetString(i);
                    // Null or empty entries are skipped here. The binary path keeps whatever
                    // strings it reads.
                    if (string.IsNullOrEmpty(popSeg))
                        continue;

                    PopSegRestrictions.Add(popSeg);
                }
            }

            MapPlayerDescs = new List<MapPlayerDesc>();
            var playersArray = obj.GetArray("Players");
            if (playersArray != null)
            {
                for (var i = 0; i < playersArray.Count; i++)
                {
                    var dbPlayerDesc = playersArray.GetObject(i);
                    var playerDesc = new MapPlayerDesc(dbPlayerDesc);
                    // Inactive slots are discarded during load, so saving again removes them from
                    // the record.
                    if (playerDesc.MapPlayerDescType != MapPlayerDescType.Inactive)
                        MapPlayerDescs.Add(playerDesc);
                }
            }
            

            // Get MapGoalDescs
            MapGoalDescs = new List<MapGoalDesc>();
            // Goals are stored under "GoalsByStar", the key SaveToDB writes only when there is at
            // least one goal.
            var dbGoalsByStarTable = obj.GetArray("GoalsByStar");
            if (dbGoalsByStarTable != null)
            {
                for (var i = 0; i < dbGoalsByStarTable.Count; i++)
                {
                    var dbGoalDesc = dbGoalsByStarTable.GetObject(i);
                    var goalDesc = new MapGoalDesc(dbGoalDesc);
                    MapGoalDescs.Add(goalDesc);
                }
            }

            LootPackage = new LootPackage(obj.GetObject("LootPackage"));

            // Falls back to Large when the record has no stored size.
            MapSize = obj.GetEnumValueInObj("MapSize", MapSize.Large);

            UseSavedWorld = obj.GetBoolValueInObj("UseSavedWorld", false);

            // Both generation flags fall back to false, whereas a new map sets them true.
            GenerateHarvestables = obj.GetBoolValueInObj("GenerateHarvestables", false);
            GenerateMiniBosses = obj.GetBoolValueInObj("GenerateMiniBosses", false);

            WorldBuildingKey = obj.GetStringValueInObj("WorldBuildingKey", "default");

            // Falls back to 0 here, against 200000 for a new map.
            InitialGold = obj.GetIntValueInObj("InitialGold", 0);
            // The fallback is the InitialGold value just read, so records without mentor gold copy
            // the player gold.
            InitialMentorGold = obj.GetIntValueInObj("InitialMentorGold", InitialGold);

            // The stored key is spelled "XPPerStar". It must stay identical to the one SaveToDB
            // writes.
            XpPerStar = obj.GetIntValueInObj("XPPerStar", 5);

            BonusXPDesc = new BonusXpDesc(obj.GetObject("BonusXP"));

            HideGameUIDuringIntroDialogs = obj.GetBoolValueInObj("HideGameUIDuringIntroDialogs", false);

            IntroDialogs = new List<DialogDesc>();
            CompletionDialogs = new List<DialogDesc>();
            // Both dialog lists sit inside one "Dialogs" object. Either array, or the whole
            // object, may be absent, and the lists then stay empty.
            var dialogsObj = obj.GetObject("Dialogs");
            if (dialogsObj != null)
            {
                var introDialogsTable = dialogsObj.GetArray("IntroDialogs");
                if (introDialogsTable != null)
                {
                    for (var i = 0; i < introDialogsTable.Count; i++)
                    {
                        var dbDialogDesc = introDialogsTable.GetObject(i);
                        var dialog = new DialogDesc(dbDialogDesc, MapTagManager);
                        IntroDialogs.Add(dialog);
                    }
                }

                var compDialogsTable = dialogsObj.GetArray("CompletionDialogs");
                if (compDialogsTable != null)
                {
                    for (var i = 0; i < compDialogsTable.Count; i++)
                    {
                        var dbDialogDesc = compDialogsTable.GetObject(i);
                        var dialog = new DialogDesc(dbDialogDesc, MapTagManager);
                        CompletionDialogs.Add(dialog);
                    }
                }
            }

            // Bosses
            MapBossDescs = new List<MapBossDesc>();
            // Each array element holds two sub-objects, "BossDesc" and "MapBossDesc", matching the
            // pair SaveToDB writes.
            var bossesArray = obj.GetArray("Bosses");
            if (bossesArray != null)
            {
                for (var i = 0; i < bossesArray.Count; i++)
                {
                    var bossObj = bossesArray.GetObject(i);
                    var bossDescObj = bossObj.GetObject("BossDesc");
                    var mapBossDescObj = bossObj.GetObject("MapBossDesc");
                    // The library key comes from the array position: for Key "forest" the second
                    // boss gets "boss1_forest". That differs from the "boss_" + Key form used by
                    // the default constructor and by "Add Boss".
                    var bossLibraryKey = $"boss{i}_{Key}";
                    var bossDesc = new MapBossDesc(mapBossDescObj, bossDescObj, bossLibraryKey);
                    MapBossDescs.Add(bossDesc);
                }
            }
            // Runs after players and bosses are loaded. Of the three constructors, only this one
            // calls SetupStandardTags.
            this.MapTagManager.SetupStandardTags(this);
            // Built from the map's own record, not a sub-object, because TriggerEventMgr.SaveToDB
            // writes onto that same record.
            TriggerEventMgr = new TriggerEventMgr(obj);
        }


        /// <summary>
        /// Writes the keys the database constructor reads. "Active" is always set true but is not
        /// read back by that constructor. Null strings become empty strings. Empty PopSeg, goal,
        /// dialog and boss collections are left out entirely, and the loader then rebuilds them as
        /// empty lists. "Players" is always written.
        /// </summary>
        public void SaveToDB(DatabaseObject obj)
        {
            obj.Set("Active", true);
            obj.Set("MapState", MapState.ToString());
            obj.Set("Key", Key ?? string.Empty);
            
            // The sub-object is attached under "TagManager", the key the constructor looks for,
            // and then filled by the tag manager.
            var tagManagerObj = new DatabaseObject();
            obj.Set("TagManager", tagManagerObj);
            MapTagManager.SaveToDB(tagManagerObj);

            obj.Set("LastSaveTime", LastSaveTime);
            obj.Set("NumActiveBosses", NumActiveBosses);
            // Writes through the getter, so an unset name is stored as the key.
            obj.Set("DisplayName", DisplayName ?? string.Empty);
            obj.Set("Level", Level);
            obj.Set("Difficulty", Difficulty ?? string.Empty);
            obj.Set("Priority", Priority);
            obj.Set("GoldCap", GoldCap);
            obj.Set("GoldToWin", GoldToWin);
            obj.Set("TimedGame", TimedGame);
            obj.Set("GameLength", GameLength.ToString());
            obj.Set("ShowTimer", ShowTimer);
            obj.Set("TimeBasedXP", TimeBasedXP);
            obj.Set("ShowHints", ShowHints);

            // Left out when empty. The loader treats a missing array as no restrictions.
            if (PopSegRestrictions.Count > 0)
            {
                var popSegRestrictionsArray = new DatabaseArray();
                obj.Set("PopSegRestrictions", popSegRestrictionsArray);
                foreach (var popSeg in PopSegRestrictions)
                {
                    popSegRestrictionsArray.Add(popSeg);
                }
            }

            // Save MapPlayerDescs
            var playersArray = new DatabaseArray();
            // Written even when empty, and each player fills its own sub-object.
            obj.Set("Players", playersArray);
            foreach (var playerDesc in MapPlayerDescs)
            {
                var playerDescDb = new DatabaseObject();
                playersArray.Add(playerDescDb);
                playerDesc.SaveToDB(playerDescDb);
            }

            // Save MapGoalDescs (if any)
            if (MapGoalDescs.Count > 0)
            {
                // Uses the "GoalsByStar" key that the constructor reads.
                var goalsArray = new DatabaseArray();
                obj.Set("GoalsByStar", goalsArray);
                foreach (var goalDesc in MapGoalDescs)
                {
                    var goalDescDb = new DatabaseObject();
                    goalsArray.Add(goalDescDb);
                    goalDesc.SaveToDB(goalDescDb);
                }
            }

            // Always written, under the "LootPackage" key the constructor reads.
            var lootPackageObj = new DatabaseObject();
            obj.Set("LootPackage", lootPackageObj);
            LootPackage.SaveToDB(lootPackageObj);

            obj.Set("MapSize", MapSize.ToString());
            obj.Set("UseSavedWorld", UseSavedWorld);
            obj.Set("GenerateHarvestables", GenerateHarvestables);
            obj.Set("GenerateMiniBosses", GenerateMiniBosses);
            obj.Set("WorldBuildingKey", WorldBuildingKey ?? string.Empty);
            obj.Set("InitialGold", InitialGold);
            obj.Set("InitialMentorGold", InitialMentorGold);
            obj.Set("XPPerStar", XpPerStar);
            var bonusXPObj = new DatabaseObject();
            obj.Set("BonusXP", bonusXPObj);
            BonusXPDesc.SaveToDB(bonusXPObj);

            obj.Set("HideGameUIDuringIntroDialogs", HideGameUIDuringIntroDialogs);

            // The "Dialogs" object is created only if at least one list has entries, and each
            // inner array only if its own list is non-empty.
            if (IntroDialogs.Count > 0 || CompletionDialogs.Count > 0)
            {
                var dialogsObj = new DatabaseObject();
                obj.Set("Dialogs", dialogsObj);
                if (IntroDialogs.Count > 0)
                {
                    var introDialogsArray = new DatabaseArray();
                    dialogsObj.Set("IntroDialogs", introDialogsArray);
                    foreach (var introDialog in IntroDialogs)
                    {
                        var dbDialogDesc = new DatabaseObject();
                        introDialogsArray.Add(dbDialogDesc);
                        introDialog.SaveToDB(dbDialogDesc);
                    }
                }
                if (CompletionDialogs.Count > 0)
                {
                    var compDialogsArray = new DatabaseArray();
                    dialogsObj.Set("CompletionDialogs", compDialogsArray);
                    foreach (var completionDialog in CompletionDialogs)
                    {
                        var dbDialogDesc = new DatabaseObject();
                        compDialogsArray.Add(dbDialogDesc);
                        completionDialog.SaveToDB(dbDialogDesc);
                    }
                }
            }


            
            // Each boss becomes one array element holding a "BossDesc" and a "MapBossDesc"
            // sub-object. The boss fills both.
            if (MapBossDescs.Count > 0)
            {
                var bossesArray = new DatabaseArray();
                obj.Set("Bosses", bossesArray);
                foreach (var bossDesc in MapBossDescs)
                {
                    var bossArrayObj = new DatabaseObject();
                    bossesArray.Add(bossArrayObj);
                    var bossDescObj = new DatabaseObject();
                    bossArrayObj.Set("BossDesc", bossDescObj);
                    var mapBossDescObj = new DatabaseObject();
                    bossArrayObj.Set("MapBossDesc", mapBossDescObj);
                    bossDesc.SaveToDB(mapBossDescObj, bossDescObj);
                }
            }

            // Writes onto the map's record itself, which is why the constructor passes the whole
            // record back to TriggerEventMgr.
            TriggerEventMgr.SaveToDB(obj);
        }


        /// <summary>
        /// Writes the binary form in the exact order the Serializer constructor reads, always using
        /// the newest layout. Any added value must be appended in step with a matching read gated
        /// by a new SaveVersion. saveType reaches only goals, loot and bosses.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            // Key is written as is, with no null substitution, unlike the display name and
            // difficulty that follow.
            serializer.Add(MapState.ToString());
            serializer.Add(Key);
            MapTagManager.Save(serializer);
            // Ticks keep full precision, so the reloaded value compares equal in DoGUIForLaunch.
            serializer.Add(LastSaveTime.Ticks);
            serializer.Add(NumActiveBosses);
            serializer.Add(DisplayName ?? string.Empty);
            serializer.Add(Level);
            serializer.Add(Difficulty ?? string.Empty);
            serializer.Add(Priority);
            serializer.Add(GoldCap);
            serializer.Add(GoldToWin);
            serializer.Add(TimedGame);
            // TimeSpan.ToString() output, parsed back with TimeSpan.TryParse on load.
            serializer.Add(GameLength.ToString());
            serializer.Add(ShowTimer);
            serializer.Add(TimeBasedXP);
            serializer.Add(ShowHints);
            // Each list is written as a count followed by its items, the shape every loop in the
            // reading constructor expects.
            serializer.Add(PopSegRestrictions.Count);
            foreach (var popSeg in PopSegRestrictions)
            {
                serializer.Add(popSeg);
            }
            serializer.Add(MapPlayerDescs.Count);
            foreach (var mapPlayerDesc in MapPlayerDescs)
            {
                mapPlayerDesc.Save(serializer);
            }
            serializer.Add(MapGoalDescs.Count);
            foreach (var goalDesc in MapGoalDescs)
            {
                goalDesc.Save(serializer, saveType);
            }


            // Written without a count because the loot package reads itself back as a single
            // object.
            LootPackage.Save(serializer, saveType);

            serializer.Add(MapSize.ToString());
            serializer.Add(UseSavedWorld);
            serializer.Add(GenerateHarvestables);
            serializer.Add(GenerateMiniBosses);
            serializer.Add(WorldBuildingKey ?? string.Empty);
            serializer.Add(InitialGold);
            serializer.Add(InitialMentorGold);
            serializer.Add(XpPerStar);
            // Written after XpPerStar, the order in which the reader builds BonusXpDesc.
            BonusXPDesc.Save(serializer);

            serializer.Add(HideGameUIDuringIntroDialogs);

            serializer.Add(IntroDialogs.Count);
            foreach (var dialog in IntroDialogs)
            {
                dialog.Save(serializer);
            }

            serializer.Add(CompletionDialogs.Count);
            foreach (var dialog in CompletionDialogs)
            {
                dialog.Save(serializer);
            }

            // Bosses come after both dialog lists and before the trigger data, matching the
            // reader.
            serializer.Add(MapBossDescs.Count);
            foreach (var bossDesc in MapBossDescs)
            {
                bossDesc.Save(serializer, saveType);
            }

            TriggerEventMgr.Save(serializer);
        }


        /// <summary>
        /// Moving the save time breaks tick equality with the test and live copies, so both "has
        /// latest" toggles in DoGUIForLaunch become unchecked.
        /// </summary>
        public void UpdateLastSaveTime()
        {
            LastSaveTime = DateTime.UtcNow;
        }

        /// <summary>
        /// A null or empty list leaves the current intro dialogs untouched. Otherwise the list is
        /// copied into a new List, but the DialogDesc objects inside are shared with the caller.
        /// </summary>
        public void UpdateIntroDialogsWithDeprecatedOverrides(List<DialogDesc> dialogs)
        {
            if(dialogs != null && dialogs.Count > 0)
            {
                IntroDialogs = new List<DialogDesc>(dialogs);
            }
        }

        /// <summary>
        /// Counts player slots that are not Inactive, then adds one per boss. Example: two Joinable
        /// slots, one Inactive slot and one boss give 3.
        /// </summary>
        public int GetNumPlayersForPlayersArray()
        {
            var numPlayers = 0;
            foreach (var playerDesc in MapPlayerDescs)
            {
                if (playerDesc.MapPlayerDescType != MapPlayerDescType.Inactive)
                    numPlayers++;
            }
            // Each boss we have is a player.
            numPlayers += MapBossDescs.Count;
            return numPlayers;
        }

        /// <summary>
        /// The tabs of DoMainGUI. The grid index is stored as an int and cast back to this enum, so
        /// the declaration order decides which tab each stored index opens.
        /// </summary>
        private enum MapdescEditMode
        {
            Basics,
            Players,
            Bosses,
            Loot,
            Goals,
            WorldGen,
            PromoteHistory,
            TriggerEvents,
            ResourceTest
        }

        // Returns true if the map desc might need to be saved
        public bool DoGUIMisc()
        {
            // Shows only the XPPerStar field. The return value is true when that field was changed
            // this frame.
            var mightNeedSaving = false;
            GUILayout.BeginVertical("box");
            XpPerStar = HelperFunctions.NumberEditField("XPPerStar", XpPerStar, ref mightNeedSaving);
            GUILayout.EndVertical();

            return mightNeedSaving;
        }

        /// <summary>
        /// Only ever sets changed to true, never back to false, so one flag can collect edits from
        /// many fields.
        /// </summary>
        private static bool ToggleEditField(bool value, string label, ref bool changed)
        {
            // The toggle's new state is returned whether or not it changed.
            var result = GUILayout.Toggle(value, label);
            if (result != value)
                changed = true;
            return result;
        }

        /// <summary>
        /// Called every GUI frame. It draws the tab selected by the stored grid index and returns
        /// true if any edit happened this frame. The selected tab persists in guiDataHelper across
        /// frames.
        /// </summary>
        public bool DoMainGUI(GUIDataHelper guiDataHelper)
        {
            var mightNeedSaving = false;

            GUILayout.BeginVertical("box");

            var modeData = guiDataHelper.GetIntData("MapDesc_EditMode");
            GUILayout.BeginVertical("box");
            // Nine tab names laid out four per row. The returned index is written straight back
            // into the stored data.
            modeData.Int = GUILayout.SelectionGrid(modeData.Int, Enum.GetNames(typeof(MapdescEditMode)), 4);
            GUILayout.EndVertical();

            var editMode = (MapdescEditMode)modeData.Int;

            // Always make sure to request this data if it's not set, so that we are more likely to have data when user
            // decides to view it.
            var historyRequestedData = guiDataHelper.GetBoolData("MapDesc_HistoryRequested");

            // The selected tab is drawn inside its own box.
            GUILayout.BeginVertical("box");

            switch (editMode)
            {
                case MapdescEditMode.Basics:
                    DisplayName = HelperFunctions.TextEditField("DisplayName", DisplayName, ref mightNeedSaving);
                    XpPerStar = HelperFunctions.NumberEditField("XPPerStar", XpPerStar, ref mightNeedSaving);
                    Level = HelperFunctions.NumberEditField("Level", Level, ref mightNeedSaving);
                    ShowHints = ToggleEditField(ShowHints, "Show Hints", ref mightNeedSaving);
                    TimedGame = ToggleEditField(TimedGame, "Timed Game", ref mightNeedSaving);
                    ShowTimer = ToggleEditField(ShowTimer, "Show Timer", ref mightNeedSaving);
                    TimeBasedXP = ToggleEditField(TimeBasedXP, "Time-Based XP", ref mightNeedSaving);

                    GUILayout.BeginHorizontal();
                    GUILayout.Label("GameLength:", GUILayout.ExpandWidth(false));
                    // The text is cached per map key so that half-typed, unparsable text survives
                    // between frames. GameLength changes only when the text parses and differs:
                    // typing "2:00:00" sets 2 hours, while "2:00:" leaves GameLength alone.
                    var timeSpanString = guiDataHelper.GetStringData($"MapDesc_{Key}_GameLength");
                    if (timeSpanString.String == null)
                        timeSpanString.String = GameLength.ToString();
                    // The check uses the text as it was before this frame's TextField, turning the
                    // field red when that text does not parse. The color is reset right after the
                    // field so later controls are not tinted.
                    if (!TimeSpan.TryParse(timeSpanString.String, out var timeSpan))
                        GUI.contentColor = Color.red;
                    timeSpanString.String = GUILayout.TextField(timeSpanString.String);
                    GUI.contentColor = Color.white;
                    if (TimeSpan.TryParse(timeSpanString.String, out timeSpan) && timeSpan.CompareTo(GameLength) != 0)
                    {
                        GameLength = timeSpan;
                        mightNeedSaving = true;
                    }
                    GUILayout.EndHorizontal();

                    GUILayout.BeginVertical("box");
                    GUILayout.Label("PopSeg Restrictions");
                    // Clearing a field removes its entry. The loop then breaks because the indices
                    // after it have shifted.
                    for (var i = 0; i < PopSegRestrictions.Count; i++)
                    {
                        var strOut = GUILayout.TextField(PopSegRestrictions[i]);
                        if (strOut != PopSegRestrictions[i])
                        {
                            if (string.IsNullOrEmpty(strOut))
                            {
                                PopSegRestrictions.RemoveAt(i);
                                mightNeedSaving = true;
                                break;
                            }
                            else
                            {
                                PopSegRestrictions[i] = strOut;
                                mightNeedSaving = true;
                            }
                        }

                    }
                    // The trailing field starts empty every frame, so the first character typed
                    // adds a new entry at once. Later keystrokes edit that entry through the loop
                    // above.
                    var newPopSeg = GUILayout.TextField(string.Empty);
                    if (!string.IsNullOrEmpty(newPopSeg))
                    {
                        PopSegRestrictions.Add(newPopSeg);
                        mightNeedSaving = true;
                    }

                    GUILayout.EndVertical();
                    break;
                case MapdescEditMode.TriggerEvents:
                    if (TriggerEventMgr.DoGUI(guiDataHelper))
                        mightNeedSaving = true;
                    break;
                case MapdescEditMode.Players:
                    GUILayout.Label("Players");
                    // The scroll state is keyed by the list instance itself.
                    var scrollData = guiDataHelper.GetScrollData(MapPlayerDescs);
                    GUILayout.BeginVertical("box");
                    scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
                    var index = 0;
                    foreach (var mapPlayerDesc in MapPlayerDescs)
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.BeginVertical("box");
                        // Each player's GUI gets its position in the list, which is counted only
                        // for players actually drawn.
                        if (mapPlayerDesc.DoGUI(guiDataHelper, MapTagManager, index))
                            mightNeedSaving = true;
                        GUILayout.EndVertical();

                        // Removing an item ends the foreach, since changing the list would break
                        // its enumerator. EndHorizontal is called first so the layout groups stay
                        // balanced.
                        if (GUILayout.Button("Remove"))
                        {
                            MapPlayerDescs.Remove(mapPlayerDesc);
                            mightNeedSaving = true;
                            GUILayout.EndHorizontal();
                            break;
                        }
                        GUILayout.EndHorizontal();
                        index++;
                    }

                    if (GUILayout.Button("Add Player"))
                    {
                        // Players added here start NotJoinable with no start location.
                        MapPlayerDescs.Add(new MapPlayerDesc(MapPlayerDescType.NotJoinable, string.Empty));
                        mightNeedSaving = true;
                    }

                    GUILayout.EndScrollView();
                    GUILayout.EndVertical();
                    break;

                case MapdescEditMode.Bosses:
                    GUILayout.Label("Bosses");
                    scrollData = guiDataHelper.GetScrollData(MapBossDescs);
                    scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
                    index = 0;
                    foreach (var bossDesc in MapBossDescs)
                    {
                        GUILayout.BeginHorizontal();
                        GUILayout.BeginVertical("box");
                        // Bosses are edited against the world-object descriptions held by the
                        // global library configuration.
                        if (bossDesc.DoGUI(Globals.ConnectionMgr.LibraryConfig.WODescMgr, MapTagManager, guiDataHelper, index))
                            mightNeedSaving = true;
                        GUILayout.EndVertical();

                        if (GUILayout.Button("Remove"))
                        {
                            MapBossDescs.Remove(bossDesc);
                            mightNeedSaving = true;
                            GUILayout.EndHorizontal();
                            break;
                        }
                        GUILayout.EndHorizontal();
                        index++;
                    }

                    if (GUILayout.Button("Add Boss (!= 1 not tested)"))
                    {
                        // Uses the same key and start location as the boss a new map starts with.
                        MapBossDescs.Add(new MapBossDesc("boss_" + Key, "std_start_loc_0"));
                        mightNeedSaving = true;
                    }

                    GUILayout.EndScrollView();
                    break;
                case MapdescEditMode.Loot:
                    if (LootPackage.DoGUI(Globals.ConnectionMgr.LibraryConfig.WODescMgr))
                        mightNeedSaving = true;
                    break;
                case MapdescEditMode.Goals:
                    scrollData = guiDataHelper.GetScrollData("Goals");
                    scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
                    var goalsList = MapGoalDescs;
                    // Removals are collected and applied only after the loop, because removing
                    // inside the foreach would break it.
                    var toRemove = new List<MapGoalDesc>();
                    foreach (var goalDesc in goalsList)
                    {

                        GUILayout.BeginHorizontal();
                        if (goalDesc.DoGUI(MapSize, Globals.ConnectionMgr.LibraryConfig.WODescMgr))
                            mightNeedSaving = true;
                        if (GUILayout.Button("Remove"))
                        {
                            toRemove.Add(goalDesc);
                            mightNeedSaving = true;
                        }

                        GUILayout.EndHorizontal();
                    }

                    // Remove after iteration
                    foreach (var goalDesc in toRemove)
                    {
                        goalsList.Remove(goalDesc);
                    }

                    if (GUILayout.Button("Add"))
                    {
                        goalsList.Add(new MapGoalDesc());
                        mightNeedSaving = true;
                    }
                    GUILayout.EndScrollView();
                    break;

                case MapdescEditMode.WorldGen:

                    // Each toggle's result is written straight back, and the shared flag is set
                    // only when a value actually flipped.
                    UseSavedWorld = ToggleEditField(UseSavedWorld, "UseSavedWorld", ref mightNeedSaving);
                    GenerateHarvestables = ToggleEditField(GenerateHarvestables, "GenerateHarvestables", ref mightNeedSaving);
                    GenerateMiniBosses = ToggleEditField(GenerateMiniBosses, "GenerateMiniBosses", ref mightNeedSaving);

                    GUILayout.BeginHorizontal();

                    GUILayout.BeginVertical("box");
                    GUILayout.Label("MapSize");
                    foreach (var mapSize in (MapSize[])Enum.GetValues(typeof(MapSize)))
                    {
                        // Acts like a radio group. The current size's toggle returns true every
                        // frame, so the second condition stops that from counting as a change.
                        // Only clicking another size switches and flags a change.
                        if (GUILayout.Toggle(MapSize == mapSize, mapSize.ToString()) && MapSize != mapSize)
                        {
                            MapSize = mapSize;
                            mightNeedSaving = true;
                        }
                    }
                    GUILayout.EndVertical();
                    GUILayout.BeginVertical("box");
                        GUILayout.Label("WorldBuildingKey");
                        var scrollData2 = guiDataHelper.GetScrollData("MapDesc_WorldBuildingKey");
                        scrollData2.ScrollVector = GUILayout.BeginScrollView(scrollData2.ScrollVector);
                        var config = Globals.ConnectionMgr.LibraryConfig;
                        foreach (var keyVal in config.RingInfos)
                        {
                            // The same radio-group pattern, applied to the ring keys from the
                            // library configuration.
                            if (GUILayout.Toggle(WorldBuildingKey == keyVal.Key, keyVal.Key) && WorldBuildingKey != keyVal.Key)
                            {
                                WorldBuildingKey = keyVal.Key;
                                mightNeedSaving = true;
                            }
                        }
                        GUILayout.EndScrollView();
                    GUILayout.EndVertical();


                    GUILayout.EndHorizontal();

                    break;

                case MapdescEditMode.PromoteHistory:
                    // The history is requested once per visit to this tab, and the callback stores
                    // the returned entries. Until they arrive, the null array shows "Fetching
                    // history...".
                    if (!historyRequestedData.Bool)
                    {
                        historyRequestedData.Bool = true;
                        Globals.ConnectionMgr.RequestMapDescPromoteHistory(
                            Key,
                            entries => { _mapDescPromoteHistoryEntries = entries; });
                    }

                    if (_mapDescPromoteHistoryEntries == null)
                    {
                        GUILayout.Label("Fetching history...");
                    }
                    else if (_mapDescPromoteHistoryEntries.Length == 0)
                    {
                        GUILayout.Label("No history of promotion. (Always a bridesmaid....)");
                    }
                    else
                    {
                        scrollData = guiDataHelper.GetScrollData("MapDesc_PromoteHistoryScroll");
                        scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
                        foreach (var entry in _mapDescPromoteHistoryEntries)
                        {
                            var promoteTime = entry.PromoteTime;
                            var promotedBy = entry.PromotedBy;
                            var promoteMode = entry.PromoteMode;
                            var promoteReason = entry.PromoteReason;

                            GUILayout.BeginHorizontal();
                            if (GUILayout.Button("Fetch To Edit", GUILayout.Width(100)))
                            {
                                // Each row's button asks the connection manager to fetch that
                                // promoted version for editing.
                                Globals.ConnectionMgr.MapDescEditPromoteHistoryFetchReq(entry);
                            }
                            GUILayout.Label(promoteMode, GUILayout.Width(60));
                            GUILayout.Label(promoteTime.ToString(CultureInfo.InvariantCulture), GUILayout.Width(200));
                            GUILayout.Label(promotedBy, GUILayout.Width(150));
                            GUILayout.Label(promoteReason, GUILayout.ExpandWidth(false));
                            GUILayout.EndHorizontal();
                        }

                        GUILayout.EndScrollView();
                    }

                    break;
                case MapdescEditMode.ResourceTest:
                    // Each press builds a fresh resource report, replacing any earlier one, and
                    // starts generating its data.
                    if (GUILayout.Button("Test Resources", GUILayout.Width(120)))
                    {
                        _mapDescResourceDataGui = new MapDescResourceData_GUI(this, Globals.ConnectionMgr.LibraryConfig);
                        _mapDescResourceDataGui.GenerateData();
                    }

                    if (_mapDescResourceDataGui == null)
                    {
                        GUILayout.Label("No Data");
                    }
                    else if (string.IsNullOrEmpty(_mapDescResourceDataGui.Response))
                    {
                        GUILayout.Label("Building Data...");
                    }
                    else
                    {
                        GUILayout.Label(_mapDescResourceDataGui.Response);
                        if (_mapDescResourceDataGui.Response == "Success")
                        {
                            _mapDescResourceDataGui.DoGUI(guiDataHelper);
                        }
                    }
                    break;

                default:
                    // Reached when a stored grid index lies outside the enum's range.
                    throw new ArgumentOutOfRangeException();
            }

            // Leaving the history tab clears the request flag and the entries, so the next visit
            // fetches fresh history.
            if (editMode != MapdescEditMode.PromoteHistory)
            {
                historyRequestedData.Bool = false;
                _mapDescPromoteHistoryEntries = null;
            }

            GUILayout.EndVertical();

            GUILayout.EndVertical();
            return mightNeedSaving;
        }

        // Returns what the user chose to do with this map (edit, launch or promote)
        public MapDescriptionListGUIResult DoGUIForLaunch(MapDesc mapDesc, MapDescMgr mapDescMgr, DateTime mapDescTestLastSave, DateTime mapDestLiveLastSave)
        {
            // Draws one row of the map list. The title and restrictions come from this object,
            // while player counts, level, length, save time and the launch condition come from the
            // mapDesc argument.
            var result = MapDescriptionListGUIResult.Nothing;
            GUILayout.BeginHorizontal("box");
            GUILayout.BeginVertical("box");
            GUILayout.Label($"{DisplayName}  ({Key})");

            // Joins the restrictions with ", ", so "a" and "b" give "a, b". When the list is empty
            // the label is skipped.
            var popSegRestrictions = string.Empty;
            foreach (var popSeg in PopSegRestrictions)
            {
                if (!string.IsNullOrEmpty(popSegRestrictions))
                    popSegRestrictions += ", ";

                popSegRestrictions += popSeg;
            }

            if (!string.IsNullOrEmpty(popSegRestrictions))
            {
                GUILayout.Label($"  PopSegRestrictions: {popSegRestrictions}");
            }

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();
            GUILayout.Label("   NumJoinablePlayers: " + mapDesc.MapPlayerDescs.FindAll(p => p.MapPlayerDescType == MapPlayerDescType.Joinable).Count);
            GUILayout.Label("   NumMentorPlayers: " + mapDesc.MapPlayerDescs.FindAll(p => p.MapPlayerDescType == MapPlayerDescType.Mentor).Count);
            GUILayout.EndVertical();


            GUILayout.BeginVertical();
            // The level is shown next to the difficulty that mapDescMgr derives from it.
            GUILayout.Label($"   Level: {mapDesc.Level} ({mapDescMgr.GetDifficultyFromLevel(mapDesc.Level)})");
            GUILayout.EndVertical();

            GUILayout.Label("   GameLength: " + mapDesc.GameLength);

            GUILayout.EndHorizontal();

            // A copy counts as latest only on exact tick equality with this map's save time. Any
            // later UpdateLastSaveTime clears both.
            var hasTestLatest = mapDesc.LastSaveTime.Ticks == mapDescTestLastSave.Ticks;
            var hasLiveLatest = mapDesc.LastSaveTime.Ticks == mapDestLiveLastSave.Ticks;


            GUILayout.BeginHorizontal();
            GUILayout.Space(20);
            // A checked toggle returns true without any click, so the second condition makes only
            // a click on an unchecked toggle request promotion. A checked one cannot be unchecked
            // into an action.
            if (GUILayout.Toggle(hasTestLatest, "Test has latest", GUILayout.ExpandWidth(false)) && !hasTestLatest)
                result = MapDescriptionListGUIResult.PromoteToTest;
            GUILayout.Space(20);
            if (GUILayout.Toggle(hasLiveLatest, "Live has latest", GUILayout.ExpandWidth(false)) && !hasLiveLatest)
                result = MapDescriptionListGUIResult.PromoteToLive;
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            GUILayout.BeginVertical(GUILayout.Width(120));
            // Checked after the promote toggles, so in the same frame Edit, and then Launch,
            // override a promote result.
            if (GUILayout.Button("Edit", GUILayout.Width(120)))
                result = MapDescriptionListGUIResult.Edit;
            // The Launch button is drawn only for maps that use a saved world.
            if (mapDesc.UseSavedWorld && GUILayout.Button("Launch World", GUILayout.Width(120)))
                result = MapDescriptionListGUIResult.Launch;

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            return result;
        }

        /// <summary>
        /// Adds to setOfLoot the map's own loot, plus only the first boss with any loot and only
        /// the first goal with any loot. The later ones are skipped by the breaks.
        /// </summary>
        public void FillPotentialLoot(WODescMgr woDescMgr, HashSet<string> setOfLoot)
        {
            if (LootPackage.HasAny())
            {
                LootPackage.FillPotentialLoot(woDescMgr, setOfLoot);
            }
            foreach (var bossDesc in MapBossDescs)
            {
                if (bossDesc.BossDesc.Loot.HasAny())
                {
                    // Assume all bosses have the same loot
                    bossDesc.BossDesc.Loot.FillPotentialLoot(woDescMgr, setOfLoot);
                    break;
                }
            }
            foreach (var mapGoalDesc in MapGoalDescs)
            {
                if (mapGoalDesc.Loot.HasAny())
                {
                    // Assume all goals have the same loot
                    mapGoalDesc.Loot.FillPotentialLoot(woDescMgr, setOfLoot);
                    break;
                }
            }
        }

        /// <summary>
        /// Draws map loot, then a "Boss Loot" box and a "Goal Loot" box. Each box appears only if a
        /// first pass finds at least one entry with loot, and the second pass then lists every such
        /// entry.
        /// </summary>
        public void DoGUIForLootReport(WODescMgr woDescMgr)
        {
            GUILayout.BeginVertical();

            if (LootPackage.HasAny())
            {
                GUILayout.Label("Map Loot");
                LootPackage.DoGUIForLootReport(woDescMgr);
            }

            var foundBossLootToDisplay = false;
            foreach (var bossDesc in MapBossDescs)
            {
                if (bossDesc.BossDesc.Loot.HasAny())
                {
                    foundBossLootToDisplay = true;
                    break;
                }
            }
            if (foundBossLootToDisplay)
            {
                GUILayout.BeginVertical("box");
                GUILayout.Label("Boss Loot");
                foreach (var bossDesc in MapBossDescs)
                {
                    if (bossDesc.BossDesc.Loot.HasAny())
                    {
                        bossDesc.BossDesc.Loot.DoGUIForLootReport(woDescMgr);
                    }
                }
                GUILayout.EndVertical();
            }

            var foundGoalLootToDisplay = false;
            foreach (var mapGoalDesc in MapGoalDescs)
            {
                if (mapGoalDesc.Loot.HasAny())
                {
                    foundGoalLootToDisplay = true;
                    break;
                }
            }
            if (foundGoalLootToDisplay)
            {
                GUILayout.BeginVertical("box");
                GUILayout.Label("Goal Loot");
                foreach (var mapGoalDesc in MapGoalDescs)
                {
                    if (mapGoalDesc.Loot.HasAny())
                    {
                        GUILayout.Label("Goal Type: " + mapGoalDesc.GoalType);
                        mapGoalDesc.Loot.DoGUIForLootReport(woDescMgr);
                    }
                }
                GUILayout.EndVertical();
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>
        /// Checks map loot, then each boss, then each goal, and returns at the first hit. It is
        /// false only when all of them are empty.
        /// </summary>
        public bool HasLoot()
        {
            if (LootPackage.HasAny()) return true;

            foreach (var bossDesc in MapBossDescs)
            {
                if (bossDesc.BossDesc.Loot.HasAny()) return true;
            }

            foreach (var mapGoalDesc in MapGoalDescs)
            {
                if (mapGoalDesc.Loot.HasAny()) return true;
            }

            return false;
        }

        /// <summary>
        /// Same scan order and early exit as HasLoot, but it asks each package about crowns loot.
        /// </summary>
        public bool HasLootWithCrowns()
        {
            if (LootPackage.HasCrownsLoot()) return true;

            foreach (var bossDesc in MapBossDescs)
            {
                if (bossDesc.BossDesc.Loot.HasCrownsLoot()) return true;
            }

            foreach (var mapGoalDesc in MapGoalDescs)
            {
                if (mapGoalDesc.Loot.HasCrownsLoot()) return true;
            }

            return false;
        }

        /// <summary>
        /// PublicAPI marks this for JetBrains tooling as used from outside, even though nothing in
        /// this class calls it. It uses the same scan as HasLoot, filtered by keyFilter.
        /// </summary>
        [PublicAPI]
        public bool HasLootWithKeyFilter(string keyFilter)
        {
            if (LootPackage.HasLootWithKeyFilter(keyFilter)) return true;

            foreach (var bossDesc in MapBossDescs)
            {
                if (bossDesc.BossDesc.Loot.HasLootWithKeyFilter(keyFilter)) return true;
            }

            foreach (var mapGoalDesc in MapGoalDescs)
            {
                if (mapGoalDesc.Loot.HasLootWithKeyFilter(keyFilter)) return true;
            }

            return false;
        }

        /// <summary>
        /// Null until "Test Resources" is pressed on the ResourceTest tab, and kept per map
        /// instance across frames.
        /// </summary>
        private MapDescResourceData_GUI _mapDescResourceDataGui;

        /// <summary>
        /// Null means the history has not arrived or was cleared on leaving the tab. An empty array
        /// means the server reported none.
        /// </summary>
        private MapDescPromoteHistoryEntry[] _mapDescPromoteHistoryEntries;


        /// <summary>
        /// Edits either the intro or the completion dialogs, chosen by a stored two-way grid. The
        /// hide-UI toggle appears only for intros. changed is only ever set true, never cleared.
        /// </summary>
        public void DoDialogGUI(GUIDataHelper dataHelper, ref bool changed)
        {
            var showModeData = dataHelper.GetIntData("DoDialogGUI_ShowMode");
            GUILayout.BeginVertical("box");
            showModeData.Int = GUILayout.SelectionGrid(showModeData.Int, new[] { "Intros", "Completions" }, 2);
            if (showModeData.Int == 0)
                HideGameUIDuringIntroDialogs = ToggleEditField(HideGameUIDuringIntroDialogs, "Hide Game UI During Intros", ref changed);
            var dialogsInThisMode = showModeData.Int == 0 ? IntroDialogs : CompletionDialogs;

            var scrollData = dataHelper.GetScrollData("DoDialogGUI_Scroll");
            scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);
            // Indices are collected while drawing and applied after the loop, so the list does not
            // change while it is being iterated.
            var toRemove = new List<int>();
            var toMoveUp = new List<int>();
            var toMoveDown = new List<int>();
            for (var i = 0; i < dialogsInThisMode.Count; i++)
            {
                GUILayout.BeginVertical("box");

                GUILayout.BeginHorizontal();
                if (dialogsInThisMode[i].DoGUI(dataHelper, MapTagManager, i))
                {
                    changed = true;
                }

                GUILayout.BeginVertical();

                if (GUILayout.Button("Remove"))
                {
                    toRemove.Add(i);
                }
                // No Up button on the first item and no Down button on the last, so a recorded
                // index always has a neighbour in that direction.
                if (i > 0 && GUILayout.Button("Up"))
                {
                    toMoveUp.Add(i);
                }
                if (i < (dialogsInThisMode.Count - 1) && GUILayout.Button("Down"))
                {
                    toMoveDown.Add(i);
                }

                GUILayout.EndVertical();

                GUILayout.EndHorizontal();

                GUILayout.EndVertical();
            }
            // Indices were collected in ascending order, so removing from the end keeps the
            // smaller ones valid. Removing 1 and 3 takes out 3 first, then 1.
            for (var i = toRemove.Count - 1; i >= 0; i--)
            {
                dialogsInThisMode.RemoveAt(toRemove[i]);
                changed = true;
            }

            for (var i = toMoveUp.Count - 1; i >= 0; i--)
            {
                var moveThis = toMoveUp[i];
                // Bounds are checked again because removals this frame may have shortened the
                // list. Moving index 2 up places that dialog at index 1.
                if (moveThis < dialogsInThisMode.Count && moveThis > 0)
                {
                    var replacementDesc = dialogsInThisMode[moveThis];
                    dialogsInThisMode.RemoveAt(moveThis);
                    dialogsInThisMode.Insert(moveThis - 1, replacementDesc);
                }
                // changed is set even when the bounds check skipped the move.
                changed = true;
            }
            for (var i = toMoveDown.Count - 1; i >= 0; i--)
            {
                var moveThis = toMoveDown[i];
                // The last valid index cannot move down, hence the Count - 1 limit. Moving index 0
                // down places it at index 1.
                if (moveThis < (dialogsInThisMode.Count - 1) && moveThis >= 0)
                {
                    var replacementDesc = dialogsInThisMode[moveThis];
                    dialogsInThisMode.RemoveAt(moveThis);
                    dialogsInThisMode.Insert(moveThis + 1, replacementDesc);
                }
                changed = true;
            }

            // Appends a default dialog to whichever list the current mode shows.
            if (GUILayout.Button("Add"))
            {
                var replacementDesc = new DialogDesc();
                dialogsInThisMode.Add(replacementDesc);
                changed = true;
            }

            GUILayout.EndScrollView();
            GUILayout.EndVertical();
        }


    }
}
