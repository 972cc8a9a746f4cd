/*
 * Holds one good's recipe level, its sub-key and a running tally of paid upgrade costs keyed by
 * resource name. It can be loaded from a DatabaseObject or a Serializer, or built fresh. SaveToDB
 * and Save write fields in the order their matching constructors read them. AddCost counts each
 * listed good and plan once and adds skill points under SKILL_POINTS.
 */
using System.Collections.Generic;
using LanleVo.Simulation;
using PlayerIOClient;

public class PrinceRecipeLevelInfoEntry
{
    /// <summary>
    /// The PaidCosts key for accumulated skill points; PrinceRecipeLevelInfo.GetSpentSkillPoints
    /// sums it.
    /// </summary>
    public const string SKILL_POINTS = "skill_points";

    public PrinceRecipeLevelInfoEntry(DatabaseObject obj)
    {
        // Missing fields default to empty strings and level 0.
        Good = obj.Contains("Good") ? obj.GetString("Good") : string.Empty;
        GoodLevel = obj.Contains("GoodLevel") ? obj.GetInt("GoodLevel") : 0;
        GoodLevelSubKey = obj.Contains("GoodLevelSubKey") ? obj.GetString("GoodLevelSubKey") : string.Empty;

        PaidCosts = new Dictionary<string, int>();
        // PaidCosts is created before this early return, so it is never null.
        if (!obj.Contains("PaidCosts")) return;
        var arr = obj.GetArray("PaidCosts");

        for (var i = 0; i < arr.Count; ++i)
        {
            var resObj = arr.GetObject(i);
            var resource = resObj.GetString("Resource");
            var amount = resObj.GetInt("Amount");

            // A resource name that appears twice throws on Dictionary.Add.
            PaidCosts.Add(resource, amount);
        }
    }

    public PrinceRecipeLevelInfoEntry(Serializer serializer)
    {
        Good = serializer.GetString();
        GoodLevel = serializer.GetInt();
        GoodLevelSubKey = serializer.GetString();
        PaidCosts = new Dictionary<string, int>();
        // Read order mirrors Save: good, level, sub-key, count, then resource and amount pairs.
        var pCount = serializer.GetInt();

        for (var i = 0; i < pCount; ++i)
        {
            var resource = serializer.GetString();
            var amount = serializer.GetInt();
            PaidCosts.Add(resource, amount);
        }
    }

    public PrinceRecipeLevelInfoEntry(string good, string subkey, int level)
    {
        Good = good;
        GoodLevel = level;
        GoodLevelSubKey = subkey;
        PaidCosts = new Dictionary<string, int>();
    }

    public string Good { get; private set; }
    public int GoodLevel { get; private set; }
    public string GoodLevelSubKey { get; private set; }
    /// <summary>
    /// Only the reference is private; callers can still change the dictionary's contents.
    /// </summary>
    public Dictionary<string, int> PaidCosts { get; private set; }

    public void SaveToDB(DatabaseObject obj)
    {
        obj.Set("Good", Good);
        obj.Set("GoodLevel", GoodLevel);
        obj.Set("GoodLevelSubKey", GoodLevelSubKey);

        var paidCostArr = new DatabaseArray();
        foreach (var paidCost in PaidCosts)
        {
            var paidCostObj = new DatabaseObject();
            paidCostObj.Set("Resource", paidCost.Key);
            paidCostObj.Set("Amount", paidCost.Value);
            paidCostArr.Add(paidCostObj);
        }
        obj.Set("PaidCosts", paidCostArr);
    }

    public void Save(Serializer serializer)
    {
        serializer.Add(Good);
        serializer.Add(GoodLevel);
        serializer.Add(GoodLevelSubKey);
        serializer.Add(PaidCosts.Count);
        foreach (var entry in PaidCosts)
        {
            serializer.Add(entry.Key);
            serializer.Add(entry.Value);
        }
    }

    /// <summary>
    /// Example: goods ["wood","wood"], plans ["plan"] and 2 skill points, with skill_points already
    /// at 1, give wood +2, plan +1 and skill_points 3.
    /// </summary>
    public void AddCost(GoodUpgradeDesc cost)
    {
        var goods = cost.GetGoodsRequired();
        var plans = cost.GetPlansRequired();

        InternalAddCost(goods);
        InternalAddCost(plans);

        // Zero or negative skill points are not recorded.
        if (cost.SkillPoints > 0)
        {
            if (PaidCosts.ContainsKey(SKILL_POINTS))
            {
                PaidCosts[SKILL_POINTS] += cost.SkillPoints;
            }
            else
            {
                PaidCosts[SKILL_POINTS] = cost.SkillPoints;
            }
        }
    }

    /// <summary>
    /// A null list is ignored, and each occurrence of a name adds 1.
    /// </summary>
    void InternalAddCost(IEnumerable<string> resources)
    {
        if (resources == null)
        {
            return;
        }

        foreach (var entry in resources)
        {
            if (PaidCosts.ContainsKey(entry))
            {
                PaidCosts[entry]++;
            }
            else
            {
                PaidCosts[entry] = 1;
            }
        }
    }

    /// <summary>
    /// Sets only the level and sub-key; costs are added separately through AddCost.
    /// </summary>
    public void Upgrade(string newSubKey, int newLevel)
    {
        GoodLevel = newLevel;
        GoodLevelSubKey = newSubKey;
    }
}
