/*
 * A compact summary of a map: key, state, level, display settings, game length, goals per star,
 * population-segment restrictions and the ordered list of player slots to create. It is built from
 * a full MapDesc, from a database record or from a binary save stream, and written back by
 * SaveToDB and Save. NumJoinablePlayers is never read from storage; each constructor counts the
 * HumanJoinable entries in PlayerCreationTypes. IsAllowedInPopSeg checks a segment against the
 * restriction list, and an empty list admits every segment.
 */
using System;
using System.Collections.Generic;
using PlayerIOClient;

namespace LanleVo.Simulation
{
    public class MapShortDesc
    {
        /// <summary>
        /// Members are stored by name in both the database and the save stream, so renaming one
        /// makes older records fail in Enum.Parse.
        /// </summary>
        public enum PlayerCreationType
        {
            /// <summary>
            /// A boss, spawned by the server
            /// </summary>
            Boss,
            /// <summary>
            /// Player, that is join-able
            /// </summary>
            HumanJoinable,
            /// <summary>
            /// Player that has already been joined
            /// </summary>
            HumanNotJoinable,
            /// <summary>
            /// Mentor Player that has already been joined
            /// </summary>
            HumanMentor,
        }

        /// <summary>
        /// Segment names this map is limited to; an empty list means no restriction. The list is
        /// read only through IsAllowedInPopSeg and the two save methods.
        /// </summary>
        private readonly List<string> _popSegRestrictions;

        public MapShortDesc(MapDesc mapDesc)
        {
            Key = mapDesc.Key;
            MapState = mapDesc.MapState;
            Level = mapDesc.Level;
            _popSegRestrictions = new List<string>(mapDesc.PopSegRestrictions); // copy
            // Both lists are copied, so later edits to the MapDesc lists do not change this
            // summary. The MapGoalDesc objects themselves are shared, not cloned.
            MapGoalDescs = new List<MapGoalDesc>(mapDesc.MapGoalDescs);
            NumJoinablePlayers = 0;

            // Set the player creation types
            PlayerCreationTypes = new List<PlayerCreationType>();
            // Bosses come first, one per boss desc, followed by the human slots in MapPlayerDescs
            // order. For example, two bosses and players [Joinable, Inactive, Mentor] give [Boss,
            // Boss, HumanJoinable, HumanMentor] and NumJoinablePlayers 1.
            for (int i = 0; i < mapDesc.MapBossDescs.Count; ++i)
            {
                PlayerCreationTypes.Add(PlayerCreationType.Boss);
            }
            foreach(var playerDesc in mapDesc.MapPlayerDescs)
            {
                NumJoinablePlayers += ((playerDesc.MapPlayerDescType == MapPlayerDescType.Joinable) ? 1 : 0);
                switch (playerDesc.MapPlayerDescType)
                {
                    // Inactive slots add no entry, so once a slot is inactive, list positions
                    // after the bosses no longer line up with MapPlayerDescs indices.
                    case MapPlayerDescType.Inactive:
                        break;
                    case MapPlayerDescType.Joinable:
                        PlayerCreationTypes.Add(PlayerCreationType.HumanJoinable);
                        break;
                    case MapPlayerDescType.NotJoinable:
                        PlayerCreationTypes.Add(PlayerCreationType.HumanNotJoinable);
                        break;
                    case MapPlayerDescType.Mentor:
                        PlayerCreationTypes.Add(PlayerCreationType.HumanMentor);
                        break;
                    default:
                        // Any MapPlayerDescType value not handled above, such as a newly added
                        // member, makes construction throw.
                        throw new ArgumentOutOfRangeException();
                }
            }

            DisplayName = mapDesc.DisplayName;
            Difficulty = mapDesc.Difficulty;
            GameLength = mapDesc.GameLength;
            TimedGame = mapDesc.TimedGame;
            ShowTimer = mapDesc.ShowTimer;
            ShowHints = mapDesc.ShowHints;
        }

        /// <summary>
        /// Every field has a default, so a sparse record still loads: a missing Key gives
        /// "Unknown", a missing MapState gives Live, and a missing Difficulty gives "Medium".
        /// </summary>
        public MapShortDesc(DatabaseObject obj)
        {
            Key = HelperFunctions.GetStringValueInObj(obj, "Key", "Unknown");
            MapState = HelperFunctions.GetEnumValueInObj<MapState>(obj, "MapState", MapState.Live);
            Level = HelperFunctions.GetIntValueInObj(obj, "Level", 0);

            PlayerCreationTypes = new List<PlayerCreationType>();
            var playerCreationTypes = obj.GetArray("PlayerCreationTypes");
            if (playerCreationTypes != null)
            {
                for (int i = 0; i < playerCreationTypes.Count; ++i)
                {
                    // Enum.Parse throws on a name that is not a PlayerCreationType member.
                    PlayerCreationTypes.Add((PlayerCreationType) Enum.Parse(typeof (PlayerCreationType), playerCreationTypes.GetString(i)));
                }
            }
            // The NumJoinablePlayers value that SaveToDB writes is not read here; the count is
            // rebuilt from the creation types.
            NumJoinablePlayers = 0;
            foreach (PlayerCreationType t in PlayerCreationTypes)
            {
                if (t == PlayerCreationType.HumanJoinable)
                {
                    NumJoinablePlayers++;
                }
            }

            MapGoalDescs = new List<MapGoalDesc>();
            var goalByStarsArray = obj.GetArray("GoalsByStar");
            if (goalByStarsArray != null)
            {
                for (int i = 0; i < goalByStarsArray.Count; i++)
                {
                    var mapGoalDescObj = goalByStarsArray.GetObject(i);
                    var mapGoalDesc = new MapGoalDesc(mapGoalDescObj);
                    MapGoalDescs.Add(mapGoalDesc);
                }
            }

            DisplayName = HelperFunctions.GetStringValueInObj(obj, "DisplayName", "Unknown Display Name");
            Difficulty = HelperFunctions.GetStringValueInObj(obj, "Difficulty", "Medium");
            TimedGame = HelperFunctions.GetBoolValueInObj(obj, "TimedGame", true);
            ShowTimer = HelperFunctions.GetBoolValueInObj(obj, "ShowTimer", true);
            ShowHints = HelperFunctions.GetBoolValueInObj(obj, "ShowHints", false);

            // "4.00:00" parses as four days in d.hh:mm form. An unparseable string falls back to
            // the same four days.
            var gameLengthStr = HelperFunctions.GetStringValueInObj(obj, "GameLength", "4.00:00");
            TimeSpan timeSpan;
            if (TimeSpan.TryParse(gameLengthStr, out timeSpan))
            {
                GameLength = timeSpan;
            }
            else
            {
                GameLength = new TimeSpan(days: 4, hours: 0, minutes: 0, seconds: 0);
            }

            // Load the pop seg restrictions
            _popSegRestrictions = new List<string>();
            var popSegRestrictionsArray = obj.GetArray("PopSegRestrictions");
            if (popSegRestrictionsArray != null)
            {
                for (int i = 0; i < popSegRestrictionsArray.Count; ++i)
                {
                    var popSegRestriction = popSegRestrictionsArray.GetString(i);
                    // Null or empty entries are dropped. If kept, they would make the list
                    // non-empty and so restrict the map to the empty segment name.
                    if(string.IsNullOrEmpty(popSegRestriction))
                        continue;
                    _popSegRestrictions.Add(popSegRestriction);
                }
            }
        }

        /// <summary>
        /// Reads must mirror Save field for field. Version checks skip fields that older streams
        /// lack (ShowHints before BeginHintWork stays false) and consume fields that newer streams
        /// no longer have (notes before RemoveNotes).
        /// </summary>
        public MapShortDesc(Serializer serializer)
        {
            Key = serializer.GetString();
            MapState = (MapState)Enum.Parse(typeof(MapState), serializer.GetString());
            Level = serializer.GetInt();
            DisplayName = serializer.GetString();
            Difficulty = serializer.GetString();
            TimedGame = serializer.GetBoolean();

            TimeSpan timeSpan;
            // Same four-day fallback as the database path.
            GameLength = TimeSpan.TryParse(serializer.GetString(), out timeSpan)
                ? timeSpan
                : new TimeSpan(days: 4, hours: 0, minutes: 0, seconds: 0);
            ShowTimer = serializer.GetBoolean();
            ShowHints = false; 
            if (serializer.SaveVersion >= SaveVersion.BeginHintWork)
            {
                ShowHints = serializer.GetBoolean();
            }
            int numCreateTypes = serializer.GetInt();
            PlayerCreationTypes = new List<PlayerCreationType>();
            for (int i = 0; i < numCreateTypes; ++i)
            {
                var str = serializer.GetString();
                PlayerCreationTypes.Add((PlayerCreationType)Enum.Parse(typeof(PlayerCreationType), str));
            }
            NumJoinablePlayers = 0;
            foreach (PlayerCreationType t in PlayerCreationTypes)
            {
                if (t == PlayerCreationType.HumanJoinable)
                {
                    NumJoinablePlayers++;
                }
            }

            // Load the pop seg restrictions
            _popSegRestrictions = new List<string>();
            // Unlike the database path, empty restriction strings are kept as read.
            var count = serializer.GetInt();
            for (int i = 0; i < count; ++i)
            {
                _popSegRestrictions.Add(serializer.GetString());
            }

            MapGoalDescs = new List<MapGoalDesc>();
            var goalByStarCount = serializer.GetInt();
            for (int i = 0; i < goalByStarCount; i++)
            {
                // Each goal reads its own fields through Load, so it must consume exactly what
                // MapGoalDesc.Save wrote.
                var mapGoalDesc = new MapGoalDesc();
                mapGoalDesc.Load(serializer);
                MapGoalDescs.Add(mapGoalDesc);
            }

            // Older streams carry a note count followed by that many strings. They are read and
            // discarded only to keep the stream position aligned.
            if (serializer.SaveVersion < SaveVersion.RemoveNotes)
            {
                // we don't save our map notes in server save file descriptions anymore
                var count2 = serializer.GetInt();
                for (int i = 0; i < count2; ++i)
                {
                    serializer.GetString();
                }
            }
        }

        /// <summary>
        /// Only Key can be reassigned from outside. The others are set in the constructors, and
        /// TimedGame and ShowTimer also by HackSetToNotTimedGame.
        /// </summary>
        public string Key { get; set; }
        public string DisplayName { get; private set; }
        public string Difficulty { get; private set; }
        public TimeSpan GameLength { get; private set; }
        public bool TimedGame { get; private set; }
        public bool ShowTimer { get; private set; }
        public bool ShowHints { get; private set; }
        public MapState MapState { get; private set; }
        public int Level { get; private set; }
        /// <summary>
        /// Computed once at construction from PlayerCreationTypes; it is not recomputed if that
        /// list is edited afterwards.
        /// </summary>
        public int NumJoinablePlayers { get; private set; }
        public List<PlayerCreationType> PlayerCreationTypes { get; private set; }
        public List<MapGoalDesc> MapGoalDescs { get; private set; }

        /// <summary>
        /// An empty list admits every segment. Otherwise the match is exact and case-sensitive:
        /// with ["EU"], "EU" is allowed and "eu" is not.
        /// </summary>
        public bool IsAllowedInPopSeg(string popSeg)
        {
            if (_popSegRestrictions.Count == 0)
                return true; // no restrictions

            return _popSegRestrictions.Contains(popSeg);
        }

        public void SaveToDB(DatabaseObject obj)
        {
            obj.Set("Key", Key);
            // Active is always written as true; none of the constructors read it.
            obj.Set("Active", true);
            obj.Set("MapState", MapState.ToString());
            obj.Set("Level", Level);
            obj.Set("DisplayName", DisplayName ?? string.Empty);
            obj.Set("NumJoinablePlayers", NumJoinablePlayers);

            // An empty or null Difficulty is left out, so loading the record back gives "Medium".
            if (!string.IsNullOrEmpty(Difficulty))
            {
                obj.Set("Difficulty", Difficulty);
            }
            obj.Set("TimedGame", TimedGame);
            // TimeSpan.ToString writes, for example, "4.00:00:00", which TimeSpan.TryParse in both
            // constructors reads back.
            obj.Set("GameLength", GameLength.ToString());
            obj.Set("ShowTimer", ShowTimer);
            obj.Set("ShowHints", ShowHints);

            // Empty lists are omitted entirely. The database constructor treats a missing array as
            // empty, so the round trip is unchanged.
            if (PlayerCreationTypes.Count > 0)
            {
                var playerArray = new DatabaseArray();
                obj.Set("PlayerCreationTypes", playerArray);

                foreach (var playerType in PlayerCreationTypes)
                {
                    playerArray.Add(playerType.ToString());
                }
            }

            if (_popSegRestrictions.Count > 0)
            {
                var popSegRestrictionsArray = new DatabaseArray();
                obj.Set("PopSegRestrictions", popSegRestrictionsArray);

                foreach (var popSeg in _popSegRestrictions)
                {
                    popSegRestrictionsArray.Add(popSeg);
                }
            }

            if (MapGoalDescs.Count > 0)
            {
                var mapGoalDescArray = new DatabaseArray();
                obj.Set("GoalsByStar", mapGoalDescArray);

                foreach (var mapGoalDesc in MapGoalDescs)
                {
                    var mapGoalDescObj = new DatabaseObject();
                    mapGoalDescArray.Add(mapGoalDescObj);
                    mapGoalDesc.SaveToDB(mapGoalDescObj);
                }
            }
        }

        /// <summary>
        /// The field order here is the contract with the Serializer constructor. Adding, removing
        /// or reordering a write needs a matching change there, guarded by a SaveVersion check like
        /// the existing ones.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(Key);
            serializer.Add(MapState.ToString());
            serializer.Add(Level);
            serializer.Add(DisplayName ?? string.Empty);
            serializer.Add(Difficulty);
            serializer.Add(TimedGame);
            serializer.Add(GameLength.ToString());
            serializer.Add(ShowTimer);
            // ShowHints is always written; the reader skips it only for streams older than
            // BeginHintWork.
            serializer.Add(ShowHints);

            // Each list is written as a count followed by its items, matching the count-then-loop
            // reads in the constructor. Map notes are not written at all.
            serializer.Add(PlayerCreationTypes.Count);
            foreach (var pct in PlayerCreationTypes)
                serializer.Add(pct.ToString());

            // Save Pop Seg Restrictions
            serializer.Add(_popSegRestrictions.Count);
            foreach (var popSeg in _popSegRestrictions)
            {
                serializer.Add(popSeg);
            }

            serializer.Add(MapGoalDescs.Count);
            foreach (var mapGoalDesc in MapGoalDescs)
            {
                // saveType is passed only to the goals; no field of this class depends on it.
                mapGoalDesc.Save(serializer, saveType);
            }
        }

        /// <summary>
        /// Makes the game untimed while keeping the timer visible. No other field changes, and
        /// nothing is saved here.
        /// </summary>
        public void HackSetToNotTimedGame()
        {
            TimedGame = false;
            ShowTimer = true;
        }
    }
}
