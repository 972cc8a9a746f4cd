/*
 * Holds the XP breakdown for one prince after a game, covering stars, contributors, mini-boss
 * defeats, income sources and winning, along with the goals achieved and loot awarded. Save always
 * writes the full current layout, while Load checks serializer.SaveVersion so older streams
 * missing later fields still parse. Because of this, any field added to Save needs a matching read
 * in Load at the same position, guarded by a version check.
 */
using System.Collections.Generic;

public class XPReward
{
    public string PrinceID;
    public bool IsMentor;

    public int NumStarsRewarded;
    public int NumStarsPossible;
    public int PrevStarsRewarded;
    public int IncrementalStarsRewarded;
    public int XPPerStar;

    public int CollectedXP;
    public int NumContributors;
    public int XPForNumContributors;

    public int NumMiniBossesDefeated;
    public int XPForMiniBossDefeats;

	public int AdjustedIncome;
	public int XPForIncome;

    public int AdjustedTradeIncome;
    public int XPForTrade;

    public int AdjustedContributionIncome;
    public int XPForContribution;

    public int XPForWinning;
    public int TotalXPRewarded;
    public List<string> LootAwarded = new List<string>();

    public List<GameDescription.Goal> GoalsAchieved = new List<GameDescription.Goal>();

    public int RewardKey;

    public XPReward()
    {
    }

	public void Save( Serializer serializer )
	{
        // A null PrinceID is written as "" so a string is always present.
        serializer.Add(PrinceID ?? "");
        serializer.Add(IsMentor);
		serializer.Add(NumStarsRewarded);
        serializer.Add(NumStarsPossible);
        serializer.Add(PrevStarsRewarded);
        serializer.Add(IncrementalStarsRewarded);
        serializer.Add(XPPerStar);
        serializer.Add(CollectedXP);
		serializer.Add(NumContributors);
		serializer.Add(XPForNumContributors);
		serializer.Add(NumMiniBossesDefeated);
		serializer.Add(XPForMiniBossDefeats);
		serializer.Add(AdjustedIncome);
		serializer.Add(XPForIncome);
        serializer.Add(AdjustedTradeIncome);
        serializer.Add(XPForTrade);
        serializer.Add(AdjustedContributionIncome);
        serializer.Add(XPForContribution);
        serializer.Add(XPForWinning);
		serializer.Add(TotalXPRewarded);
        // Each list is written as a count followed by its items, and Load reads the lists back in
        // the same order.
        serializer.Add(GoalsAchieved.Count);
        foreach(var goal in GoalsAchieved)
        {
            goal.Save(serializer);
        }

        serializer.Add(LootAwarded.Count);
        foreach(var loot in LootAwarded)
        {
            serializer.Add(loot);
        }

        serializer.Add(RewardKey);
	}

	/// <summary>
	/// For streams older than v88, only one string is read and thrown away, and every field keeps
	/// its current value.
	/// </summary>
	public void Load( Serializer serializer )
	{
        //NOTE: No prince ID before save version 88
        if (serializer.SaveVersion < SaveVersion.v88)
            serializer.GetString();
        else
        {
            PrinceID = serializer.GetString();
            // IsMentor is present from v152; older streams leave it unchanged.
            if (serializer.SaveVersion >= SaveVersion.v152)
                IsMentor = serializer.GetBoolean();
            NumStarsRewarded = serializer.GetInt();
            NumStarsPossible = serializer.GetInt();
            PrevStarsRewarded = serializer.GetInt();
            IncrementalStarsRewarded = serializer.GetInt();
            XPPerStar = serializer.GetInt();
            // CollectedXP is present from v104.
            if (serializer.SaveVersion >= SaveVersion.v104)
                CollectedXP = serializer.GetInt();
            NumContributors = serializer.GetInt();
            XPForNumContributors = serializer.GetInt();
            NumMiniBossesDefeated = serializer.GetInt();
            XPForMiniBossDefeats = serializer.GetInt();
            // These six income fields appear together from v92.
            if (serializer.SaveVersion >= SaveVersion.v92)
            {
                AdjustedIncome = serializer.GetInt();
                XPForIncome = serializer.GetInt();
                AdjustedTradeIncome = serializer.GetInt();
                XPForTrade = serializer.GetInt();
                AdjustedContributionIncome = serializer.GetInt();
                XPForContribution = serializer.GetInt();
            }
            // XPForWinning is present from v180.
            if (serializer.SaveVersion >= SaveVersion.v180)
                XPForWinning = serializer.GetInt();
            TotalXPRewarded = serializer.GetInt();

            // The lists are replaced rather than added to, so reloading an instance does not keep
            // earlier goals or loot.
            GoalsAchieved = new List<GameDescription.Goal>();
            int count = serializer.GetInt();
            for (int i = 0; i < count; ++i )
            {
                GameDescription.Goal goal = new GameDescription.Goal();
                goal.Load(serializer);
                GoalsAchieved.Add(goal);
            }

            LootAwarded = new List<string>();

            // Loot is present from v96; before that the list stays empty.
            if (serializer.SaveVersion >= SaveVersion.v96)
            {
                count = serializer.GetInt();
                for (int i = 0; i < count; ++i)
                {
                    string item = serializer.GetString();
                    LootAwarded.Add(item);
                }
            }

            // RewardKey is reset to 0 so a stream older than v97 does not keep a previous value.
            RewardKey = 0;
            if (serializer.SaveVersion >= SaveVersion.v97)
            {
                RewardKey = serializer.GetInt();
            }
        }
	}
}
