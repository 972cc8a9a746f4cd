/*
 * Describes one goal of a map: its type, two integer values and a loot package. It can be built
 * from a game goal, from a database object with or without a fallback goal, or filled by Load from
 * a stream. It is written back with SaveToDB, whose keys the database constructors read, or with
 * Save, whose order Load reads. It also supplies mouseover text for each goal type and an editor
 * GUI that changes the goal in place and reports whether anything changed.
 */
using System;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class MapGoalDesc
    {
        #region Constructors

        /// <summary>
        /// GoalType keeps the enum's default value and both values stay 0. Loot is created so that
        /// Save and SaveToDB have a package to write.
        /// </summary>
        public MapGoalDesc()
        {
            Loot = new LootPackage();
        }

        public MapGoalDesc(GameDescription.Goal goal)
        {
            GoalType = goal.Type;
            Value = goal.Value;
            Value2 = 0;
            Loot = new LootPackage();
        }

        /// <summary>
        /// Each missing field takes its default: Victory, 0, 0 and an empty loot package.
        /// </summary>
        public MapGoalDesc(PlayerIOClient.DatabaseObject obj)
        {
            GoalType = HelperFunctions.GetEnumValueInObj<GoalType>(obj, "Type", GoalType.Victory);
            Value = HelperFunctions.GetIntValueInObj(obj, "Value", 0);
            Value2 = HelperFunctions.GetIntValueInObj(obj, "Value2", 0);
            if (!obj.Contains("Loot"))
            {
                Loot = new LootPackage();
            }
            else
            {
                PlayerIOClient.DatabaseObject goalLootObj = obj.GetObject("Loot");
                Loot = new LootPackage(goalLootObj);
            }
        }
        /// <summary>
        /// The stored fields are used only when Type is present and non-empty; otherwise the goal
        /// comes from fromGoal with empty loot. Here the type is parsed with Enum.Parse, which
        /// throws on a name GoalType does not define.
        /// </summary>
        public MapGoalDesc(PlayerIOClient.DatabaseObject obj, GameDescription.Goal fromGoal)
        {
			string typeString = obj.Contains("Type") ? obj.GetString("Type") : string.Empty;
			if (!string.IsNullOrEmpty(typeString))
			{
				GoalType = (GoalType) Enum.Parse(typeof (GoalType), typeString);
				Value = obj.Contains("Value") ? obj.GetInt("Value") : 0;
				Value2 = obj.Contains("Value2") ? obj.GetInt("Value2") : 0;
				if (!obj.Contains("Loot"))
				{
					Loot = new LootPackage();
				}
				else
				{
					PlayerIOClient.DatabaseObject goalLootObj = obj.GetObject("Loot");
					Loot = new LootPackage(goalLootObj);
				}
			}
			else
			{
				GoalType = fromGoal.Type;
				Value = fromGoal.Value;
				Value2 = fromGoal.Value;

				Loot = new LootPackage();
			}
        }
        #endregion

        #region Properties

        public GoalType GoalType { get; private set; }
        public int Value { get; private set; }
        public int Value2 { get; private set; }
        public LootPackage Loot { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// The type is stored by name and the loot as a nested object under "Loot", which are the
        /// keys the database constructors read.
        /// </summary>
        public void SaveToDB(PlayerIOClient.DatabaseObject obj)
        {
            obj.Set("Type", GoalType.ToString());
            obj.Set("Value", Value);
            obj.Set("Value2", Value2);
            PlayerIOClient.DatabaseObject goalLootObj = new PlayerIOClient.DatabaseObject();
            Loot.SaveToDB(goalLootObj);
            obj.Set("Loot", goalLootObj);
        }

        /// <summary>
        /// Writes the type name, Value, Value2 and loot in the order Load reads them.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            serializer.Add(GoalType.ToString());
            serializer.Add(Value);
            serializer.Add(Value2);
            Loot.Save(serializer, saveType);
        }

        public void Load(Serializer serializer)
        {
            // Enum.Parse throws ArgumentException for a name GoalType does not define.
            GoalType = (GoalType)Enum.Parse(typeof(GoalType), serializer.GetString());
            Value = serializer.GetInt();
            Value2 = serializer.GetInt();
            // Streams older than the LootPackage version hold no loot, so those goals get an empty
            // package.
            if (serializer.SaveVersion >= SaveVersion.LootPackage)
            {
                Loot = new LootPackage(serializer);
            }
            else
            {
                Loot = new LootPackage();
            }
        }

		/// <summary>
		/// Value is read differently per type: gold for GroupIncome, a percentile for the
		/// percentile goals, and minutes for TimeBeatBoss. For example, 90 becomes a span of 1 hour
		/// 30 minutes, formatted by ShowDuration. Any type not listed throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public void GetMouseoverStrings(bool useShortVersion, out string caption, out string body)
		{
			switch (GoalType)
			{
				case GoalType.Victory:
					caption = "Victory!";
					body = string.Format("Defeat the Fortress to earn this star!");
					break;
				case GoalType.GroupIncome:
					caption = "Group Income";
					body = string.Format("Defeat the Fortress with a group income of at least {0} Gold", Value);
					break;
				case GoalType.GroupIncomePercentile:
					caption = "Group Income";
					body = string.Format("Defeat the Fortress with a group income in the {0}th percentile of groups.", Value);
					break;
				case GoalType.TimeBeatBoss:
					caption = "Time to Victory";
					TimeSpan timeSpan = TimeSpan.FromMinutes(Value);
					body = string.Format("Defeat the Fortress in less than {0}", HelperFunctions.ShowDuration(timeSpan, useShortVersion));
					break;
				case GoalType.TimeBeatBossPercentile:
					caption = "Time to Victory";
					body = string.Format("Defeat the Fortress fast enough to be in the {0}th percentile of groups.", Value);
					break;
				case GoalType.SatisfyTower:
					caption = "Deliver Good to Tower";
					body = "Deliver the correct Good to this tower.";
					break;
				case GoalType.DefeatMiniboss:
					caption = "Defeat ghost";
					body = "Defeat this spirit.";
					break;
				case GoalType.GroupDailyGoal:
					caption = "This is the goal!";
					body = "This is what you want to do here.";
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

        #endregion

        #region GUI

        /// <summary>
        /// Scratch cell coordinates for the editor, recomputed from Value each time the
        /// SatisfyTower or DefeatMiniboss fields are drawn.
        /// </summary>
        private int _xCoord;
        private int _yCoord;

        public bool DoGUI(MapSize mapSize, WODescMgr woDescMgr)
        {
            bool dirty = false;
            int boardWidth = World.GetWorldSizeFromMapSize(mapSize);
            GUILayout.BeginVertical("box");

            GUILayout.BeginHorizontal("box");
            int i = 0;
            GUILayout.BeginVertical();
            // Each type is a toggle, and the loop starts a new column after every fourth one, so
            // eight types make two columns of four.
            foreach (GoalType type in Enum.GetValues(typeof(GoalType)))
            {
                // Toggle returns its new state, so clicking an unselected type makes it the goal
                // type and marks dirty. Clicking the selected one off changes nothing, so one type
                // always stays chosen.
                if (GUILayout.Toggle(GoalType == type, type.ToString()))
                {
                    if (GoalType != type)
                    {
                        GoalType = type;
                        dirty = true;
                    }
                }
                ++i;
                if (i == 4)
                {
                    GUILayout.EndVertical();
                    GUILayout.BeginVertical();
                    i = 0;
                }
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            // Only the fields the chosen type uses are drawn. GroupDailyGoal, and any type not
            // listed, fall through to the default label.
            switch (GoalType)
            {
                case GoalType.Victory:
                    //Do nothing
                    break;
                case GoalType.GroupIncome:
                    Value = HelperFunctions.NumberEditField("Income", Value, ref dirty);                    
                    break;
                case GoalType.GroupIncomePercentile:
                    Value = HelperFunctions.NumberEditField("Percentile", Value, ref dirty);
                    Value2 = HelperFunctions.NumberEditField("Default", Value2, ref dirty);
                    break;
                case GoalType.TimeBeatBoss:
                    Value = HelperFunctions.NumberEditField("Minutes", Value, ref dirty);
                    break;
                case GoalType.TimeBeatBossPercentile:
                    Value = HelperFunctions.NumberEditField("Percentile", Value, ref dirty);
                    Value2 = HelperFunctions.NumberEditField("Default", Value2, ref dirty);
                    break;
                case GoalType.SatisfyTower:
                    // Value packs a cell as y * boardWidth + x. With a width of 32, Value 70
                    // splits into x 6 and y 2 and packs back to 70.
                    _xCoord = Value % boardWidth;    //Overwritten just in case this is a one-by-one map
                    _yCoord = (Value / boardWidth);
                    _xCoord = HelperFunctions.NumberEditField("X", _xCoord, ref dirty);
                    _yCoord = HelperFunctions.NumberEditField("Y", _yCoord, ref dirty);

                    Value = (_yCoord * boardWidth) + _xCoord;   //This should be in terms of the actual tower position on the actual map.                    
                    break;
                case GoalType.DefeatMiniboss:
                    _xCoord = Value % boardWidth;    //Overwritten just in case this is a one-by-one map
                    _yCoord = (Value / boardWidth);
                    _xCoord = HelperFunctions.NumberEditField("X", _xCoord, ref dirty);
                    _yCoord = HelperFunctions.NumberEditField("Y", _yCoord, ref dirty);

                    Value = (_yCoord * boardWidth) + _xCoord;   //This should be in terms of the actual tower position on the actual map.                    
                    break;
                default:
                    GUILayout.Label("Not implemented");
                    break;
            }
            GUILayout.EndHorizontal();
            if (Loot != null)
            {
                GUILayout.BeginVertical("box");
                GUILayout.Label("LootPackage");
                if (Loot.DoGUI(woDescMgr))
                {
                    dirty = true;
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndVertical();

            return dirty;
        }

        #endregion
    }
}
