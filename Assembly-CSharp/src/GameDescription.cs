/*
 * Holds the record for one game world and moves it between three forms: the PlayerIO
 * DatabaseObject rows that the database constructor reads and CopyToDatabaseObject writes, the
 * binary Serializer stream that the serializer constructor reads and Save writes, and the live
 * fields that a running Game updates through UpdateFromGame, UpdateLastMove, UpdateScore and
 * EndGame. Both loaders accept older layouts by filling defaults or skipping retired values. For
 * rewards, NumGoalsCompleted turns the ordered Goals list into stars. CalcXpRewardForPrince builds
 * a prince's XP and loot from those stars, the map's bonus tables and time played, and
 * SaveRewardsForPrince records the result in Rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LanleVo.Simulation;
using PlayerIOClient;

// Description of a game, as saved to the admin database (and the public game browser version)
public class GameDescription
{
	/// <summary>
	/// Builds the record for a new world that has not started. StartTime stays DateTime.MinValue
	/// and LockTime sits a year ahead until SetStartTime replaces both. MatchingTime gets a
	/// far-future value from GenerateMatchingTime. One Goal is created per MapGoalDesc of the map,
	/// in map order, and that order fixes the star order NumGoalsCompleted later walks. Version
	/// stays NotSet until SetRulesVersion is called.
	/// </summary>
	public GameDescription (string gameID, string populationSegment, MapShortDesc mapShortDesc, int randomSeed)
	{
		GameID = gameID;
		PopulationSegment = populationSegment;
		Version = RulesVersion.NotSet;
		Seed = randomSeed;
		StartTime = DateTime.MinValue;
		MatchingTime = GenerateMatchingTime();
		GameOverTime = DateTime.MinValue;
		LastMoveTime = DateTime.MinValue;
		LastMovePlayer = "Unknown";
		// GameLength is copied from the map here, so its public setter can later change it without
		// touching MapShortDesc.
		GameLength = mapShortDesc.GameLength;
		MapShortDesc = mapShortDesc;
		Won = false;
		
		LockTime = DateTime.UtcNow.AddYears(1);
		
		IsLockedToMatching = false;
        CloseToVictory = false;
		GameDescFlags = GameDescFlags.None;
		
		ObserverUrl = string.Empty;
		
		Princes = new List<PrinceToPlayer>();
		Scores = new List<Score>();
		Goals = new List<Goal>();
		foreach (MapGoalDesc mapGoalDesc in MapShortDesc.MapGoalDescs)
		{
			Goal goal = new Goal(mapGoalDesc);
			Goals.Add(goal);
		}
		
		Rewards = new List<PrinceReward>();
		
		Production = new List<PrinceProduction>();
		
		GameEndState = null;
		
		InviteID = string.Empty;
		InvitedBy = string.Empty;
		InviteExpires = DateTime.MinValue;
	}

	/// <summary>
	/// Loads a record from a PlayerIO database row. Most keys are optional so that rows written by
	/// older code still load, and each missing key falls back to a default. When no usable
	/// MapShortDesc object is stored, the map is looked up by key through mapDescMgr.
	/// </summary>
	public GameDescription (DatabaseObject obj, MapDescMgr mapDescMgr)
	{
		GameID = obj.Key;
		// A missing PopSeg becomes Pub here. A present but empty one is resolved further down from
		// the game ID and the developer flag.
		PopulationSegment = obj.Contains("PopSeg") ? obj.GetString("PopSeg") : "Pub";
		// Rows without a Version are treated as rules version 680.
		Version = (RulesVersion) (obj.Contains("Version") ? obj.GetInt("Version") : 680);

        // The default string parses to a four-day TimeSpan, the same default the serializer
        // constructor uses for old streams.
        string gameLength = obj.Contains("GameLength") ? obj.GetString("GameLength") : "4.00:00:00";
        GameLength = TimeSpan.Parse(gameLength);
		
		Seed = obj.Contains("Seed") ? obj.GetInt("Seed") : 0;
		StartTime = obj.Contains("StartTime") ? obj.GetDateTime("StartTime") : DateTime.MinValue;
		// A stored MatchingTime wins. Otherwise a started game matches from its StartTime, and an
		// unstarted one gets a random date in the year 3000.
		if (obj.Contains("MatchingTime"))
		{
			MatchingTime = obj.GetDateTime("MatchingTime");
		}
		else
		{
			MatchingTime = StartTime == DateTime.MinValue ? GenerateMatchingTime() : StartTime;
		}
		
		// LockTime is never read back from the row, even though CopyToDatabaseObject writes it;
		// both branches here compute it instead.
		if (obj.Contains("NoSave")) // Developer setting to not save for debugging purposes
		{
			StartTime = DateTime.MinValue;
			LockTime = DateTime.UtcNow.AddYears(1);
		}
		else
		{
			// The lock falls half the game length after the start. For example, a 4-day game (5760
			// minutes) started at noon on day one locks 2880 minutes later, at noon on day three.
			// With StartTime still MinValue, the lock is MinValue plus half the length.
			LockTime = StartTime.AddMinutes(GameLength.TotalMinutes / 2);
		}

		IsLockedToMatching = obj.Contains("IsLockedToMatching") ? obj.GetBool("IsLockedToMatching") : false;
	    CloseToVictory = obj.Contains("CloseToVictory") && obj.GetBool("CloseToVictory");
        GameOverTime = obj.Contains("GameOverTime") ? obj.GetDateTime("GameOverTime") : DateTime.MinValue;
		LastMoveTime = obj.Contains("LastMoveTime") ? obj.GetDateTime("LastMoveTime") : DateTime.MinValue;
		LastMovePlayer = obj.Contains("LastMovePlayer") ? obj.GetString("LastMovePlayer") : "Unknown";

		GameDescFlags = GameDescFlags.None;
		// The private and copied flags go into GameDescFlags. The developer flag is used only to
		// choose the population segment below. A copied game is recognised by the mere presence of
		// DupOfGame, whatever its value.
		bool isDevGame = obj.Contains("IsDeveloperGame") && obj.GetBool("IsDeveloperGame");
		bool isPrivateGame = obj.Contains("IsPrivateGame") && obj.GetBool("IsPrivateGame");
		bool isCopiedGame = obj.Contains("DupOfGame");
		if (isPrivateGame)
		{
			GameDescFlags |= GameDescFlags.IsPrivate;
		}

		if (isCopiedGame)
		{
			GameDescFlags |= GameDescFlags.IsCopiedGame;
		}

		// Boss is read here because the map lookup at the end of this constructor derives a map
		// key from it.
		string boss = obj.Contains("Boss") ? obj.GetString("Boss") : string.Empty;
		Won = obj.Contains("Won") ? obj.GetBool("Won") : false;

		// The TestWorld prefix is tested before the developer flag. For example, an empty PopSeg
		// with a GameID starting TestWorld becomes QA even on a developer game.
		if (string.IsNullOrEmpty(PopulationSegment))
		{
			if (GameID.StartsWith("TestWorld"))
			{
				PopulationSegment = "QA";
			}
			else if (isDevGame)
			{
				PopulationSegment = "Dev";
			}
			else
			{
				PopulationSegment = "Pub";
			}
		}
		
		ObserverUrl = obj.Contains("ObserverUrl") ? obj.GetString("ObserverUrl") : string.Empty;
		NumPrinceMentors = obj.Contains("NumPrinceMentors") ? obj.GetInt("NumPrinceMentors") : 0;

		Princes = new List<PrinceToPlayer>();
		// Each prince element must carry PrinceID and PlayerIndex; unlike the optional top-level
		// keys, these are read without a Contains check.
		if (obj.Contains("Princes"))
		{
			DatabaseArray princesArray = obj.GetArray("Princes");
			for (int id = 0; id < princesArray.Count; id++)
			{
				DatabaseObject princeObj = princesArray.GetObject(id);
				PrinceToPlayer principle = new PrinceToPlayer();
				principle.PrinceID = princeObj.GetString("PrinceID");
				principle.PlayerIndex = princeObj.GetInt("PlayerIndex");
				Princes.Add(principle);
			}
		}

		Scores = new List<Score>();
		// Within each score only PrinceID is optional and becomes empty when absent; GoldInBank,
		// GoldMeasureTime and IncomePerDay must be present. CycleDuration is not stored in rows,
		// so loaded scores keep the Score default of 0.
		if (obj.Contains("Scores"))
		{
			DatabaseArray scoresArray = obj.GetArray("Scores");
			for (int sid = 0; sid < scoresArray.Count; sid++)
			{
				DatabaseObject scoreObj = scoresArray.GetObject(sid);
				Score score = new Score();
				score.PrinceID = scoreObj.Contains("PrinceID") ? scoreObj.GetString("PrinceID") : string.Empty;
				score.GoldInBank = scoreObj.GetInt("GoldInBank");
				score.GoldMeasureTime = scoreObj.GetDateTime("GoldMeasureTime");
				score.IncomePerDay = scoreObj.GetInt("IncomePerDay");
				Scores.Add(score);
			}
		}
		
		Production = new List<PrinceProduction>();
		// Goods keep their stored order. A production element without Goods gets an empty list
		// rather than null, because CopyToDatabaseObject and Save enumerate GoodsProduced.
		if (obj.Contains("Production"))
		{
			DatabaseArray productionsArray = obj.GetArray("Production");
			for (int pid = 0; pid < productionsArray.Count; pid++)
			{
				DatabaseObject productionObj = productionsArray.GetObject(pid);
				PrinceProduction production = new PrinceProduction();
				production.PrinceID = productionObj.Contains("PrinceID") ? productionObj.GetString("PrinceID") : string.Empty;
				production.GoodsProduced = new List<string>();
				if (productionObj.Contains("Goods"))
				{
					DatabaseArray goodsArray = productionObj.GetArray("Goods");
					for (int gid = 0; gid < goodsArray.Count; gid++)
					{
						production.GoodsProduced.Add(goodsArray.GetString(gid));
					}
				}
				Production.Add(production);
			}
		}
		// This step must come after Scores is filled, because UpdateFinalScore sums their
		// IncomePerDay. Only a finished game without the key is recomputed; an unfinished one
		// keeps 0, which NumGoalsCompleted replaces with the live player scores.
		if (obj.Contains("FinalScore"))
		{
			FinalScore = obj.GetInt("FinalScore");
		}
		else if (GameOverTime != DateTime.MinValue)
		{
			UpdateFinalScore();
		}
		
		TimeBasedXP = obj.Contains("TimeBasedXP") ? obj.GetBool("TimeBasedXP") : false;
		XPForWinning = obj.Contains("XPForWinning") ? obj.GetInt("XPForWinning") : 0;

		Goals = new List<Goal>();
		// Each goal row needs a Type string naming a GoalType, or Goal.CopyFromDatabaseObject
		// throws. Goals keep their stored order, since stars are awarded for a leading run of this
		// list.
		if (obj.Contains("Goals"))
		{
			DatabaseArray goalsArray = obj.GetArray("Goals");
			for (int gid = 0; gid < goalsArray.Count; gid++)
			{
				DatabaseObject goalObj = goalsArray.GetObject(gid);
				Goal goal = new Goal();
				goal.CopyFromDatabaseObject(goalObj);
				Goals.Add(goal);
			}
		}
		
		Rewards = new List<PrinceReward>();
		// XP and Stars are required in each reward element. RewardKey falls back to 0 and Loot to
		// an empty list.
		if (obj.Contains("Rewards"))
		{
			DatabaseArray rewardsArray = obj.GetArray("Rewards");
			for (int rid = 0; rid < rewardsArray.Count; rid++)
			{
				DatabaseObject rewardObj = rewardsArray.GetObject(rid);
				PrinceReward reward = new PrinceReward();
				
				reward.PrinceID = rewardObj.Contains("PrinceID") ? rewardObj.GetString("PrinceID") : string.Empty;
				reward.TotalXPRewarded = rewardObj.GetInt("XP");
				reward.NumStarsRewarded = rewardObj.GetInt("Stars");
				reward.RewardKey = rewardObj.Contains("RewardKey") ? rewardObj.GetInt("RewardKey") : 0;
				
				reward.LootAwarded = new List<string>();
				if (rewardObj.Contains("Loot"))
				{
					DatabaseArray lootArray = rewardObj.GetArray("Loot");
					for (int lid = 0; lid < lootArray.Count; lid++)
					{
						reward.LootAwarded.Add(lootArray.GetString(lid));
					}
				}
				
				Rewards.Add(reward);
			}
		}


		GameEndState = null;
		// GameEndState stays null unless the row holds the bytes.
		if (obj.Contains("GameEndState"))
		{
			GameEndState = obj.GetBytes("GameEndState");
		}
		
		// A stored MapShortDesc object is preferred. If it is absent or has a null Key, the map is
		// looked up instead, first from the boss name with boss_ swapped for map_ (boss_frost
		// gives map_frost), then from MapKey, then map_frost. mapDescMgr must be non-null on that
		// path.
		DatabaseObject mapShortDescObj = obj.GetObject("MapShortDesc");
		if (mapShortDescObj != null)
		{
			MapShortDesc = new MapShortDesc(mapShortDescObj);
		}
		if (MapShortDesc == null || MapShortDesc.Key == null)
		{
			// Back compat - remove after all old games terminated - make edit non-null so isEditGame passes
			string mapKey;
			if (!string.IsNullOrEmpty(boss))
			{
				mapKey = boss.Replace("boss_", "map_");
			}
			else
			{
				mapKey = obj.Contains("MapKey") ? obj.GetString("MapKey") : "map_frost";
			}
			MapShortDesc = mapDescMgr.LookupMapDescShort(mapKey, MapDescMode.Edit);
		}
		
		HackFixes();
	}

    /// <summary>
    /// Reads a record from the binary stream in the order Save writes it, with each step gated by
    /// serializer.SaveVersion so older streams still load. Values that older layouts stored but
    /// this class no longer keeps are read and discarded, which keeps the stream position aligned
    /// for the caller's next read. mapDescMgr is needed only for streams that predate
    /// MapShortDescAddedToGameDescription.
    /// </summary>
    public GameDescription (Serializer serializer, MapDescMgr mapDescMgr = null)
    {
		// Save writes MapShortDesc first, so newer streams start with it, ahead of GameID.
		if (serializer.SaveVersion >= SaveVersion.MapShortDescAddedToGameDescription)
		{
			MapShortDesc = new MapShortDesc(serializer);
		}
		
        GameID = serializer.GetString();

        // Older streams carry no segment and leave PopulationSegment null; CopyToDatabaseObject
        // writes a null segment as an empty string.
        if (serializer.SaveVersion >= SaveVersion.AddPopulationSegment)
        {
            PopulationSegment = serializer.GetString();
        }

		// Streams between ConversionToMapDesc and ModifyingMapDesc hold one extra int here, which
		// is consumed and ignored.
		if (serializer.SaveVersion < SaveVersion.ModifyingMapDesc) // old game length as days in 75..122
		{
			if (serializer.SaveVersion >= SaveVersion.ConversionToMapDesc)
			{
				serializer.GetInt();
			}
		}
        
        Version = (RulesVersion) serializer.GetInt();
		
		if (serializer.SaveVersion >= SaveVersion.ConversionToMapDesc)
		{
			Seed = serializer.GetInt();
		}

		// Streams before AddedGameLength assume four days, matching the database default.
		if (serializer.SaveVersion >= SaveVersion.AddedGameLength)
		{
			GameLength = TimeSpan.Parse(serializer.GetString());
		}
		else
		{
			GameLength = new TimeSpan(4, 0, 0, 0);
		}
		
        // Times are stored as raw tick counts and rebuilt as UTC. A MinValue time goes out as tick
        // 0 and still compares equal to DateTime.MinValue on return, because DateTime equality
        // ignores Kind.
        StartTime = new DateTime((long)serializer.GetLong(), DateTimeKind.Utc);
		
		if (serializer.SaveVersion >= SaveVersion.IsLockedForMatchingAdded)
		{
			MatchingTime = new DateTime((long)serializer.GetLong(), DateTimeKind.Utc);
		}
		else
		{
			MatchingTime = StartTime == DateTime.MinValue ? GenerateMatchingTime() : StartTime;
		}
		
        GameOverTime = new DateTime((long)serializer.GetLong(), DateTimeKind.Utc);
        LastMoveTime = new DateTime((long)serializer.GetLong(), DateTimeKind.Utc);

		// Older streams compute the lock as StartTime plus half of GameLength, the same rule
		// SetStartTime uses.
		if (serializer.SaveVersion >= SaveVersion.AddingGameLockTime)
		{
			LockTime = new DateTime((long)serializer.GetLong(), DateTimeKind.Utc);
		}
		else
		{
			LockTime = StartTime.AddMinutes(GameLength.TotalMinutes / 2);
		}

		if (serializer.SaveVersion >= SaveVersion.IsLockedForMatchingAdded)
		{
			IsLockedToMatching = serializer.GetBoolean();
		}
		else
		{
			IsLockedToMatching = false;
		}

	    if (serializer.SaveVersion >= SaveVersion.AddCloseToVictory)
	    {
	        CloseToVictory = serializer.GetBoolean();
	    }
	    else
	    {
	        CloseToVictory = false;
	    }

		LastMovePlayer = serializer.GetString();

		// Newer streams hold the flags as a single int. Older ones hold three booleans, and the
		// first of them, the developer flag, is skipped.
		if (serializer.SaveVersion >= SaveVersion.ConversionToMapDesc)
		{
			GameDescFlags = (GameDescFlags) serializer.GetInt();
		}
		else
		{
			GameDescFlags = GameDescFlags.None;

	        serializer.GetBoolean(); // IsDeveloperGameOld
			bool isPrivateGame = serializer.GetBoolean();
			bool isCopiedGame = serializer.GetBoolean();

			if (isPrivateGame)
			{
				GameDescFlags |= GameDescFlags.IsPrivate;
			}

			if (isCopiedGame)
			{
				GameDescFlags |= GameDescFlags.IsCopiedGame;
			}
		}

	    // Only streams older than RemoveMapKeyFromGameDescription hold a map key or boss name at
	    // this point. mapKey stays null for newer streams and is used only when MapShortDesc was
	    // not read from the stream.
	    string mapKey = null;
		if (serializer.SaveVersion < SaveVersion.RemoveMapKeyFromGameDescription)
		{
			if (serializer.SaveVersion >= SaveVersion.ConversionToMapDesc)
			{
				mapKey = serializer.SaveVersion >= SaveVersion.ConversionToMapDesc ? serializer.GetString() : "map_frost";
			}
			else
			{
				string boss = serializer.SaveVersion >= SaveVersion.AddedBosses ? serializer.GetString() : string.Empty;
				
				if (!string.IsNullOrEmpty(boss))
				{
					mapKey = boss.Replace("boss_", "map_");
				}
				else
				{
					mapKey = serializer.SaveVersion >= SaveVersion.ConversionToMapDesc ? serializer.GetString() : "map_frost";
				}
			}
		}
		
		// Falls back to map_frost when no key was read. With a null mapDescMgr this step is
		// skipped and MapShortDesc can stay null, and Level, NumOpenSlots and CopyToDatabaseObject
		// all dereference it.
		if (MapShortDesc == null && mapDescMgr != null)
		{
			MapShortDesc = mapDescMgr.LookupMapDescShort(mapKey ?? "map_frost", MapDescMode.Edit);
		}

	    // The int skipped here and the prince names skipped below belong to retired layouts; they
	    // are read only to move the stream forward.
	    if (serializer.SaveVersion >= SaveVersion.GameDescriptionLevel &&
	        serializer.SaveVersion < SaveVersion.RemoveGameDescriptionLevel)
	    {
	        serializer.GetInt(); // Influence
	    }

		// Streams before MoveGameOverToDescription leave Won at its default of false.
		if (serializer.SaveVersion >= SaveVersion.MoveGameOverToDescription)
		{
			Won = serializer.GetBoolean();
		}

	    if (serializer.SaveVersion >= SaveVersion.AddPlayerRequirements &&
	        serializer.SaveVersion < SaveVersion.ConversionToMapDesc)
	    {
	        int numNames = serializer.GetInt();
	        for (; numNames > 0; numNames--)
	        {
	            serializer.GetString(); // Prince name
	        }
	    }
		
		ObserverUrl = string.Empty;
		if (serializer.SaveVersion >= SaveVersion.ObserverUrlAdded)
		{
			ObserverUrl = serializer.GetString();
		}

		if (serializer.SaveVersion >= SaveVersion.AddedNumPrinceMentorsToGameDescription)
		{
			NumPrinceMentors = serializer.GetInt();
		}
		else
		{
			NumPrinceMentors = 0;
		}

        // Each prince entry is a PrinceID followed by a PlayerIndex. Streams older than
        // RemovePlayerID hold a discarded name between the two. A count of zero or less reads no
        // entries.
        int numPrinces = serializer.GetInt();
        Princes = new List<PrinceToPlayer>();
        for (; numPrinces > 0; numPrinces--)
        {
			PrinceToPlayer principle = new PrinceToPlayer();
			
			principle.PrinceID = serializer.GetString();
			if (serializer.SaveVersion < SaveVersion.RemovePlayerID)
			{
				serializer.GetString(); // Prince name
			}
			principle.PlayerIndex = serializer.GetInt();
            Princes.Add(principle);
        }

        // Score times are tick counts, like the top-level times. CycleDuration is not in the
        // stream and stays 0.
        int numScores = serializer.GetInt();
        Scores = new List<Score>();
        for (; numScores > 0; numScores--)
        {
			Score score = new Score();
			score.PrinceID = serializer.GetString();
			score.GoldInBank = serializer.GetInt();
            score.GoldMeasureTime = new DateTime((long)serializer.GetLong(), DateTimeKind.Utc);
			score.IncomePerDay = serializer.GetInt();
            Scores.Add(score);
        }
		
		Production = new List<PrinceProduction>();

		// Older streams have no production block, so the list stays empty. Each entry is a
		// PrinceID, a goods count, then that many strings.
		if (serializer.SaveVersion >= SaveVersion.GoldenGoodsCarryForward)
		{
			int numProductions = serializer.GetInt();
			for (; numProductions > 0; numProductions--)
			{
				PrinceProduction production = new PrinceProduction();

				production.PrinceID = serializer.GetString();
				int numGoodsProduced = serializer.GetInt();

				production.GoodsProduced = new List<string>(numGoodsProduced);
				for (; numGoodsProduced > 0; numGoodsProduced--)
				{
					production.GoodsProduced.Add(serializer.GetString());
				}

				Production.Add(production);
			}
		}
		
		// As in the database constructor, a stream without FinalScore recomputes it only for a
		// finished game, after Scores has been read.
		if (serializer.SaveVersion >= SaveVersion.FinalScore)
		{
			FinalScore = serializer.GetInt();
		}
		else if (GameOverTime != DateTime.MinValue)
		{
			UpdateFinalScore();
		}
		
		if (serializer.SaveVersion >= SaveVersion.TimeBasedXP)
		{
			TimeBasedXP = serializer.GetBoolean();
			XPForWinning = serializer.GetInt();
		}
		else
		{
			TimeBasedXP = false;
			XPForWinning = 0;
		}
		
		Goals = new List<Goal>();
		// Goal.Load consumes each goal's own bytes, including any retired per-goal data, so the
		// reward count that follows is read from the right position.
		if (serializer.SaveVersion >= SaveVersion.GameGoals)
		{
			int numGoals = serializer.GetInt();
			for (; numGoals > 0; numGoals--)
			{
				Goal goal = new Goal();
				goal.Load(serializer);
				Goals.Add(goal);
			}
		}
		
		Rewards = new List<PrinceReward>();
		// Rewards from streams before AddRewardKey keep RewardKey 0. Rewards from streams before
		// LootAddedToXPRewardBinary get an empty loot list.
		if (serializer.SaveVersion >= SaveVersion.XPRewardSaved)
		{
			int numRewards = serializer.GetInt();
			for (; numRewards > 0; numRewards--)
			{
				PrinceReward reward = new PrinceReward();
				
				reward.PrinceID = serializer.GetString();
				reward.TotalXPRewarded = serializer.GetInt();
				reward.NumStarsRewarded = serializer.GetInt();
				if (serializer.SaveVersion >= SaveVersion.AddRewardKey)
				{
					reward.RewardKey = serializer.GetInt();
				}
				
				reward.LootAwarded = new List<string>();
				
				if (serializer.SaveVersion >= SaveVersion.LootAddedToXPRewardBinary)
				{
					int numLoot = serializer.GetInt();
					for (; numLoot > 0; numLoot--)
					{
						reward.LootAwarded.Add(serializer.GetString());
					}
				}

				Rewards.Add(reward);
			}
		}
		
		HackFixes();
    }
	
	
	public string GameID { get; private set; } // The ID of the world
	public string PopulationSegment { get; private set; } // Pub/Dev/QA/ConRun

	public MapShortDesc MapShortDesc { get; set; } // Map that this world is based on
	public RulesVersion Version { get; private set; } // The version of the rules the world was generated with
	public int Seed { get; private set; } // The initial seed for random values in this game - same seed and same players plus world version are repeatable for testing against live

	public DateTime StartTime { get; private set; } // When the world was started
	public DateTime GameOverTime { get; private set; } // When the game was over - either when the group defeated the final boss, or when the game destructed
	public DateTime LastMoveTime { get; private set; } // When someone last did something on the game
	public DateTime LockTime { get; private set; } // When the game will be locked from adding new players (so it's open for joining at least this long)
	public DateTime MatchingTime { get; private set; } // When the game last went through matching (invitations, and ownership).  Never changes for imports.
	public bool IsLockedToMatching { get; private set; } // True if the game is locked to matching - do not allow invitations, and do not fool with ownership

	public string LastMovePlayer { get; private set; } // The name of the last player to act on the game
	
	public TimeSpan GameLength { get; set; } // The maximum amount of time that a world can run before being forced to end by the server
	public int FinalScore { get; private set; } // The sum score of all players as of GameOverTime
	public List<Goal> Goals { get; private set; }
	
	/// <summary>
	/// Reads through to the map, so it throws a NullReferenceException when MapShortDesc is null.
	/// </summary>
	public int Level
	{
		get { return MapShortDesc.Level; }
	}
	
	public bool Won { get; private set; } // True if the group defeated the final boss
    public bool CloseToVictory { get; set; } // True if the game is close to victory

	public bool TimeBasedXP { get; private set; } // Should we clamp XP rewards by game time?
	public int XPForWinning { get; private set; }
	
	/// <summary>
	/// Sets Won directly. EndGame, by contrast, records Won only on the first end and also stamps
	/// GameOverTime.
	/// </summary>
	public void RepairWonFlag(bool value)
	{
		Won = value;
	}

	public GameDescFlags GameDescFlags { get; private set; }
	/// <summary>
	/// Tests only the IsPrivate bit, so the result is the same whether or not IsCopiedGame is also
	/// set.
	/// </summary>
	public bool IsPrivateGame { get { return (GameDescFlags & GameDescFlags.IsPrivate) == GameDescFlags.IsPrivate; } }
	public string InviteID { get; private set; } // ID for the invite to check against what was opened
	public string InvitedBy { get; private set; } // Name of the player who triggered the invite
	public DateTime InviteExpires { get; private set; } // Time the invite expires
	
	public string ObserverUrl { get; set; }
	
	public int NumPrinceMentors { get; private set; } // How many players are mentoring in this game room
	
	public List<PrinceToPlayer> Princes { get; private set; } // Princes with players (may be less than joinable players in matching games)
	public List<Score> Scores { get; private set; } // Score per prince
	public List<PrinceReward> Rewards { get; private set; } // XP earned by princes
	public List<PrinceProduction> Production { get; private set; } // The goods that each prince most recently produced
	public byte[] GameEndState { get; set; } // The state of the game at the end of play (may be null until the game is finished)

	// Called by server when creating a new world
	public void SetStartTime ()
	{
		// Starting resets matching to now and keeps joining open for half the game length; a 4-day
		// game locks two days after this call.
		StartTime = DateTime.UtcNow;
		MatchingTime = StartTime;
		LockTime = StartTime.AddMinutes(GameLength.TotalMinutes / 2);
	}
	
	public void SetRulesVersion (RulesVersion rulesVersion)
	{
		// This is the only way to change Version after construction; a new game keeps
		// RulesVersion.NotSet until it is called.
		Version = rulesVersion;
	}

	public int NumOpenSlots
	{
		get
		{
			// Mentors do not use up a joinable slot, so only non-mentor princes are subtracted.
			// For example, 4 joinable players and 3 princes, 1 of them a mentor, gives 4 - (3 - 1)
			// = 2. Invitations recorded by UpdateFromGame count as princes here.
			int numOpenSlots = MapShortDesc.NumJoinablePlayers - (Princes.Count - NumPrinceMentors);
			
			Assert.Test(numOpenSlots >= 0, string.Format("numOpenSlots >= 0 ({0}) (MapShortDesc.NumJoinablePlayers={1}) (Princes.Count={2}", GameID, MapShortDesc.NumJoinablePlayers, Princes.Count));

			return numOpenSlots;
		}
	}
	
    public bool IsInvite ()
    {
        // A game counts as an invite once AddInviteInfo has stored a non-empty inviter name;
        // InviteID and InviteExpires are not checked.
        return !string.IsNullOrEmpty(InvitedBy);
    }
	
    public void AddInviteInfo (string inviteID, string invitedBy, DateTime expires)
    {
        // Invite details live only in memory. Neither Save nor CopyToDatabaseObject writes them,
        // and neither loading constructor sets them, so a loaded record reports IsInvite false.
        InviteID = inviteID;
        InvitedBy = invitedBy;
        InviteExpires = expires;
    }
	
	// Get a player array with the correct number of players for this map
	public Player[] GetPlayerArray ()
	{
		// Builds one Player per entry of MapShortDesc.PlayerCreationTypes, in that order, so each
		// player's index is its position in the array. Boss entries get all three flags false.
		// Every other entry gets true first, then whether it is HumanMentor, then whether it is
		// HumanJoinable.
		List<Player> playerList = new List<Player>();
		foreach (MapShortDesc.PlayerCreationType type in MapShortDesc.PlayerCreationTypes)
		{
			Player player = null;
			if (type == MapShortDesc.PlayerCreationType.Boss)
			{
				player = new Player(playerList.Count, false, false, false);
			}
			else
			{
				player = new Player(playerList.Count, true, type == MapShortDesc.PlayerCreationType.HumanMentor, type == MapShortDesc.PlayerCreationType.HumanJoinable);				
			}
			
			playerList.Add(player);
		}
		
		return playerList.ToArray();
	}
	
	// This is a descriptor for a copy of a copy of a public game.
	public void FixupForCopy (string actualGameID)
	{
		// Takes the real game ID and ORs in both flags, so any flags already set stay set.
		GameID = actualGameID;
		GameDescFlags |= GameDescFlags.IsPrivate; // No matching games
		GameDescFlags |= GameDescFlags.IsCopiedGame;
	}
	
	public void MakePrivate()
	{
		// No method of this class clears IsPrivate, so the change is permanent for this record.
		GameDescFlags |= GameDescFlags.IsPrivate; // No matching games
	}
	
	// Event happened in the game, save info
	public void UpdateLastMove (string player)
	{
		// Any move unlocks a game that is locked to matching while it is under 14 days old. A move
		// 13 days after the start unlocks it, while one 15 days after leaves it locked.
		// LastMoveTime is stamped after this check, and the check looks only at StartTime.
		LastMovePlayer = player;
		if (IsLockedToMatching)
		{
			// If the game is less than two weeks old, let it into matching (matching time will then be updated)...
			if (StartTime > DateTime.UtcNow - new TimeSpan(14, 0, 0, 0))
			{
				IsLockedToMatching = false;
			}
		}
		LastMoveTime = DateTime.UtcNow;
	}

	// Set the last move info directly
	public void SetLastMove (DateTime time, string player)
	{
		// Unlike UpdateLastMove, this never changes IsLockedToMatching.
		LastMovePlayer = player;
		LastMoveTime = time;
	}

	// Endgame happened in the game, save info
	public void EndGame (bool wonTheGame)
	{
		// Only the first call counts. Once GameOverTime is set, later calls change neither the
		// time nor Won.
		if (GameOverTime == DateTime.MinValue)
		{
			GameOverTime = DateTime.UtcNow;
			Won = wonTheGame;
		}
	}

	// A tick happened or the player score changed, save info
	public void UpdateScore (string princeID, int goldInBank, int incomePerDay, int cycleDuration)
	{
		// Updates the prince's score in place or appends a new one. GoldMeasureTime is stamped
		// with the current time, so Score.GetCurrentGold can project gold forward from this point.
		Score score = Scores.Find(score1 => score1.PrinceID == princeID);
		
		if (score == null)
		{
			score = new Score();
			score.PrinceID = princeID;
			Scores.Add(score);
		}

		score.GoldInBank = goldInBank;
		score.GoldMeasureTime = DateTime.UtcNow;
		score.IncomePerDay = incomePerDay;
		// CycleDuration is kept only in memory; neither save path writes it.
		score.CycleDuration = cycleDuration;
	}
	
	/// <summary>
	/// Sums every score's IncomePerDay, not the gold in bank; incomes of 120, 80 and 0 give 200.
	/// </summary>
	public void UpdateFinalScore ()
	{
		FinalScore = 0;
		foreach (Score score in Scores)
		{
			FinalScore += score.IncomePerDay;
		}
	}
	
	/// <summary>
	/// Computes the prince's reward, stamps it with the game's next reward key and appends a
	/// summary PrinceReward to Rewards. The returned XPReward and the stored record share the same
	/// LootAwarded list. Each call appends, so calling twice for one prince stores two rewards.
	/// </summary>
	public XPReward SaveRewardsForPrince (Game game, Game gameEndState, Player player, bool assumeFutureWin, List<List<string>> loot, System.Random random, bool abandoningGame = false)
    {
        XPReward xpReward = CalcXpRewardForPrince(game, gameEndState, player, assumeFutureWin, loot, random);

        if (abandoningGame)
        {
            xpReward.CollectedXP = 0;
        }

        // The increment runs first: with CurrRewardKey at 0, the first reward gets key 1 and the
        // game's counter is left at 1.
        xpReward.RewardKey = (++game.CurrRewardKey);
        
		PrinceReward prevReward = new PrinceReward();
		
		prevReward.PrinceID = xpReward.PrinceID;
		prevReward.TotalXPRewarded = xpReward.TotalXPRewarded;
		prevReward.NumStarsRewarded = xpReward.NumStarsRewarded;
		prevReward.LootAwarded = xpReward.LootAwarded;
		prevReward.RewardKey = xpReward.RewardKey;
		
		Rewards.Add(prevReward);
	    
        return xpReward;
	}

    /// <summary>
    /// Assembles the full XP breakdown for one player without storing anything. Mentors return
    /// before any XP is computed and receive only the boss loot. For other players, stars come from
    /// NumGoalsCompleted capped by how many stars this play can earn, and star XP is paid only for
    /// stars beyond those from earlier plays. Bonus XP comes from the map tables, and victory XP is
    /// scaled by join time. When loot is non-null, it holds one entry per star plus a boss entry at
    /// the goal count.
    /// </summary>
    public XPReward CalcXpRewardForPrince(Game game, Game gameEndState, Player player, bool assumeFutureWin, List<List<string>> loot, System.Random random)
    {
        XPReward xpReward = new XPReward();
        
        MapDesc mapDesc = game.MapDesc;

        xpReward.PrinceID = player.PrinceID;
		
		if (player.IsMentor)
        {
            xpReward.IsMentor = true;
			if (loot != null)
			{
				// The entry at index MapGoalDescs.Count is the same boss entry that non-mentors
				// receive. It is copied into a new list, so the shared loot table is never handed
				// out directly.
				xpReward.LootAwarded = new List<string>(loot[game.MapDesc.MapGoalDescs.Count]);
			}
            return xpReward;
        }

        xpReward.IsMentor = false;
        
        int prevStarsOnMap = player.PrevStarsOnMap;
        
        int numPlayersWhoContributedToWin = game.NumPlayersWhoContributedToWin;
        
        int miniBossesHelpedToDefeat = player.NumMiniBossesHelpedToDefeat;

        int numGoalsCompleted = NumGoalsCompleted(game, gameEndState, assumeFutureWin);
        
        xpReward.PrevStarsRewarded = prevStarsOnMap;

        // Number of stars we could reward for this game. 3,4,5 for first,second,later plays
	    if (xpReward.PrevStarsRewarded < 3)
	    {
	        xpReward.NumStarsPossible = 3;
	    }
	    else if (xpReward.PrevStarsRewarded == 3)
	    {
	        xpReward.NumStarsPossible = 4;
	    }
	    else
	    {
	        xpReward.NumStarsPossible = 5;
	    }
        
        // Can't be more than the number of goals this map has, but the backcompat case of 5
        xpReward.NumStarsPossible = Math.Min(xpReward.NumStarsPossible, game.GameDescription.Goals.Count);
        // For example, 3 stars from earlier plays gives 4 possible. On a map with 5 goals, all
        // completed, 4 stars are rewarded and 1 of them is new. A replay that earns nothing new
        // has 0 incremental stars and therefore no star XP.
        xpReward.NumStarsRewarded = Math.Min(xpReward.NumStarsPossible, numGoalsCompleted);
        
        // Get difference in stars
        xpReward.IncrementalStarsRewarded = Math.Max(0, xpReward.NumStarsRewarded - xpReward.PrevStarsRewarded);

        // Bonus XP value for each star earned
        xpReward.XPPerStar = mapDesc.XpPerStar;

        // XP for collecting the important things
        xpReward.CollectedXP = 0;

        // Adds the per-player XP of every collectable object in the world; all other world objects
        // are skipped.
        foreach (WorldObject worldObject in game.WorldObjectsMgr.AllWorldObjects)
        {
            if (!(worldObject is CollectableObject))
            {
                continue;
            }

            CollectableObject compareWorldObject = (CollectableObject)worldObject;

            xpReward.CollectedXP += compareWorldObject.XPForPlayer(game, player.PlayerIndex, assumeFutureWin);
        }

        xpReward.NumContributors = numPlayersWhoContributedToWin;

        int NumBonusXPWinning = 0;

        // Picks the largest bonus among entries whose threshold is at most the contributor count.
        // For example, with the table {1: 10, 3: 30}, 2 contributors give 10 and 4 give 30. If no
        // entry matches, the bonus stays 0.
        foreach (KeyValuePair<int, int> winContribution in mapDesc.BonusXPDesc.WinContributionLookup)
        {
            if (winContribution.Key <= xpReward.NumContributors &&
                winContribution.Value > NumBonusXPWinning)
            {
                NumBonusXPWinning = winContribution.Value;
            }
        }

        xpReward.XPForNumContributors = NumBonusXPWinning;

        xpReward.NumMiniBossesDefeated = miniBossesHelpedToDefeat;

        int numBonusXPMiniBosses = 0;
        // Applies the same threshold rule as the contribution bonus, counting the mini-bosses this
        // player helped defeat.
        foreach (KeyValuePair<int, int> miniBossContribution in mapDesc.BonusXPDesc.MiniBossLookup)
        {
            if (miniBossContribution.Key <= xpReward.NumMiniBossesDefeated &&
                miniBossContribution.Value > numBonusXPMiniBosses)
            {
                numBonusXPMiniBosses = miniBossContribution.Value;
            }
        }

        xpReward.XPForMiniBossDefeats = numBonusXPMiniBosses;

	    // Each adjusted figure subtracts what was abandoned and stops at 0; a cycle score of 500
	    // with 700 abandoned gives 0.
	    xpReward.AdjustedIncome = Math.Max(0, player.CycleScore - player.AbandonedIncome);
		xpReward.AdjustedTradeIncome = Math.Max(0, player.TradeScore - player.AbandonedTrade);
		xpReward.AdjustedContributionIncome = Math.Max(0, player.BossContributionScore - player.AbandonedContribution);

        xpReward.XPForIncome = 0;
        xpReward.XPForTrade = 0;
        xpReward.XPForContribution = 0;
        
        xpReward.XPForWinning = 0;
	    // Victory XP is paid only when time-based XP is on and the game was won or a future win is
	    // assumed. The end point is GameOverTime for a won game and the current time otherwise.
	    if (TimeBasedXP)
	    {
            if (Won || assumeFutureWin)
            {
                int victoryXP = XPForWinning;
                
                DateTime endTime = Won ? GameOverTime : DateTime.UtcNow;
                
                if (victoryXP == 0)
                {
                    // Game started before victory XP was being recorded, and player simply received full victory xp
                    DateTime compareTime = StartTime;
                    if (player.JoinTime > compareTime)
                    {
                        compareTime = player.JoinTime;
                    }
                    
                    // For example, a player who joined after the start and played 2880 minutes
                    // gets 2 x AvgXPPerDay.
                    double minutesPlayed = (endTime - compareTime).TotalMinutes;
                    
                    xpReward.XPForWinning = (int) (minutesPlayed / 1440.0 * game.Config.AvgXPPerDay);
                }
                else if (player.JoinTime < StartTime)
                {
                    // Player got in at start - full victory xp
                    xpReward.XPForWinning = victoryXP;
                }
                else
                {
                    // Linear decrease down to 1, as the game continues
                    double timeFraction = (endTime - player.JoinTime).TotalHours / (endTime - StartTime).TotalHours;
                    timeFraction = Math.Min(timeFraction, 1.0);
                    
                    xpReward.XPForWinning = (int) (victoryXP * timeFraction);
                }
                
                // Whenever victory XP applies, at least 1 is paid, even when a late join scales it
                // down to 0.
                xpReward.XPForWinning = Math.Max(xpReward.XPForWinning, 1); // Back compat
            }
		}

        List<string> lootAwarded = new List<string>();
		
		if (loot != null)
		{
			// Award loot from previous stars
			for (int prevStar = prevStarsOnMap; prevStar < xpReward.NumStarsRewarded; prevStar++)
			{
				// Only newly earned stars pay loot. With 1 star from earlier plays and 3 rewarded,
				// entries 1 and 2 are added. If the earlier count is at or above the rewarded
				// count, nothing is added.
				lootAwarded.AddRange(loot[prevStar]);
			}
			
			// Award loot from the boss and from random
			lootAwarded.AddRange(loot[game.MapDesc.MapGoalDescs.Count]);
			// Random loot is chosen by the difficulty of the map level and the number of stars
			// rewarded, using the Random passed in by the caller.
			string difficulty = game.Config.MapDescMgr.GetDifficultyFromLevel(game.GameDescription.Level);
            lootAwarded.AddRange(game.Config.LootMgr.GetLoot(difficulty, xpReward.NumStarsRewarded, random));
		}
		
		xpReward.LootAwarded = lootAwarded;
        
        // Star XP counts only incremental stars. For example, 100 per star with 1 new star, plus a
        // 10 contribution bonus, a 20 mini-boss bonus, 50 collected and 300 for victory, totals
        // 480.
        xpReward.TotalXPRewarded =
            (xpReward.XPPerStar * xpReward.IncrementalStarsRewarded) +
            xpReward.XPForMiniBossDefeats +
            xpReward.XPForNumContributors +
            xpReward.XPForIncome +
            xpReward.XPForTrade +
            xpReward.XPForContribution +
            xpReward.CollectedXP +
            xpReward.XPForWinning;
        
        // GoalsAchieved lists the first NumStarsRewarded goals, because stars are earned strictly
        // in goal order.
        for (int goalIndex = 0; goalIndex < xpReward.NumStarsRewarded; goalIndex++)
        {
            xpReward.GoalsAchieved.Add(Goals[goalIndex]);
        }
        
        return xpReward;
    }
	
	public void SaveProductionForPrince (string princeID, IEnumerable<string> goodsProduced)
	{
		// Replaces the prince's last recorded goods with a copy of goodsProduced, or adds a new
		// entry, so only the latest production is kept per prince.
		PrinceProduction production = Production.Find(prod => prod.PrinceID == princeID);
		
		if (production != null) // Update
		{
			production.GoodsProduced = new List<string>(goodsProduced);
		}
		else
		{
			PrinceProduction newProduction = new PrinceProduction();
			newProduction.PrinceID = princeID;
			newProduction.GoodsProduced = new List<string>(goodsProduced);
			Production.Add(newProduction);
		}
	}

	public TimeSpan TimeToBeatBoss ()
	{
		// Returns zero for an unstarted game. Otherwise it measures from the start to game over,
		// or to the current time while the game is still running.
		if (StartTime == DateTime.MinValue)
		{
			return new TimeSpan();
		}

		DateTime endTime = GameOverTime;
		if (endTime == DateTime.MinValue)
		{
			endTime = DateTime.UtcNow; // Game not over
		}

		return endTime - StartTime;
	}
	
	public int NumGoalsCompleted (Game game, Game gameEndState, bool assumeFutureWin = false)
	{
		// Counts goals in list order and stops at the first unmet one, so the result is the length
		// of the met leading run. With goals Victory, GroupIncome 500 and TimeBeatBoss, a won game
		// with income 400 scores 1 even if the time goal was met. Goal types with no case here
		// count as met. A FinalScore of 0 is replaced by the live CycleScore sum of active humans.
		int finalScore = FinalScore; // Back compat for older games that didn't save it
		if (finalScore == 0)
		{
			// Only add the scores of active humans - i.e. not mentors or empty slots
			foreach (Player player in game.Players)
			{
			    if (!player.IsActiveHuman) continue;
				finalScore += player.CycleScore;
			}
		}
		
		int numGoalsCompleted = 0;
		foreach (Goal goal in Goals)
		{
			switch (goal.Type)
			{
				case GoalType.GroupIncome:
					// Compares the group income figure against Value; a Value of 500 with income
					// 400 ends the count here.
					if (finalScore < goal.Value)
					{
						return numGoalsCompleted;
					}
					break;
				case GoalType.Victory:
				    // Victory counts when Won is set or when assumeFutureWin is true.
				    if (!Won && !assumeFutureWin)
					{
						return numGoalsCompleted;
					}
					break;
				case GoalType.TimeBeatBoss:
					DateTime endTime = GameOverTime;
					if (GameOverTime == DateTime.MinValue)
					{
						endTime = DateTime.UtcNow; // Not completed yet
					}
					// Goal.Value is in minutes. For example, a Value of 2880 fails once more than
					// two days have passed since StartTime, measured to GameOverTime or, while the
					// game runs, to the current time.
					TimeSpan duration = endTime - StartTime;
					if (duration > TimeSpan.FromMinutes(goal.Value))
					{
						return numGoalsCompleted;
					}
					break;
				case GoalType.SatisfyTower:
					// Value packs a map cell using the live game's YSize: the first coordinate is
					// Value % YSize and the second is Value / YSize, so YSize 50 and Value 123
					// give (23, 2). The tower is looked up in gameEndState, which must be non-null
					// for tower and mini-boss goals. A missing or unsatisfied tower ends the
					// count.
					WorldLoc wloc = new WorldLoc(goal.Value % game.World.YSize, goal.Value / game.World.YSize);
				    WOIceTower woTower = gameEndState.World.GetTerrainObject(wloc) as WOIceTower;
					Assert.Test(woTower != null);
					if (woTower == null || !woTower.IsSatiated())
					{
						return numGoalsCompleted;
					}
					break;
				case GoalType.DefeatMiniboss:
					// Uses the same packed-cell decoding as the tower goal. The goal is met only
					// if a fort is found there and it reports IsDefeated.
					WorldLoc wloc2 = new WorldLoc(goal.Value % game.World.YSize, goal.Value / game.World.YSize);
				    WOIceFort woFort = gameEndState.World.GetTerrainObject(wloc2) as WOIceFort;
					Assert.Test(woFort != null);
					if (woFort == null || !woFort.IsDefeated)
					{
						return numGoalsCompleted;
					}
					break;
				default:
					break;
			}
			numGoalsCompleted += 1;
		}
		
		return numGoalsCompleted;
	}

	public Score GetScore (PrinceDescription prince)
	{
		// Returns the stored score for the prince, or a new default Score (PrinceID Invalid, all
		// values zero) that is not added to Scores, so changes to it are not kept.
		foreach (Score score in Scores)
		{
			if (score.PrinceID == prince.PrinceID)
			{
				return score;
			}
		}

		return new Score();
	}

	public Score GetScore (string princeID)
	{
		// Same lookup by ID string; if a prince has more than one entry, the first match wins.
		foreach (Score score in Scores)
		{
			if (score.PrinceID == princeID)
			{
				return score;
			}
		}
		
		return new Score();
	}
	
	// Update everything that changes after a join/leave
	public void UpdateFromGame (Game game)
	{
		// Rebuilds Princes from game.Players. Active humans are listed with their PrinceID and
		// counted as mentors when IsMentor is set. Inactive slots with a pending invitation are
		// listed with the invitation string in place of a prince ID, so NumOpenSlots treats them
		// as taken. Scores is emptied before game.UpdateScoresToDescription is called.
		NumPrinceMentors = 0;
		Princes = new List<PrinceToPlayer>();
		
		Scores = new List<Score>();
		foreach (Player player in game.Players)
		{
			if (!player.IsActiveHuman)
			{
                if (String.IsNullOrEmpty(player.Invitation)) continue;
                
                PrinceToPlayer inProgressPrinceToPlayer = new PrinceToPlayer();
                inProgressPrinceToPlayer.PrinceID = player.Invitation;
                inProgressPrinceToPlayer.PlayerIndex = player.PlayerIndex;
                Princes.Add(inProgressPrinceToPlayer);
			}
			else
			{
				PrinceToPlayer principle = new PrinceToPlayer();
				principle.PrinceID = player.PrinceID;
				principle.PlayerIndex = player.PlayerIndex;

				Princes.Add(principle);
				
				if (player.IsMentor)
				{
					NumPrinceMentors++;
				}
			}
		}
		
		game.UpdateScoresToDescription();
	}

	// Save the descriptor and associated game as needed
    private void InternalSaveToDB (object lockObject, Game game, DatabaseObject obj, Action<bool> completed)
    {
        // A null lockObject is replaced with a new object so the lock statement has an object to
        // lock on. The in-memory update and the copy into obj run inside the lock, while obj.Save
        // runs outside it.
        if (lockObject == null)
        {
            lockObject = new object();
        }

        lock (lockObject)
        {
			// Set the changed info first
			UpdateFromGame(game);
			CopyToDatabaseObject(obj);
        }
        
        // Slow step - post via webservice - moved to before game save for safety 8-FEB-2012
        obj.Save();
        
        // If this game save is in a timer or other thread, then the save call above doesn't complete before the completed call, and the server can end a game before data is fully saved.
        // Timer thread reference #1
        completed(true);
    }
	
    // Save the descriptor and associated game as needed
    public void SaveToDB (object lockObject, Game game, ServerMessageDaemon server, bool isGameClosedSave, Action<bool> completed)
    {
        // Not using anymore, moved to bridge
        completed(false);
    }

    public void CopyToDatabaseObject (DatabaseObject obj)
    {
        // Writes every persisted field into obj under the keys the database constructor reads. It
        // also writes derived keys that constructor never reads: MaxHumanPlayers, IsFull,
        // IsGameOver and Level. MapShortDesc must be non-null. Each array is built fresh and set
        // under its key.
        obj.Set("PopSeg", PopulationSegment ?? string.Empty);
        obj.Set("Version", (int) Version);
        obj.Set("MaxHumanPlayers", MapShortDesc.NumJoinablePlayers);
        obj.Set("GameLength", GameLength.ToString());
        obj.Set("MapKey", MapShortDesc.Key ?? string.Empty);

        // IsFull goes through NumOpenSlots, so every save runs its slot assertion.
        obj.Set("IsFull", NumOpenSlots == 0);
        obj.Set("IsGameOver", GameOverTime != DateTime.MinValue);
        obj.Set("Seed", Seed);
        obj.Set("StartTime", StartTime);
		obj.Set("MatchingTime", MatchingTime);
        obj.Set("GameOverTime", GameOverTime);
        obj.Set("LastMoveTime", LastMoveTime);
        obj.Set("LockTime", LockTime);
        obj.Set("IsLockedToMatching", IsLockedToMatching);
        obj.Set("CloseToVictory", CloseToVictory);
        obj.Set("LastMovePlayer", LastMovePlayer);
        obj.Set("IsPrivateGame", (GameDescFlags & GameDescFlags.IsPrivate) == GameDescFlags.IsPrivate);
        obj.Set("IsCopiedGame", (GameDescFlags & GameDescFlags.IsCopiedGame) == GameDescFlags.IsCopiedGame);
        obj.Set("Level", Level);
        obj.Set("Won", Won);
        obj.Set("IsDeveloper", true);
        obj.Set("ObserverUrl", ObserverUrl ?? string.Empty);
        obj.Set("NumPrinceMentors", NumPrinceMentors);
		
        DatabaseArray obsArray = new DatabaseArray();
        foreach (PrinceToPlayer princeToPlayer in Princes)
        {
            Assert.Test(princeToPlayer != null, "null prince");
            
            DatabaseObject pObj = new DatabaseObject();
            pObj.Set("PrinceID", princeToPlayer.PrinceID);
	        pObj.Set("PlayerIndex", princeToPlayer.PlayerIndex);
            obsArray.Add(pObj);
        }
        obj.Set("Princes", obsArray);

		DatabaseArray scoreArray = new DatabaseArray();
		foreach (Score score in Scores)
		{
			DatabaseObject sObj = new DatabaseObject();
			sObj.Set("PrinceID", score.PrinceID);
			sObj.Set("GoldInBank", score.GoldInBank);
			sObj.Set("GoldMeasureTime", score.GoldMeasureTime);
			sObj.Set("IncomePerDay", score.IncomePerDay);
			scoreArray.Add(sObj);
		}
		obj.Set("Scores", scoreArray);
		
		DatabaseArray prodArray = new DatabaseArray();
		foreach (PrinceProduction production in Production)
		{
			DatabaseObject pObj = new DatabaseObject();
			pObj.Set("PrinceID", production.PrinceID);
			DatabaseArray listArray = new DatabaseArray();
			foreach (string good in production.GoodsProduced)
			{
				listArray.Add(good);
			}
			pObj.Set("Goods", listArray);
			prodArray.Add(pObj);
		}
		obj.Set("Production", prodArray);
		
		obj.Set("FinalScore", FinalScore);
		
		obj.Set("TimeBasedXP", TimeBasedXP);
		obj.Set("XPForWinning", XPForWinning);
		
		DatabaseArray goalArray = new DatabaseArray();
		foreach (Goal goal in Goals)
		{
			DatabaseObject goalObj = new DatabaseObject();
			goal.CopyToDatabaseObject(goalObj);
			goalArray.Add(goalObj);
		}
		obj.Set("Goals", goalArray);
		
		DatabaseArray rewardArray = new DatabaseArray();
		foreach (PrinceReward reward in Rewards)
		{
			DatabaseObject rewardObj = new DatabaseObject();
			rewardObj.Set("PrinceID", reward.PrinceID);
			rewardObj.Set("XP", reward.TotalXPRewarded);
			rewardObj.Set("Stars", reward.NumStarsRewarded);
			rewardObj.Set("RewardKey", reward.RewardKey);
			DatabaseArray lootArray = new DatabaseArray();
			foreach (string loot in reward.LootAwarded)
			{
				lootArray.Add(loot);
			}
			rewardObj.Set("Loot", lootArray);
			rewardArray.Add(rewardObj);
		}
		obj.Set("Rewards", rewardArray);
		
		// GameEndState is written only when present; a null value removes nothing already in obj.
		if (GameEndState != null)
		{
			obj.Set("GameEndState", GameEndState);
		}

		// The map is saved as a nested object, and when reading back the database constructor
		// prefers this object over MapKey.
		DatabaseObject mapShortDescObj = new DatabaseObject();
		obj.Set("MapShortDesc", mapShortDescObj);
		MapShortDesc.SaveToDB(mapShortDescObj);
    }

	public static DateTime GenerateMatchingTime ()
    {
		// Returns a time far in the future: 1 January 3000 plus a random fraction of a 364-hour
		// span (TimeSpan(364, 0, 0) is hours, minutes, seconds), which reaches at most about 15
		// days into that year. The Random is seeded from the low 32 bits of the current tick
		// count.
		System.Random random = new System.Random((int)DateTime.UtcNow.Ticks);
        
        DateTime startTime = new DateTime(3000, 1, 1);
        
        double fraction = random.NextDouble();
        long newTicks = (long) (fraction * (new TimeSpan(364, 0, 0)).Ticks);
        startTime += new TimeSpan(newTicks);
        
        return startTime;
    }

	public void Save (Serializer serializer, LanleVo.Simulation.Config.SaveType saveType)
	{
		// Writes the layout the serializer constructor reads for the newest SaveVersion, so any
		// field added here must be read at the same position there. A count precedes every list,
		// and times go out as ticks. saveType is passed only to MapShortDesc.Save.
		MapShortDesc.Save(serializer, saveType);

	    serializer.Add(GameID);
	    serializer.Add(PopulationSegment);

	    serializer.Add((int) Version);
	    serializer.Add(Seed);

	    serializer.Add(GameLength.ToString());

	    serializer.Add(StartTime.Ticks);
	    serializer.Add(MatchingTime.Ticks);
	    serializer.Add(GameOverTime.Ticks);
	    serializer.Add(LastMoveTime.Ticks);
	    serializer.Add(LockTime.Ticks);
		serializer.Add(IsLockedToMatching);
	    serializer.Add(CloseToVictory);
	    serializer.Add(LastMovePlayer);

	    serializer.Add((int) GameDescFlags);

	    serializer.Add(Won);

	    serializer.Add(ObserverUrl);
	    serializer.Add(NumPrinceMentors);
		
		serializer.Add(Princes.Count);
		foreach (PrinceToPlayer princeToPlayer in Princes)
	    {
	        serializer.Add(princeToPlayer.PrinceID);
	        serializer.Add(princeToPlayer.PlayerIndex);
	    }

		serializer.Add(Scores.Count);
		foreach (Score score in Scores)
		{
			serializer.Add(score.PrinceID);
			serializer.Add(score.GoldInBank);
			serializer.Add(score.GoldMeasureTime.Ticks);
			serializer.Add(score.IncomePerDay);
		}
		
		serializer.Add(Production.Count);
		foreach (PrinceProduction production in Production)
		{
			serializer.Add(production.PrinceID);
			serializer.Add(production.GoodsProduced.Count);
			foreach (string good in production.GoodsProduced)
			{
				serializer.Add(good);
			}
		}

		serializer.Add(FinalScore);
		
		serializer.Add(TimeBasedXP);
		serializer.Add(XPForWinning);
		
		serializer.Add(Goals.Count);
		foreach (Goal goal in Goals)
		{
			goal.Save(serializer);
		}

		serializer.Add(Rewards.Count);
		foreach (PrinceReward reward in Rewards)
		{
			serializer.Add(reward.PrinceID);
			serializer.Add(reward.TotalXPRewarded);
			serializer.Add(reward.NumStarsRewarded);
			serializer.Add(reward.RewardKey);
			serializer.Add(reward.LootAwarded.Count);
			foreach (string loot in reward.LootAwarded)
			{
				serializer.Add(loot);
			}
		}
	}
	
	public bool CheckIsLockedToMatching (DateTime minLastMoveTimeToStayUnlocked)
	{
		// Returns true when the game is to be kept out of matching. The reasons are: no map
		// description; no move since the cutoff; or, for a started game, old rules, only mentors
		// joined, 10 or more days running, or a start before Constants.BackCompatEnd. Checks run
		// in order and the first match returns. An unstarted game with no moves passes every time
		// check.
		if (MapShortDesc == null)
		{
			return true; // Old game type (bosses vs. maps)
		}

		// A MinValue LastMoveTime means no move yet and skips the idle check. For example, with
		// the cutoff at the current time minus 3 days, a last move 4 days ago locks the game.
		if (LastMoveTime != DateTime.MinValue)
		{
			if (LastMoveTime < minLastMoveTimeToStayUnlocked)
			{
				return true; // No move for too long
			}
		}
		
		if (StartTime != DateTime.MinValue)
		{
			if (Version <= RulesVersion.rules_673)
			{
				return true; // Older than alpha/beta
			}
			
			// Princes includes pending invitations recorded by UpdateFromGame, so an invitation
			// also counts toward passing this check.
			if (Princes.Count <= NumPrinceMentors)
			{
				return true; // Only mentors joined
			}

			if (DateTime.UtcNow.Subtract(StartTime).TotalDays >= 10)
			{
				return true; // Running too long to be unlocked
			}
			
			if (StartTime < Constants.BackCompatEnd)
			{
				return true; // Before the back compat cutoff.
			}
		}

		// OK to leave unlocked and put this game into matching now...
		return false;
	}
	
	public void HackFixes ()
	{
		// When GameID equals this one stored ID, the map's short description is switched to an
		// untimed game through HackSetToNotTimedGame; every other game is left unchanged. Both
		// loading constructors call this last, and MapShortDesc is dereferenced only for that one
		// ID.
		if (GameID == "Pub_ac9e3a11-2265-4341-9b14-22903e4e35e5") // This game can't last its timer, so remove the timer
		{
			MapShortDesc.HackSetToNotTimedGame();
		}
	}
	
	/// <summary>
	/// Last known gold snapshot for one prince: the gold in bank at GoldMeasureTime, plus
	/// IncomePerDay earned for each full cycle since then.
	/// </summary>
	public class Score
	{
	    public string PrinceID;
		public int IncomePerDay;
	    public int GoldInBank;
	    public DateTime GoldMeasureTime;
		
		public int CycleDuration;
		
		public Score ()
		{
			// These defaults mark a score that was not found; GetScore returns one of them for an
			// unknown prince.
			PrinceID = "Invalid";
			IncomePerDay = 0;
			GoldInBank = 0;
			GoldMeasureTime = DateTime.MinValue;
			CycleDuration = 0;
		}
		
		public int GetCurrentGold (DateTime fromWhen, int cycleDuration)
		{
			// Adds whole cycles only. Ticks are 100 ns, so dividing by 10000 gives milliseconds,
			// the same unit as cycleDuration. For example, 100 in bank, income 20, a 60000 ms
			// cycle and 150000 ms elapsed add 2 x 20, giving 140. A zero cycle, a partial cycle or
			// a fromWhen before the measurement returns the bank unchanged.
			int currentGold = GoldInBank;
			long elapsedMs = (fromWhen.Ticks - GoldMeasureTime.Ticks) / 10000;
			if (cycleDuration > 0 && elapsedMs >= cycleDuration)
			{
				currentGold += IncomePerDay * (int)(elapsedMs / cycleDuration);
			}
			return currentGold;
		}
	}

	/// <summary>
	/// Stored summary of one reward, copied from an XPReward by SaveRewardsForPrince; the XP
	/// breakdown fields are not kept.
	/// </summary>
	public class PrinceReward
	{
		public string PrinceID;
		public int TotalXPRewarded;
		public int NumStarsRewarded;
        public int RewardKey;
		public List<string> LootAwarded;
	}
	
	public class PrinceProduction
	{
		public string PrinceID;
		public List<string> GoodsProduced;
	}
	
	/// <summary>
	/// One star condition. The meaning of Value depends on Type: a gold total for GroupIncome,
	/// minutes for TimeBeatBoss, and a packed map cell for SatisfyTower and DefeatMiniboss.
	/// </summary>
	public class Goal
	{
		public GoalType Type;
		public int Value;
		
		public Goal ()
		{
			Type = GoalType.Victory;
			Value = 0;
		}
		
		public Goal (MapGoalDesc goalDesc)
		{
			// Percentile kinds are turned into their absolute forms using the map's Value2, so
			// goals built here never hold a percentile type. Every other kind keeps Value.
			Type = goalDesc.GoalType;
			Value = goalDesc.Value;

			if (Type == GoalType.GroupIncomePercentile)
			{
				Type = GoalType.GroupIncome;
				Value = goalDesc.Value2;
			}
			else if (Type == GoalType.TimeBeatBossPercentile)
			{
				Type = GoalType.TimeBeatBoss;
				Value = goalDesc.Value2;
			}
		}

		public void Save (Serializer serializer)
		{
			// Type is written by name, so renaming a GoalType member breaks the loading of goals
			// saved under the old name.
			serializer.Add(Type.ToString());
			serializer.Add(Value);
		}
		
		public void Load (Serializer serializer)
		{
			// Enum.Parse throws if the saved name is no longer a GoalType member.
			Type = (GoalType)Enum.Parse(typeof(GoalType), serializer.GetString());
			Value = serializer.GetInt();

			// These are not actually used, but need to move along
			if (serializer.SaveVersion < SaveVersion.LootInGoals && serializer.SaveVersion >= SaveVersion.MapGoalDescAddedToGoal)
			{
				MapGoalDesc mapGoalDesc = new MapGoalDesc();
				mapGoalDesc.Load(serializer);
			}
		}

		public void CopyToDatabaseObject (DatabaseObject obj)
		{
			obj.Set("Type", Type.ToString());
			obj.Set("Value", Value);
		}
		
		public void CopyFromDatabaseObject (DatabaseObject obj)
		{
			// A missing Type key passes an empty string to Enum.Parse, which throws
			// ArgumentException.
			string typeStr = obj.Contains("Type") ? obj.GetString("Type") : string.Empty;
			Type = (GoalType)Enum.Parse(typeof(GoalType), typeStr);
			Value = obj.Contains("Value") ? obj.GetInt("Value") : 0;
		}

		public void GetMouseoverStrings (bool useShortVersion, out string caption, out string body)
		{
			// Fills the caption and body text for the goal; useShortVersion affects only the
			// duration format for TimeBeatBoss. Any type without a case throws
			// ArgumentOutOfRangeException.
			switch (Type)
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
					TimeSpan beatBossTime = TimeSpan.FromMinutes(Value);
                    body = string.Format("Defeat the Fortress in less than {0}", HelperFunctions.ShowDuration(beatBossTime, useShortVersion));
					break;
				case GoalType.TimeBeatBossPercentile:
					caption = "Time to Victory";
                    body = string.Format("Defeat the Fortress fast enough to be in the {0}th percentile of groups.", Value);
					break;
				case GoalType.SatisfyTower:
					caption = "Deliver Good to Tower";
                    body = string.Format("Deliver the correct Good to this tower.");
					break;
				case GoalType.DefeatMiniboss:
					caption = "Defeat ghost";
                    body = string.Format("Defeat this spirit.");
					break;
				case GoalType.GroupDailyGoal:
					caption = "This is the goal!";
                    body = string.Format("This is what you want to do here.");
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}
	
	/// <summary>
	/// Links a prince to its player slot. UpdateFromGame may store a pending invitation string in
	/// PrinceID.
	/// </summary>
	public class PrinceToPlayer
	{
		public string PrinceID;
		public int PlayerIndex;
	}
}
