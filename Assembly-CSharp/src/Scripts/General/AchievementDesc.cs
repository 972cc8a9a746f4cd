/*
 * Describes one achievement as read from config XML: its key, type, two parameters, earned and
 * unearned display texts, and loot package. Process tests an AchievementsTracking record against
 * the achievement's rule. Each parameter is kept as a string and also as an int when it parses.
 * Its meaning depends on the type: for BossDefeated, Param1 is a boss key. For GoodCrafted, Param1
 * is a good key or "any" and Param2 is a count threshold. For GameCompleted, Param1 is a game
 * count. Process only answers whether the achievement is earned; it records nothing in the
 * tracking.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PlayerIOClient;


namespace LanleVo.Simulation
{
    public class AchievementDesc
    {
        public AchievementDesc(XmlNode node, int configSet)
        {
            // Each element falls back to the given default when it is missing, and configSet is
            // passed through for the lookup.
            Key = HelperFunctions.GetStringValueInElement(node, "Key", string.Empty, configSet);
            AchievementType = HelperFunctions.GetEnumValueInElement(node, "Type", AchievementType.Unknown, configSet);
            Param1AsString = HelperFunctions.GetStringValueInElement(node, "Param1", string.Empty, configSet);
            Param2AsString = HelperFunctions.GetStringValueInElement(node, "Param2", string.Empty, configSet);
            Caption = HelperFunctions.GetStringValueInElement(node, "Caption", string.Empty, configSet);
            Description = HelperFunctions.GetStringValueInElement(node, "Description", string.Empty, configSet);
            FlavorText = HelperFunctions.GetStringValueInElement(node, "FlavorText", string.Empty, configSet);

            UnearnedCaption = HelperFunctions.GetStringValueInElement(node, "UnearnedCaption", string.Empty, configSet);
            UnearnedDescription = HelperFunctions.GetStringValueInElement(node, "UnearnedDescription", string.Empty, configSet);
            UnearnedFlavorText = HelperFunctions.GetStringValueInElement(node, "UnearnedFlavorText", string.Empty, configSet);

            // SelectSingleNode returns null when there is no LootPackage element, and that null is
            // handed to LootPackage as it is.
            LootPackage = new LootPackage(node.SelectSingleNode("LootPackage"), configSet);

            int param1AsInt;
            // A parameter that is not an integer, such as a boss key or an empty string, leaves
            // the int at 0. For example, a GoodCrafted threshold of "" gives Param2AsInt 0, which
            // any recorded good meets.
            if (int.TryParse(Param1AsString, out param1AsInt))
            {
                Param1AsInt = param1AsInt;
            }

            int param2AsInt;
            if (int.TryParse(Param2AsString, out param2AsInt))
            {
                Param2AsInt = param2AsInt;
            }
        }

        #region Properties
        public string Key { get; private set; }
        public AchievementType AchievementType { get; private set; }
        public string Param1AsString { get; private set; }
        public int Param1AsInt { get; private set; }
        public string Param2AsString { get; private set; }
        public int Param2AsInt { get; private set;}
        public string UnearnedCaption { get; private set; }
        public string UnearnedDescription { get; private set; }
        public string UnearnedFlavorText { get; private set; }
        public string Caption { get; private set; }
        public string Description { get; private set; }
        public string FlavorText { get; private set; }
        public LootPackage LootPackage { get; private set; }
        #endregion Properties

        public bool Process(AchievementsTracking tracking)
        {
            // An achievement already in Achieved is never reported again.
            if (tracking.Achieved.ContainsKey(Key))
            {
                return false;
            }

            switch (AchievementType)
            {
            case AchievementType.Unknown:
                break;

            case AchievementType.BossDefeated:
                // Only the presence of the boss key is checked, not how many times the boss was
                // defeated.
                if (tracking.BossesDefeated.ContainsKey(Param1AsString))
                {
                    return true;
                }
                break;

            case AchievementType.GoodCrafted:
                // "any" is met when a single good reaches the threshold on its own; counts are not
                // summed across goods. For example, with Param2 10 and goods {bread:6, ale:7}, the
                // result is false.
                if (Param1AsString == "any")
                {
                    foreach (KeyValuePair<string, int> kvp in tracking.GoodsCrafted)
                    {
                        if (kvp.Value >= Param2AsInt)
                        {
                            return true;
                        }
                    }
                }
                else if (tracking.GoodsCrafted.ContainsKey(Param1AsString) &&
                         tracking.GoodsCrafted[Param1AsString] >= this.Param2AsInt)
                {
                    return true;
                }
                break;

            case AchievementType.GameCompleted:
                // The test uses >=, so a Param1 of 3 is met once the third game is completed.
                if (tracking.GamesCompleted >= Param1AsInt)
                {
                    return true;
                }
                break;

            default:
                // Any AchievementType value without a case here throws, so a new enum member needs
                // its own case.
                throw new ArgumentOutOfRangeException();
            }
            
            return false;
        }
    }
}
