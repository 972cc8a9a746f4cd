/*
 * Keeps one PrinceRecipeLevelInfoEntry per good, holding its recipe level, sub-key and paid costs,
 * and reads those against the GoodDescPackage data in the config. It can start empty, load from
 * the "RecipeLevels" array of a DatabaseObject, or load from a Serializer stream in the layout
 * that Save writes; SaveToDB and Save write the same entries back. A good with no entry is treated
 * as being at its package's default description. GetNextUpgrades and CanLevelUp start from the
 * current level to list or test the next step. UpgradeGoodDesc records a finished upgrade and adds
 * its cost, and GetSpentSkillPoints later sums the skill points from those costs.
 */
using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using PlayerIOClient;

/// <summary>
/// Tracks the upgrade level of each individual recipe.
/// </summary>
public class PrinceRecipeLevelInfo
{
    /// <summary>
    /// Keyed by each entry's Good. When a key is missing, the query methods fall back to the
    /// package's default description instead of reporting an error.
    /// </summary>
    private readonly Dictionary<string, PrinceRecipeLevelInfoEntry> _lookup;
    /// <summary>
    /// Used only by the level-gate checks in GetCurrentGoodDesc and GetNextUpgrades; CanLevelUp
    /// takes its prince as a parameter instead.
    /// </summary>
    private readonly PrinceDescription _princeDescription;

    public PrinceRecipeLevelInfo(PrinceDescription princeDescription)
    {
        _princeDescription = princeDescription;
        _lookup = new Dictionary<string, PrinceRecipeLevelInfoEntry>();
    }

    public PrinceRecipeLevelInfo(DatabaseObject princeObj, PrinceDescription princeDescription)
    {
        _princeDescription = princeDescription;

        // A record with no "RecipeLevels" field loads as an empty lookup rather than failing.
        var levels = princeObj.Contains("RecipeLevels") ? princeObj.GetArray("RecipeLevels") : new DatabaseArray();
        _lookup = new Dictionary<string, PrinceRecipeLevelInfoEntry>(levels.Count);
        for (var i = 0; i < levels.Count; ++i)
        {
            var levelObj = levels.GetObject(i);
            var entry = new PrinceRecipeLevelInfoEntry(levelObj);
            // Two entries with the same Good trip the assertion, and Dictionary.Add would also
            // throw on the duplicate key.
            Assert.Test(!_lookup.ContainsKey(entry.Good), "!_lookup.ContainsKey(entry.Good)");
            _lookup.Add(entry.Good, entry);
        }
    }

    public PrinceRecipeLevelInfo(Serializer serializer, PrinceDescription princeDescription)
    {
        _princeDescription = princeDescription;

        // The count comes first because Save writes the count before the entries, and the two must
        // stay in step.
        var count = serializer.GetInt();
        _lookup = new Dictionary<string, PrinceRecipeLevelInfoEntry>(count);
        for (var i = 0; i < count; ++i)
        {
            var levelInfo = new PrinceRecipeLevelInfoEntry(serializer);
            Assert.Test(!_lookup.ContainsKey(levelInfo.Good), "!_lookup.ContainsKey(entry.Good)");
            _lookup.Add(levelInfo.Good, levelInfo);
        }
    }

    /// <summary>
    /// Replaces any existing "RecipeLevels" value. Array order follows dictionary enumeration,
    /// which does not matter because the loader keys entries by Good.
    /// </summary>
    public void SaveToDB(DatabaseObject princeObj)
    {
        var arr = new DatabaseArray();
        foreach (var entry in _lookup)
        {
            var obj = new DatabaseObject();
            entry.Value.SaveToDB(obj);
            arr.Add(obj);
        }

        princeObj.Set("RecipeLevels", arr);
    }

    public void Save(Serializer serializer)
    {
        serializer.Add(_lookup.Count);
        foreach (var entry in _lookup)
        {
            entry.Value.Save(serializer);
        }
    }

    /// <summary>
    /// Returns null if the package is unknown, the level gate is not passed, or no description at
    /// the stored level has the stored sub-key. Example: an entry at level 3 with sub-key "b"
    /// returns the level-3 description whose SubKey is "b".
    /// </summary>
    public GoodDesc GetCurrentGoodDesc(Config config, Game game, string good)
    {
        var package = config.GoodDescMgr.LookupGoodsDescPackage(good);
        if (package == null)
        {
            return null;
        }

        if (!package.IsLevelGatePassed(_princeDescription, config, game))
        {
            return null;
        }

        if (!_lookup.ContainsKey(good))
        {
            var goodDesc = package.GetDefaultGoodDesc();
            return goodDesc;
        }

        var levelInfo = _lookup[good];
        var goods = package.GetGoodDescsForLevel(levelInfo.GoodLevel);
        if (goods == null)
        {
            return null;
        }

        foreach (var goodDesc in goods)
        {
            if (goodDesc.SubKey == levelInfo.GoodLevelSubKey)
            {
                return goodDesc;
            }
        }

        return null;
    }

    /// <summary>
    /// Skips the level gate. For a good with no entry it returns a new entry at level 0 with the
    /// default sub-key, and that entry is not added to _lookup, so changes made to it are not kept.
    /// </summary>
    public PrinceRecipeLevelInfoEntry GetCurrentGoodInfo(GoodDescMgr goodDescMgr, string good)
    {
        if (!_lookup.ContainsKey(good))
        {
            var package = goodDescMgr.LookupGoodsDescPackage(good);
            if (package == null)
            {
                return null;
            }

            var goodDesc = package.GetDefaultGoodDesc();
            if (goodDesc == null)
            {
                return null;
            }

            return new PrinceRecipeLevelInfoEntry(goodDesc.Key, goodDesc.SubKey, 0);
        }

        return _lookup[good];
    }

    /// <summary>
    /// Returns at most two options: the first description at the next level, then the first major
    /// upgrade from that level. It returns an empty list for an unknown package, a failed gate, the
    /// max level, or no descriptions at the next level.
    /// </summary>
    public List<RecipeLevelUpgradeInfo> GetNextUpgrades(Config config, Game game, string good)
    {
        var upgrades = new List<RecipeLevelUpgradeInfo>();

        var package = config.GoodDescMgr.LookupGoodsDescPackage(good);
        if (package == null)
        {
            return upgrades;
        }

        if (!package.IsLevelGatePassed(_princeDescription, config, game))
        {
            return upgrades;
        }

        var currentLevel = 0;
        // This lookup uses package.Key rather than the good argument.
        if (!_lookup.ContainsKey(package.Key))
        {
            // Default
            currentLevel = package.GetDefaultGoodDesc().Level;
        }
        else
        {
            var levelInfo = _lookup[package.Key];
            currentLevel = levelInfo.GoodLevel;
        }

        var minor = package.GetGoodDescsForLevel(currentLevel + 1);

        if (package.GetMaxLevel() == currentLevel || minor == null || minor.Count == 0)
        {
            return upgrades;
        }

        // Example: at level 2 this asks for level 3, and the option is flagged major when
        // minor[0].Level equals 3.
        var minorUpgrade = new RecipeLevelUpgradeInfo
        {
            GoodDesc = minor[0],
            IsMajorUpgrade = minor[0].Level == currentLevel + 1,
            Level = currentLevel + 1
        };

        upgrades.Add(minorUpgrade);

        // A major option is added only after a minor one, and it carries its own Level, which can
        // be higher than the next level.
        var major = package.GetMajorUpgrades(currentLevel + 1);

        if (major == null || major.Count == 0)
        {
            return upgrades;
        }

        var majorUpgrade = new RecipeLevelUpgradeInfo
        {
            GoodDesc = major[0],
            IsMajorUpgrade = true,
            Level = major[0].Level
        };

        upgrades.Add(majorUpgrade);

        return upgrades;
    }

    /// <summary>
    /// Moves an existing entry to the new sub-key and level, or creates one, and then adds the
    /// cost. AddCost reads cost without a null check, so cost must not be null.
    /// </summary>
    public void UpgradeGoodDesc(string good, string subKey, int level, GoodUpgradeDesc cost)
    {
        if (_lookup.ContainsKey(good))
        {
            _lookup[good].Upgrade(subKey, level);
        }
        else
        {
            var info = new PrinceRecipeLevelInfoEntry(good, subKey, level);
            _lookup[good] = info;
        }

        _lookup[good].AddCost(cost);
    }

    /// <summary>
    /// Reports whether the prince can pay for the next step on this good: skill points, golden
    /// goods from goldenTable and plans held by the player.
    /// </summary>
    public bool CanLevelUp(Config config, PlayerDescription playerDesc, PrinceDescription princeDesc, PlayerGoldenGoodsRewardTable goldenTable, GoodDescPackage package)
    {
        var levelInfo = GetCurrentGoodInfo(config.GoodDescMgr, package.Key);

        // A good already at its max level fails before any cost is checked.
        if (package.GetMaxLevel() == levelInfo.GoodLevel)
        {
            return false;
        }

        var target = levelInfo.GoodLevel + 1;

        if (package.IsLevelMajorUpgrade(target))
        {
            // Unlike GetNextUpgrades, this passes the current level, not the next one.
            var majorUpgradeDescs = package.GetMajorUpgrades(levelInfo.GoodLevel);

            // The first candidate that passes every check makes the result true; any candidate
            // that fails is skipped.
            foreach (var majorUpgradeDesc in majorUpgradeDescs)
            {
                var description = majorUpgradeDesc.MajorUpgradeDesc;
                if (description == null)
                {
                    continue;
                }

                // Example: a candidate needing 3 skill points when 2 are available is skipped.
                if (description.SkillPoints > princeDesc.SkillPointsAvailable(config))
                {
                    continue;
                }

                var goodsReq = description.GetGoodsRequired();
                var goldenRewards = goldenTable.GatherRewards(goodsReq);

                // A null from GatherRewards is taken to mean the goods requirement cannot be
                // covered.
                if (goldenRewards == null)
                {
                    continue;
                }

                var plansRequired = description.GetPlansRequired();
                var itemIds = playerDesc.GatherItems(plansRequired);

                if (itemIds == null)
                {
                    continue;
                }

                return true;
            }
        }
        else
        {
            // The minor path reads the upgrade from the current sub-key's description; if it has
            // no MinorUpgradeDesc, the result is false.
            var minorDescription = package.GetGoodDesc(levelInfo.GoodLevelSubKey).MinorUpgradeDesc;
            if (minorDescription != null)
            {
                if (minorDescription.SkillPoints > princeDesc.SkillPointsAvailable(config))
                {
                    return false;
                }

                var goodReqs = minorDescription.GetGoodsRequired();
                var goldenRewards = goldenTable.GatherRewards(goodReqs);

                if (goldenRewards == null)
                {
                    return false;
                }

                var plansRequired = minorDescription.GetPlansRequired();
                var itemIds = playerDesc.GatherItems(plansRequired);

                if (itemIds == null)
                {
                    return false;
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sums the SKILL_POINTS tally across all entries. Entries without that key add nothing, and an
    /// empty lookup gives 0.
    /// </summary>
    public int GetSpentSkillPoints()
    {
        var spent = 0;
        foreach (var info in _lookup.Values)
        {
            if (info.PaidCosts.ContainsKey(PrinceRecipeLevelInfoEntry.SKILL_POINTS))
            {
                spent += info.PaidCosts[PrinceRecipeLevelInfoEntry.SKILL_POINTS];
            }
        }

        return spent;
    }
}
