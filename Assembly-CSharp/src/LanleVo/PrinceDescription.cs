/*
 * Holds one player's prince record: its identity, title, the game it is currently in, a gold
 * snapshot for that game, XP and level, skill points, stars per map, a history of games it has
 * been rewarded for, and the resources it holds in the current game. A record is built from a
 * BigDB "Princes" object, from a binary Serializer stream, or fresh for a new or standalone
 * prince. When it is built from a database object, the private setters of the backed properties
 * write each changed value straight into that object. The static helpers therefore share one
 * pattern: load the object, wrap it, change it through methods, save it with optimistic locking,
 * and repeat the whole operation when the save reports StaleData. Save(Serializer) and the
 * Serializer constructor must keep the same field order.
 */
using System;
using System.Collections.Generic;
using LanleVo.Simulation;
using PlayerIOClient;
using UnityEngine;

public class PrinceDescription
{
	/// <summary>
	/// Stored level. Outside the constructors it changes only in DoLevelUp and UpdateFromGame.
	/// GetLevel does not read it; that method derives a level from Xp instead.
	/// </summary>
	private int _level;
	private int _skillPointsGranted;

	/// <summary>
	/// Backing database object. It stays null for instances made by the private or Serializer
	/// constructors, and then the setters only update fields. CreateNew attaches it after
	/// construction.
	/// </summary>
	private DatabaseObject _dbObj;

	private string _gameID;

	private int _xp;

	private int _incomePerDay;

	private int _goldInGame;

	private int _cycleDuration;

	private int _inventorySlots;

	private DateTime _goldMeasureTime;

	private DateTime _joinedGame;

	/// <summary>
	/// Each constructor creates this list once. Callers add and remove entries through GameHistory
	/// but never replace the list itself.
	/// </summary>
	private readonly List<GameDetails> _gameHistory;

	private int _maxIncome;

	private int _maxGroupIncome;

	private bool _vaultOverflow;

	/// <summary>
	/// Snapshot of the prince's values for one game, taken by AddCurrentGameHistory when that
	/// game's XP is awarded. DateLeft is the time of that snapshot. Production is not part of the
	/// Serializer format, so it comes back empty after a binary round trip.
	/// </summary>
	public class GameDetails
	{
		public string GameId;
		public int IncomePerDay;
		public int GoldInGame;
		public int CycleDuration;
		public DateTime GoldMeasureTime;
		public DateTime JoinTime;
		public DateTime DateLeft;
		public List<string> Production;
	}

	#region Constructors
	/// <summary>
	/// Builds a fresh prince with no database object, so the property setters below only assign
	/// fields. The title is picked from the table by prince index.
	/// </summary>
	private PrinceDescription(string playerId, string princeId, int princeIndex, bool isMentorPrince, bool isEditorPrince)
	{
		List<string> princeTitles = new List<string>()
		{
			"Prince",
			"Princess",
			"Baron",
			"Sultan",
			"Lord",
			"Emir",
			"Raja",
			"Duke",
			"Duchess",
			"Sultan",
			"Sir",
		};

		PlayerID = playerId;

		IsMentorPrince = isMentorPrince;
		IsEditorPrince = isEditorPrince;
		PrinceID = princeId;

		PrinceIndex = princeIndex;

		PlayerAKA = String.Empty;
		PrinceAKA = String.Empty;

		// Indices past the end of the table reuse the last title. For example, index 15 with 11
		// titles becomes titleIndex 10, which is "Sir".
		int titleIndex = princeIndex;
		if (titleIndex >= princeTitles.Count)
		{
			titleIndex = princeTitles.Count - 1;
		}
		PrinceTitle = princeTitles[titleIndex];

		GameID = String.Empty;
		IncomePerDay = 0;
		GoldInGame = 0;
		_level = 1;
		_skillPointsGranted = 1;
		CycleDuration = 0;
		GoldMeasureTime = DateTime.UtcNow;

		JoinedGame = DateTime.MinValue;

		MaxIncome = 0;
		MaxGroupIncome = 0;

		InventorySlots = StartingNonBasicInventorySlots;

		_gameHistory = new List<GameDetails>();

		StarsEarnedByMap = new Dictionary<string, int>();

		PrinceRecipeLevelInfo = new PrinceRecipeLevelInfo(this);

		ResourcesInGame = new List<string>();
	}

	/// <summary>
	/// _dbObj is assigned before any property, so every backed setter below copies its value back
	/// into obj. The fields start at C# defaults, so any value that differs from them is written
	/// back. Examples are String.Empty for GameID when the key is missing, or DateTime.UtcNow for
	/// GoldMeasureTime. A later save then stores these filled-in defaults.
	/// </summary>
	public PrinceDescription(DatabaseObject obj)
	{
		_dbObj = obj;

		PrinceID = obj.Key;
		PlayerID = obj.Contains("PlayerID") ? obj.GetString("PlayerID") : String.Empty;
		// When PrinceIndex is missing, the index is parsed from the third underscore-separated
		// part of the key; "a_b_4" gives 4. A key with fewer than three parts throws
		// IndexOutOfRangeException.
		PrinceIndex = obj.Contains("PrinceIndex") ? obj.GetInt("PrinceIndex") : Int32.Parse(PrinceID.Split('_')[2]);

		PrinceTitle = obj.Contains("Title") ? obj.GetString("Title") : String.Empty;
		PlayerAKA = obj.Contains("PlayerAKA") ? obj.GetString("PlayerAKA") : String.Empty;
		PrinceAKA = obj.Contains("PrinceAKA") ? obj.GetString("PrinceAKA") : String.Empty;

		GameID = obj.Contains("GameID") ? obj.GetString("GameID") : String.Empty;
		IncomePerDay = obj.Contains("IncomePerDay") ? obj.GetInt("IncomePerDay") : 0;
		GoldInGame = obj.Contains("GoldInGame") ? obj.GetInt("GoldInGame") : 0;
		CycleDuration = obj.Contains("CycleDuration") ? obj.GetInt("CycleDuration") : 0;
		GoldMeasureTime = obj.Contains("GoldMeasureTime") ? obj.GetDateTime("GoldMeasureTime") : DateTime.UtcNow;

		JoinedGame = obj.Contains("JoinedGame") ? obj.GetDateTime("JoinedGame") : DateTime.MinValue;

		MaxIncome = obj.Contains("MaxIncome") ? obj.GetInt("MaxIncome") : 0;
		MaxGroupIncome = obj.Contains("MaxGroupIncome") ? obj.GetInt("MaxGroupIncome") : 0;

		IsMentorPrince = obj.Contains("IsMentorPrince") && obj.GetBool("IsMentorPrince");
		IsEditorPrince = obj.Contains("IsEditorPrince") && obj.GetBool("IsEditorPrince");
		VaultOverflow = obj.Contains("VaultOverflow") && obj.GetBool("VaultOverflow");

		Xp = obj.Contains("XP") ? obj.GetInt("XP") : 0;
		// A stored level of 0 is treated as 1, the same as the default for a missing key.
		_level = obj.Contains("Level") ? obj.GetInt("Level") : 1;
		if (_level == 0)
		{
			_level = 1;
		}

		_skillPointsGranted = obj.Contains("SkillPointsGranted") ? obj.GetInt("SkillPointsGranted") : 1;

		InventorySlots = obj.Contains("InventorySlots") ? obj.GetInt("InventorySlots") : StartingNonBasicInventorySlots;

		// Each history entry's seven scalar fields are read without Contains checks. Only
		// Production is optional, and a missing Production gives an empty list.
		if (obj.Contains("GameHistory"))
		{
			DatabaseArray gameHistory = obj.GetArray("GameHistory");
			_gameHistory = new List<GameDetails>();
			for (int i = 0; i < gameHistory.Count; i++)
			{
				DatabaseObject gameObj = gameHistory.GetObject(i);

				List<string> production = new List<string>();

				if (gameObj.Contains("Production"))
				{
					DatabaseArray productionArray = gameObj.GetArray("Production");
					for (int idx = 0; idx < productionArray.Count; idx++)
					{
						production.Add(productionArray.GetString(idx));
					}
				}

				GameDetails details = new GameDetails()
				{
					GameId = gameObj.GetString("GameID"),
					IncomePerDay = gameObj.GetInt("IncomePerDay"),
					GoldInGame = gameObj.GetInt("GoldInGame"),
					CycleDuration = gameObj.GetInt("CycleDuration"),
					GoldMeasureTime = gameObj.GetDateTime("GoldMeasureTime"),
					DateLeft = gameObj.GetDateTime("DateLeft"),
					JoinTime = gameObj.GetDateTime("JoinTime"),
					Production = production,
				};

				_gameHistory.Add(details);
			}
		}
		else
		{
			_gameHistory = new List<GameDetails>();
		}

		StarsEarnedByMap = new Dictionary<string, int>();
		if (obj.Contains("StarsEarned"))
		{
			DatabaseObject starsObj = obj.GetObject("StarsEarned");
			// Each value is unboxed directly to int, so every stored star count must be an int
			// entry.
			foreach (KeyValuePair<string, object> details in starsObj)
			{
				StarsEarnedByMap[details.Key] = (int)details.Value;
			}
		}

		// The recipe info is given the same database object and a reference to this prince.
		PrinceRecipeLevelInfo = new PrinceRecipeLevelInfo(obj, this);

		if (!obj.Contains("ResourcesInGame"))
		{
			ResourcesInGame = new List<string>();
		}
		else
		{
			DatabaseArray resourcesArray = obj.GetArray("ResourcesInGame");
			ResourcesInGame = new List<string>(resourcesArray.Count);
			for (int index = 0; index < resourcesArray.Count; index++)
			{
				ResourcesInGame.Add(resourcesArray.GetString(index));
			}
		}
		
	}

	/// <summary>
	/// Reads fields in the exact order Save writes them. A field added later is read only when the
	/// stream's SaveVersion is at or past the version that introduced it; otherwise it gets a
	/// default. Streams older than AddXpAndLevelToPrinceDesc leave both Xp and _level at 0.
	/// </summary>
	public PrinceDescription(Serializer serializer)
	{
		PlayerID = serializer.GetString();
		PrinceID = serializer.GetString();
		PrinceIndex = serializer.GetInt();
		PrinceTitle = serializer.GetString();
		GameID = serializer.GetString();
		PlayerAKA = serializer.GetString();
		PrinceAKA = serializer.GetString();
		IncomePerDay = serializer.GetInt();
		GoldInGame = serializer.GetInt();
		CycleDuration = serializer.GetInt();
		// DateTimes travel as tick counts and are rebuilt with Kind set to Utc.
		GoldMeasureTime = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
		JoinedGame = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
		MaxIncome = serializer.GetInt();
		MaxGroupIncome = serializer.GetInt();
		if (serializer.SaveVersion >= SaveVersion.AddXpAndLevelToPrinceDesc)
		{
			Xp = serializer.GetInt();
			_level = serializer.GetInt();
		}
		else
		{
			Xp = 0;
			_level = 0;
		}

		if (serializer.SaveVersion >= SaveVersion.SkillPointsConfig)
		{
			_skillPointsGranted = serializer.GetInt();
		}
		else
		{
			_skillPointsGranted = 1;
		}
		// InventorySlots is read with no version check, so it sits at a fixed position in every
		// stream this constructor accepts.
		InventorySlots = serializer.GetInt();

		if (serializer.SaveVersion >= SaveVersion.AddedIsMentorPrinceToPrinceDesc)
		{
			IsMentorPrince = serializer.GetBoolean();
		}
		else
		{
			IsMentorPrince = false;
		}

		if (serializer.SaveVersion >= SaveVersion.AddedIsEditorPrinceToPrinceDesc)
		{
			IsEditorPrince = serializer.GetBoolean();
		}
		else
		{
			IsEditorPrince = false;
		}

		VaultOverflow = false;
		if (serializer.SaveVersion >= SaveVersion.VaultOverflowRules)
		{
			VaultOverflow = serializer.GetBoolean();
		}

		_gameHistory = new List<GameDetails>();
		// A count comes first, followed by that many entries. Production is not in the stream, so
		// each entry gets an empty list.
		for (int numGamesPlayed = serializer.GetInt(); numGamesPlayed > 0; numGamesPlayed--)
		{
			GameDetails details = new GameDetails()
			{
				GameId = serializer.GetString(),
				IncomePerDay = serializer.GetInt(),
				GoldInGame = serializer.GetInt(),
				CycleDuration = serializer.GetInt(),
				GoldMeasureTime = new DateTime(serializer.GetLong(), DateTimeKind.Utc),
				DateLeft = new DateTime(serializer.GetLong(), DateTimeKind.Utc),
				JoinTime = new DateTime(serializer.GetLong(), DateTimeKind.Utc),
				Production = new List<string>(),
			};

			_gameHistory.Add(details);
		}

		if (serializer.SaveVersion >= SaveVersion.StarsEarnedByMap)
		{
			int numStarsEarnedEntries = serializer.GetInt();
			StarsEarnedByMap = new Dictionary<string, int>(numStarsEarnedEntries);
			for (int index = 0; index < numStarsEarnedEntries; index++)
			{
				string key = serializer.GetString();
				int value = serializer.GetInt();
				StarsEarnedByMap[key] = value;
			}
		}
		else
		{
			StarsEarnedByMap = new Dictionary<string, int>();
		}

		// The recipe info reads its own part of the stream here, between stars and resources,
		// matching the order in Save.
		PrinceRecipeLevelInfo = new PrinceRecipeLevelInfo(serializer, this);

		if (serializer.SaveVersion < SaveVersion.AddedMarketItemMgr)
		{
			ResourcesInGame = new List<string>();
		}
		else
		{
			int count = serializer.GetInt();
			ResourcesInGame = new List<string>(count);
			for (int index = 0; index < count; index++)
			{
				ResourcesInGame.Add(serializer.GetString());
			}
		}
	}

	#endregion

	#region Data Members

	/// <summary>
	/// Non-basic inventory slots start at 3. AddSlots caps them at 12, and ResetSlots returns them
	/// to 3.
	/// </summary>
	public const int StartingNonBasicInventorySlots = 3;
	public const int MaxNonBasicInventorySlots = 12;

	// Stuff the DB needs to know
	public string PlayerID { get; private set; } // The PlayerIO UID of this player.
	public string PrinceID { get; private set; } // The BigDB key of this prince
	public int PrinceIndex { get; private set; } // Which prince number this is for this player.
	public string PrinceTitle { get; private set; } // The prince title, prepended to their name in an LD game

	public string PrinceAKA { get; private set; } // Custom name a player can give a prince in the minigame
	public string PlayerAKA { get; private set; } // Custom name a player can give himself in the minigame

	/// <summary>
	/// The backed properties from here on share one pattern. The setter does nothing if the value
	/// is unchanged. Otherwise it updates the field and, when a database object is attached, sets
	/// the matching key so the next save persists it.
	/// </summary>
	public string GameID
	{
		get
		{
			return _gameID;
		}
		private set 
		{
			if (_gameID != value) 
			{
				_gameID = value;
				if (_dbObj != null)
				{
					_dbObj.Set("GameID", _gameID);
				}
			}
		}
	}

	public int Xp
	{
		get
		{
			return _xp;
		}

		private set 
		{
			if (_xp != value) 
			{
				_xp = value;
				if (_dbObj != null)
				{
					_dbObj.Set("XP", _xp);
				}
			}
		}
	}

	public int IncomePerDay
	{
		get
		{
			return _incomePerDay;
		}

		private set 
		{
			if (_incomePerDay != value) 
			{
				_incomePerDay = value;
				if (_dbObj != null)
				{
					_dbObj.Set("IncomePerDay", _incomePerDay);
				}
			}
		}
	}

	public int GoldInGame
	{
		get
		{
			return _goldInGame;
		}

		private set 
		{
			if (_goldInGame != value) 
			{
				_goldInGame = value;
				if (_dbObj != null)
				{
					_dbObj.Set("GoldInGame", _goldInGame);
				}
			}
		}
	}

	public int CycleDuration
	{
		get
		{
			return _cycleDuration;
		}

		private set 
		{
			if (_cycleDuration != value) 
			{
				_cycleDuration = value;
				if (_dbObj != null)
				{
					_dbObj.Set("CycleDuration", _cycleDuration);
				}
			}
		}
	}

	public int InventorySlots
	{
		get
		{
			return _inventorySlots;
		}

		private set 
		{
			if (_inventorySlots != value) 
			{
				_inventorySlots = value;
				if (_dbObj != null)
				{
					_dbObj.Set("InventorySlots", _inventorySlots);
				}
			}
		}
	}

	public DateTime GoldMeasureTime
	{
		get
		{
			return _goldMeasureTime;
		}

		private set 
		{
			if (_goldMeasureTime != value) 
			{
				_goldMeasureTime = value;
				if (_dbObj != null)
				{
					_dbObj.Set("GoldMeasureTime", _goldMeasureTime);
				}
			}
		}
	}

	public DateTime JoinedGame
	{
		get
		{
			return _joinedGame;
		}

		private set 
		{
			if (_joinedGame != value) 
			{
				_joinedGame = value;
				if (_dbObj != null)
				{
					_dbObj.Set("JoinedGame", _joinedGame);
				}
			}
		}
	}

	/// <summary>
	/// Returns the live list, so changes made by a caller alter this prince's history directly. The
	/// database copy is refreshed only when CopyHistoryToDBObj runs.
	/// </summary>
	public List<GameDetails> GameHistory
	{
		get
		{
			return _gameHistory;
		}
	}

	public int MaxIncome
	{
		get
		{
			return _maxIncome;
		}
		private set
		{
			if (_maxIncome != value)
			{
				_maxIncome = value;
				if (_dbObj != null)
				{
					_dbObj.Set("MaxIncome", _maxIncome);
				}
			}
		}
	}

	public int MaxGroupIncome
	{
		get
		{
			return _maxGroupIncome;
		}
		private set
		{
			if (_maxGroupIncome != value)
			{
				_maxGroupIncome = value;
				if (_dbObj != null)
				{
					_dbObj.Set("MaxGroupIncome", _maxGroupIncome);
				}
			}
		}
	}

	/// <summary>
	/// Unlike most backed properties, this setter is public. It still writes through only when a
	/// database object is attached.
	/// </summary>
	public bool VaultOverflow
	{
		get
		{
			return _vaultOverflow;
		}
		set
		{
			if (_vaultOverflow != value)
			{
				_vaultOverflow = value;
				if (_dbObj != null)
				{
					_dbObj.Set("VaultOverflow", _vaultOverflow);
				}
			}
		}
	}

	/// <summary>
	/// Public setter. It is used to grant points from XP and can also lower the count;
	/// SetSkillPointsForPrince, for example, can lower it.
	/// </summary>
	public int SkillPointsGranted
	{
		get
		{
			return _skillPointsGranted;
		}
		set
		{
			if (_skillPointsGranted != value)
			{
				_skillPointsGranted = value;
				if (_dbObj != null)
				{
					_dbObj.Set("SkillPointsGranted", _skillPointsGranted);
				}
			}
		}
	}
	/// <summary>
	/// IsMentorPrince and IsEditorPrince have no write-through. They reach the database only
	/// through SaveToDB.
	/// </summary>
	public bool IsMentorPrince { get; private set; }
	public bool IsEditorPrince { get; private set; }
	/// <summary>
	/// Maps a map key to the best star count earned on it. It reaches the database as a nested
	/// object via CopyStarsEarnedByMapToDBObj.
	/// </summary>
	public Dictionary<string, int> StarsEarnedByMap { get; private set; }
	public PrinceRecipeLevelInfo PrinceRecipeLevelInfo { get; private set; }
	public List<string> ResourcesInGame { get; private set; }
	
	#endregion

	#region Level Up Functions

	/// <summary>
	/// Works only from Xp. It asks config for the level that matches the current Xp. It returns
	/// false when the Leveling table has no entry after that level; otherwise it returns whether Xp
	/// has reached that next entry.
	/// </summary>
	private bool CheckForLevelingUp(Config config)
	{
		int currentLevel = config.GetLevelFromXp(Xp);
		if (config.Leveling.Length <= currentLevel + 1)
			return false;
		return (Xp >= config.Leveling[currentLevel + 1]);
	}

	/// <summary>
	/// Sets only the _level field. Nothing is written to the database object here.
	/// </summary>
	private void DoLevelUp(Config config)
	{
		if (CheckForLevelingUp(config))
		{
			_level = config.GetLevelFromXp(Xp);
		}
	}

	#endregion

	#region Level Query Functions

	/// <summary>
	/// plusXp lets a caller preview the level after a gain without changing Xp. The result comes
	/// from Xp, not from _level.
	/// </summary>
	public int GetLevel(Config config, int plusXp = 0)
	{
		return config.GetLevelFromXp(Xp + plusXp);
	}

	/// <summary>
	/// Granted minus spent. For example, 5 granted and 3 spent leaves 2; the result goes negative
	/// if spending exceeds the grant.
	/// </summary>
	public int SkillPointsAvailable(Config config)
	{
		int skillPointsGranted = SkillPointsGranted;
		int skillPointsSpent = PrinceRecipeLevelInfo.GetSpentSkillPoints();
		return skillPointsGranted - skillPointsSpent;
	}

	#endregion
	#region Static Access

	/// <summary>
	/// The prince is built in memory first, while _dbObj is still null, so no write-through happens
	/// yet. LoadOrCreate then supplies the object, which is attached and filled by SaveToDB before
	/// saving. On success completed receives the prince and an empty string; on failure it receives
	/// null and the error text. There is no StaleData retry here.
	/// </summary>
	public static void CreateNew(BigDB bigDB, string playerId,
									string princeId, int princeIndex, bool isMentorPrince, bool isEditorPrince,
									Action<PrinceDescription, string> completed)
	{
		PrinceDescription princeDesc = new PrinceDescription(playerId, princeId, princeIndex, isMentorPrince, isEditorPrince);

		bigDB.LoadOrCreate("Princes", princeId, delegate(DatabaseObject obj)
		{
			princeDesc._dbObj = obj;
			princeDesc.SaveToDB(obj);
			obj.Save(true, delegate()
			{
				completed(princeDesc, String.Empty);
			},
			delegate(PlayerIOError error)
			{
				completed(null, error.ToString());
			});
		},
		delegate(PlayerIOError error)
		{
			completed(null, error.ToString());
		});
	}

	/// <summary>
	/// Returns a prince with no database object, so its setters only touch fields.
	/// </summary>
	public static PrinceDescription CreateForStandalone(string playerId, string princeId, int princeIndex, bool isMentorPrince, bool isEditorPrince)
	{
		return new PrinceDescription(playerId, princeId, princeIndex, isMentorPrince, isEditorPrince);
	}

	/// <summary>
	/// Copies the whole record into obj. The alias names are written only when non-empty, so a
	/// stored alias already in obj is left alone when the in-memory one is empty.
	/// </summary>
	private void SaveToDB(DatabaseObject obj)
	{
		obj.Set("PlayerID", PlayerID);
		obj.Set("PrinceIndex", PrinceIndex);
		obj.Set("Title", PrinceTitle);
		obj.Set("GameID", (GameID == null) ? String.Empty : GameID); // PlayerIO doesn't allow null values in the DB.
		obj.Set("IncomePerDay", IncomePerDay);
		obj.Set("GoldInGame", GoldInGame);
		obj.Set("CycleDuration", CycleDuration);
		obj.Set("GoldMeasureTime", GoldMeasureTime);
		obj.Set("JoinedGame", JoinedGame);
		obj.Set("MaxIncome", MaxIncome);
		obj.Set("MaxGroupIncome", MaxGroupIncome);
		obj.Set("XP", Xp);
		obj.Set("Level", _level);
		obj.Set("SkillPointsGranted", _skillPointsGranted);
		obj.Set("IsMentorPrince", IsMentorPrince);
		obj.Set("IsEditorPrince", IsEditorPrince);
		obj.Set("VaultOverflow", VaultOverflow);
		CopyHistoryToDBObj(obj);

		if (!String.IsNullOrEmpty(PlayerAKA))
		{
			obj.Set("PlayerAKA", PlayerAKA);
		}
		if (!String.IsNullOrEmpty(PrinceAKA))
		{
			obj.Set("PrinceAKA", PrinceAKA);
		}

		CopyStarsEarnedByMapToDBObj(obj);

		PrinceRecipeLevelInfo.SaveToDB(obj);
	}

	/// <summary>
	/// Rebuilds the whole history array each time and replaces the key, so removals are reflected
	/// too. Each entry's Production is stored as a nested string array.
	/// </summary>
	private void CopyHistoryToDBObj(DatabaseObject obj)
	{
		DatabaseArray gameHistoryDBArray = new DatabaseArray();

		foreach (var gameDetails in GameHistory)
		{
			DatabaseObject gameObj = new DatabaseObject();
			gameObj.Set("GameID", gameDetails.GameId);
			gameObj.Set("IncomePerDay", gameDetails.IncomePerDay);
			gameObj.Set("GoldInGame", gameDetails.GoldInGame);
			gameObj.Set("CycleDuration", gameDetails.CycleDuration);
			gameObj.Set("GoldMeasureTime", gameDetails.GoldMeasureTime);
			gameObj.Set("DateLeft", gameDetails.DateLeft);
			gameObj.Set("JoinTime", gameDetails.JoinTime);
			
			DatabaseArray productionArray = new DatabaseArray();
			foreach (string goodProduced in gameDetails.Production)
			{
				productionArray.Add(goodProduced);
			}
			gameObj.Set("Production", productionArray);

			gameHistoryDBArray.Add(gameObj);
		}
		obj.Set("GameHistory", gameHistoryDBArray);
	}

	/// <summary>
	/// Returns without doing anything when obj is null, so the resource methods also work on
	/// princes held only in memory.
	/// </summary>
	private void CopyResourcesInGameToDBObj(DatabaseObject obj)
	{
		if (obj == null)
		{
			return;
		}
		DatabaseArray resourcesDBArray = new DatabaseArray();
		foreach (string resource in ResourcesInGame)
		{
			resourcesDBArray.Add(resource);
		}
		obj.Set("ResourcesInGame", resourcesDBArray);
	}

	/// <summary>
	/// Records the current per-game values as a new history entry with DateLeft set to now. A null
	/// production gives an empty goods list. Afterwards the full history array is rewritten into
	/// _dbObj.
	/// </summary>
	private void AddCurrentGameHistory(GameDescription.PrinceProduction production)
	{
		GameDetails details = new GameDetails()
		{
			GameId = GameID,
			IncomePerDay = IncomePerDay,
			GoldInGame = GoldInGame,
			CycleDuration = CycleDuration,
			GoldMeasureTime = GoldMeasureTime,
			DateLeft = DateTime.UtcNow,
			JoinTime = JoinedGame,
			Production = production == null ? new List<string>() : production.GoodsProduced,
		};

		GameHistory.Add(details);

		CopyHistoryToDBObj(_dbObj);
	}

	/// <summary>
	/// Removes only the first entry whose id matches. The history is rewritten to the database
	/// object whether or not anything was removed.
	/// </summary>
	private void RemoveGameHistoryForGameID(string gameID)
	{
		int currentHistoryIndex = GameHistory.FindIndex(details => details.GameId == gameID);
		if (currentHistoryIndex >= 0)
		{
			GameHistory.RemoveAt(currentHistoryIndex);
		}

		CopyHistoryToDBObj(_dbObj);
	}

	/// <summary>
	/// Writes the star map as a nested object keyed by map key, replacing the previous
	/// "StarsEarned" value.
	/// </summary>
	private void CopyStarsEarnedByMapToDBObj(DatabaseObject obj)
	{
		DatabaseObject dataObject = new DatabaseObject();
		foreach (KeyValuePair<string, int> entry in StarsEarnedByMap)
		{
			dataObject.Set(entry.Key, entry.Value);
		}
		obj.Set("StarsEarned", dataObject);
	}

	/// <summary>
	/// Writes every field with no version checks, in the order the Serializer constructor reads
	/// them. History entries are written without their Production list.
	/// </summary>
	public void Save(Serializer serializer)
	{
		serializer.Add(PlayerID);
		serializer.Add(PrinceID);
		serializer.Add(PrinceIndex);
		serializer.Add(PrinceTitle);
		serializer.Add(GameID);
		serializer.Add(PlayerAKA);
		serializer.Add(PrinceAKA);
		serializer.Add(IncomePerDay);
		serializer.Add(GoldInGame);
		serializer.Add(CycleDuration);
		serializer.Add(GoldMeasureTime.Ticks);
		serializer.Add(JoinedGame.Ticks);
		serializer.Add(MaxIncome);
		serializer.Add(MaxGroupIncome);
		serializer.Add(Xp);
		serializer.Add(_level);
		serializer.Add(_skillPointsGranted);
		serializer.Add(InventorySlots);
		serializer.Add(IsMentorPrince);
		serializer.Add(IsEditorPrince);
		serializer.Add(VaultOverflow);
		serializer.Add(GameHistory.Count);
		foreach (var gameDetails in GameHistory)
		{
			serializer.Add(gameDetails.GameId);
			serializer.Add(gameDetails.IncomePerDay);
			serializer.Add(gameDetails.GoldInGame);
			serializer.Add(gameDetails.CycleDuration);
			serializer.Add(gameDetails.GoldMeasureTime.Ticks);
			serializer.Add(gameDetails.DateLeft.Ticks);
			serializer.Add(gameDetails.JoinTime.Ticks);
		}

		serializer.Add(StarsEarnedByMap.Count);
		foreach (KeyValuePair<string, int> entry in StarsEarnedByMap)
		{
			serializer.Add(entry.Key);
			serializer.Add(entry.Value);
		}

		PrinceRecipeLevelInfo.Save(serializer);

		serializer.Add(ResourcesInGame.Count);
		foreach (string resource in ResourcesInGame)
		{
			serializer.Add(resource);
		}
	}

	/// <summary>
	/// Joins the title and the player's display name with one space, for example "Duke" followed by
	/// the name.
	/// </summary>
	public string GetDisplayName(PlayerDescription playerDescription)
	{
		return String.Format("{0} {1}", PrinceTitle, playerDescription.DisplayName);
	}

	/// <summary>
	/// Returns 0 for a map never played.
	/// </summary>
	public int StarsEarnedForMap(string mapKey)
	{
		int totalEarned = 0;
		if (StarsEarnedByMap.ContainsKey(mapKey))
		{
			totalEarned = StarsEarnedByMap[mapKey];
		}
		return totalEarned;
	}

	/// <summary>
	/// The reachable ceiling grows one star at a time. Fewer than 3 previous stars gives 3, exactly
	/// 3 gives 4, and 4 or more gives 5.
	/// </summary>
	public int MaxStarsForMap(string mapKey)
	{
		int previousStars = 0;
		if (StarsEarnedByMap.ContainsKey(mapKey))
		{
			previousStars = StarsEarnedByMap[mapKey];
		}

		int possibleStars = 3;
		if (previousStars >= 3)
		{
			possibleStars++;
		}

		if (previousStars >= 4)
		{
			possibleStars++;
		}

		return possibleStars;
	}

	/// <summary>
	/// Applies one game's rewards. First it asserts the game is not yet in history, then records it
	/// there; this happens before the rewards check, so the game is recorded even when rewards is
	/// null. Next it adds XP, keeps the better star count, and raises skill points.
	/// </summary>
	private void AddXpFromGame(Config config, GameDescription gameDesc, GameDescription.PrinceReward rewards)
	{
		Assert.Test(GameHistory.Find(g => g.GameId == gameDesc.GameID) == null, "GameHistory.Find(g => g.GameID == gameDesc.GameID) == null");
		// Finds this prince's production entry for the game. A null result becomes an empty goods
		// list in the history entry.
		AddCurrentGameHistory(gameDesc.Production.Find(prod => prod.PrinceID == PrinceID));
		Assert.Test(rewards != null, "rewards != null");
		if (rewards == null)
		{
			return;
		}

		int levelBefore = GetLevel(config);
		// The Xp setter also writes "XP" into the database object when one is attached.
		Xp += rewards.TotalXPRewarded;
		int levelAfter = GetLevel(config);

		int numPreviousStars = StarsEarnedByMap.ContainsKey(gameDesc.MapShortDesc.Key) ? StarsEarnedByMap[gameDesc.MapShortDesc.Key] : 0;
		// Stars are replaced only when strictly better. With 2 stored, earning 3 stores 3; with 3
		// stored, earning 2 keeps 3.
		if (rewards.NumStarsRewarded > numPreviousStars)
		{
			StarsEarnedByMap[gameDesc.MapShortDesc.Key] = rewards.NumStarsRewarded;

			if (_dbObj != null)
			{
				CopyStarsEarnedByMapToDBObj(_dbObj);
			}
		}

		// Points rise only when the level changed and config yields more than already granted. For
		// example, with 4 granted, config giving 5 and the level going from 3 to 4, the grant
		// becomes 5; with no level change it stays 4.
		int skillPointsFromXp = config.GetSkillPointsFromXp(Xp);
		if (skillPointsFromXp > SkillPointsGranted && levelBefore != levelAfter)
		{
			SkillPointsGranted = skillPointsFromXp;
		}
	}

	public void ResetSlots()
	{
		InventorySlots = StartingNonBasicInventorySlots;
	}

	/// <summary>
	/// Adds the slots, then clamps the result. For example, 10 + 5 = 15 is cut to 12. Both the
	/// interim and final values pass through the setter.
	/// </summary>
	public void AddSlots(int numSlots)
	{
		InventorySlots += numSlots;
		if (InventorySlots >= MaxNonBasicInventorySlots)
		{
			InventorySlots = MaxNonBasicInventorySlots;
		}
	}

	/// <summary>
	/// Projects gold forward in whole cycles only, treating CycleDuration as milliseconds. For
	/// example, GoldInGame 100, IncomePerDay 20, CycleDuration 60000 and 150000 ms elapsed gives 2
	/// cycles and 140 gold. A zero cycle, or a time less than one cycle after the measurement
	/// (including an earlier time), returns the stored gold.
	/// </summary>
	public int GetCurrentGold(DateTime fromWhen)
	{
		int gold = GoldInGame;
		long deltaMs = (long) (fromWhen - GoldMeasureTime).TotalMilliseconds;
		if ((deltaMs >= CycleDuration) && (CycleDuration > 0))
		{
			gold += IncomePerDay * (int) (deltaMs / CycleDuration);
		}
		return gold;
	}

	/// <summary>
	/// Does nothing unless the prince's current game is this game. It raises the stored level when
	/// the XP-derived level is higher, and writes "Level" directly because _level has no setter.
	/// </summary>
	private void UpdateFromGame(LanleVo.Simulation.Game game)
	{
		if (GameID != game.GameDescription.GameID)
		{
			return;
		}

		int levelAfter = game.Config.GetLevelFromXp(Xp);

		if (levelAfter > _level)
		{
			_level = levelAfter;
			if (_dbObj != null)
			{
				_dbObj.Set("Level", _level);
			}
		}


		// With no player for this prince, the prince leaves the game: its game id becomes empty
		// and its resources are cleared. Otherwise the player's current economy is copied in, with
		// the measurement time set to now.
		LanleVo.Simulation.Player player = game.GetPlayerByPrinceID(PrinceID);
		if (player == null)
		{
			SetGameID(String.Empty);
			ResourcesInGame.Clear();

			CopyResourcesInGameToDBObj(_dbObj);
		}
		else
		{
			IncomePerDay = player.CycleScore;
			GoldInGame = player.CurrencySetPlayer.GetGold();
			// Cycle length is the tick count across all phases times MoveTiming. GetCurrentGold
			// compares this value with elapsed milliseconds.
			CycleDuration = game.Config.NumTicksInAllPhases(int.MaxValue) * game.Config.MoveTiming;
			GoldMeasureTime = DateTime.UtcNow;

			if (game.GameDescription.GameID != GameID)
			{
				JoinedGame = DateTime.UtcNow;
			}

			// Math.Max means the recorded maxima never drop.
			MaxIncome = Math.Max(MaxIncome, player.MaxIncome);

			MaxGroupIncome = Math.Max(MaxGroupIncome, player.MaxGroupIncome);
		}
	}

	/// <summary>
	/// Always zeroes income, gold and cycle and restamps the measurement time, even when the id is
	/// unchanged. JoinedGame and the resource list reset only when the id actually changes.
	/// </summary>
	public void SetGameID(string gameId)
	{
		string oldGameID = GameID;

		GameID = gameId;
		IncomePerDay = 0;
		GoldInGame = 0;
		CycleDuration = 0;
		GoldMeasureTime = DateTime.UtcNow;

		if (oldGameID != gameId)
		{
			JoinedGame = DateTime.UtcNow;
			ResourcesInGame.Clear();

			CopyResourcesInGameToDBObj(_dbObj);
		}
	}

	/// <summary>
	/// Clears the game id and resources together and pushes the empty resource array into the
	/// database object. EndGameForPrince uses it.
	/// </summary>
	private void LeaveCurrentGame()
	{
		SetGameID(String.Empty);
		ResourcesInGame.Clear();

		CopyResourcesInGameToDBObj(_dbObj);
	}

	/// <summary>
	/// Loads the prince, applies the game, then saves. On StaleData it reruns the whole load and
	/// apply against fresh data. Any other load or save error is logged and reported as false with
	/// its text.
	/// </summary>
	public static void UpdatePrinceFromGame(BigDB bigDB, string princeID, LanleVo.Simulation.Game game, Action<bool, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject princeObj)
		{
			PrinceDescription princeDesc = new PrinceDescription(princeObj);
			princeDesc.UpdateFromGame(game);

			princeObj.Save(true, delegate()
			{
				completed(true, String.Empty);
			},
			delegate(PlayerIOError saveError)
			{
				if (saveError.ErrorCode == ErrorCode.StaleData)
				{
					UpdatePrinceFromGame(bigDB, princeID, game, completed);
				}
				else
				{
					Log.LogWarning(LogCategory.GameSave, saveError.ToString());
					completed(false, saveError.ToString());
				}
			});
		},
		delegate (PlayerIOError error)
		{
			Log.LogWarning(LogCategory.GameSave, error.ToString());
			completed(false, error.ToString());
		});
	}

	/// <summary>
	/// Saves only when CheckForLevelingUp reports a level-up. Every branch ends by calling
	/// completed or by retrying, so the callback carries no outcome; problems go to errorLog.
	/// </summary>
	public static void LevelUpPrince(BigDB bigDB, Config config, ErrorLog errorLog, string princeID, Action completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject obj)
		{
			if (obj == null)
			{
				errorLog.WriteError("0.209.140117.1: Prince not found during LevelUpPrince: " + princeID);
				completed();
				return;
			}

			PrinceDescription princeDesc = new PrinceDescription(obj);

			if (princeDesc.CheckForLevelingUp(config))
			{
				princeDesc.DoLevelUp(config);

				obj.Save(true, delegate()
				{
					completed();
				},
				delegate(PlayerIOError value)
				{
					if (value.ErrorCode == ErrorCode.StaleData)
					{
						PrinceDescription.LevelUpPrince(bigDB, config, errorLog, princeID, completed);
					}
					else
					{
						errorLog.WriteError("0.209.140117.1: Failed prince save for LevelUpPrince: " + princeID);
						completed();
					}
				});
			}
			else
			{
				completed();
			}
		},
		delegate(PlayerIOError error)
		{
			errorLog.WriteError("0.209.140117.1: Failed prince load for LevelUpPrince: " + princeID);
			completed();
		});
	}

	/// <summary>
	/// Replaces XP outright instead of adding to it. Level and skill points are left as they are.
	/// </summary>
	public static void SetAbsoluteXPForPrince(BigDB bigDB, Config config, ErrorLog errorLog, string princeID, int xp, Action<bool> completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject obj)
		{
			if (obj == null)
			{
				errorLog.WriteError("0.209.140117.1: Prince not found during SetAbsoluteXPForPrince: " + princeID);
				completed(false);
				return;
			}

			PrinceDescription princeDesc = new PrinceDescription(obj);
			princeDesc.Xp = xp;

			obj.Save(true, delegate()
			{
				completed(true);
			},
			delegate(PlayerIOError value)
			{
				if (value.ErrorCode == ErrorCode.StaleData)
				{
					PrinceDescription.SetAbsoluteXPForPrince(bigDB, config, errorLog, princeID, xp, completed);
				}
				else
				{
					errorLog.WriteError("0.209.140117.1: Failed prince save for SetAbsoluteXPForPrince: " + princeID);
					completed(false);
				}
			});
		},
		delegate(PlayerIOError error)
		{
			errorLog.WriteError("0.209.140117.1: Failed prince load for SetAbsoluteXPForPrince: " + princeID);
			completed(false);
		});
	}

	/// <summary>
	/// Recomputes the granted skill points from current XP, so the value can fall as well as rise.
	/// </summary>
	public static void SetSkillPointsForPrince(BigDB bigDB, Config config, ErrorLog errorLog, string princeID, Action<bool> completed)
	{
		bigDB.Load("Princes", princeID, delegate (DatabaseObject obj)
		{
			if (obj == null)
			{
				errorLog.WriteError("0.209.140117.1: Prince not found during SetSkillPointsForPrince: " + princeID);
				completed(false);
				return;
			}

			PrinceDescription princeDesc = new PrinceDescription(obj);
			princeDesc.SkillPointsGranted = config.GetSkillPointsFromXp(princeDesc.Xp);

			obj.Save(true, delegate ()
			{
				completed(true);
			},
			delegate (PlayerIOError value)
			{
				if (value.ErrorCode == ErrorCode.StaleData)
				{
					PrinceDescription.SetSkillPointsForPrince(bigDB, config, errorLog, princeID, completed);
				}
				else
				{
					errorLog.WriteError("0.209.140117.1: Failed prince save for SetSkillPointsForPrince: " + princeID);
					completed(false);
				}
			});
		},
		delegate(PlayerIOError error)
		{
			errorLog.WriteError("0.209.140117.1: Failed prince load for SetSkillPointsForPrince: " + princeID);
			completed(false);
		});
	}

	/// <summary>
	/// Changes only recipe data. The recipe info's SaveToDB copies it into obj before the save, and
	/// StaleData retries the upgrade on fresh data.
	/// </summary>
	public static void UpgradeGoodDescForPrince(BigDB bigDB, string princeID, string goodKey, string goodSubKey, int newLevel, GoodUpgradeDesc upgradeDesc, Action<bool, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate (DatabaseObject obj)
		{
			PrinceDescription princeDesc = new PrinceDescription(obj);

			princeDesc.PrinceRecipeLevelInfo.UpgradeGoodDesc(goodKey, goodSubKey, newLevel, upgradeDesc);

			princeDesc.PrinceRecipeLevelInfo.SaveToDB(obj);

			obj.Save(true, delegate ()
			{
				completed(true, String.Empty);
			},
			delegate (PlayerIOError error)
			{
				if (error.ErrorCode == ErrorCode.StaleData)
				{
					PrinceDescription.UpgradeGoodDescForPrince(bigDB, princeID, goodKey, goodSubKey, newLevel, upgradeDesc, completed);
				}
				else
				{
					completed(false, error.ToString());
				}
			});
		},
		delegate (PlayerIOError error)
		{
			completed(false, error.ToString());
		});
	}
	/// <summary>
	/// Awards XP for the prince's current game at most once. The prince must be in a game, that
	/// game must not already be in its history, and the game's description must load. A reward must
	/// then match both prince and rewardKey.
	/// </summary>
	public static void UpdateXpForPrinceFromGame(BigDB bigDB, Config config, string princeID, int rewardKey, bool allowFakeRewards, Action<bool, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject princeObj)
		{
			if (princeObj == null)
			{
				completed(false, "The game was ended for a non-existent prince: " + princeID);
				return;
			}

			PrinceDescription prince = new PrinceDescription(princeObj);
			if (String.IsNullOrEmpty(prince.GameID))
			{
				completed(false, "No game to update XP from for prince: " + princeID);
				return;
			}

			GameDetails gameDetails = prince.GameHistory.Find(g => g.GameId == prince.GameID);
			if (gameDetails != null)
			{
				// A game already in history is reported as success, so a repeated call does not
				// award XP twice.
				completed(true, "Game already in history: " + prince.GameID);
				return;
			}

			bigDB.Load("GameDescriptions", prince.GameID, delegate(DatabaseObject gameDescObj)
			{
				if (gameDescObj == null)
				{
					completed(false, "No game description: " + prince.GameID);
					return;
				}

				GameDescription gameDesc = new GameDescription(gameDescObj, config.MapDescMgr);
				GameDescription.PrinceReward rewards = gameDesc.Rewards.Find(r => r.PrinceID == princeID && r.RewardKey == rewardKey);
				if (rewards == null)
				{
					if (allowFakeRewards)
					{
						// With allowFakeRewards, a reward with no loot is created and added to
						// gameDesc.Rewards in memory; gameDesc itself is not saved here.
						rewards = new GameDescription.PrinceReward { PrinceID = princeID, LootAwarded = new List<String>() };
						gameDesc.Rewards.Add(rewards);
					}
					else
					{
						completed(false, "No rewards found for prince: " + princeID);
						return;
					}
				}

				// Games on rules older than GameRewardKey get a new empty reward, whatever was
				// found above.
				if (gameDesc.Version < RulesVersion.GameRewardKey)
				{
					rewards = new GameDescription.PrinceReward { PrinceID = princeID, LootAwarded = new List<String>() };
				}

				prince.AddXpFromGame(config, gameDesc, rewards);

				princeObj.Save(true, delegate()
				{
					completed(true, String.Empty);
				},
				delegate(PlayerIOError value)
				{
					if (value.ErrorCode == ErrorCode.StaleData)
					{
						// The retry reloads both the prince and the game description before
						// applying again.
						PrinceDescription.UpdateXpForPrinceFromGame(bigDB, config, princeID, rewardKey, allowFakeRewards, completed);
					}
					else
					{
						completed(false, value.Message);
					}
				});
			},
			delegate(PlayerIOError error)
			{
				completed(false, error.Message);
			});
		},
		delegate(PlayerIOError error)
		{
			completed(false, error.Message);
		});
	}

	/// <summary>
	/// Removing any history entry for this id lets UpdateXpForPrinceFromGame award XP for it again,
	/// since that method skips games already in history.
	/// </summary>
	public static void JoinGameForPrince(BigDB bigDB, string princeID, string gameID, Action<PrinceDescription, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject princeObj)
		{
			PrinceDescription princeDesc = new PrinceDescription(princeObj);
			princeDesc.SetGameID(gameID);
			princeDesc.RemoveGameHistoryForGameID(gameID);

			princeObj.Save(true, delegate()
			{
				completed(princeDesc, String.Empty);
			},
			delegate(PlayerIOError error)
			{
				if (error.ErrorCode == ErrorCode.StaleData)
				{
					PrinceDescription.JoinGameForPrince(bigDB, princeID, gameID, completed);
				}
				else
				{
					completed(null, error.ToString());
				}
			});
		},
		delegate(PlayerIOError error)
		{
			completed(null, error.ToString());
		});
	}

	/// <summary>
	/// Refuses to end a game whose XP has not been recorded in history, unless ignoreHistory is
	/// set.
	/// </summary>
	public static void EndGameForPrince(BigDB bigDB, string princeID, bool ignoreHistory, Action<bool, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject princeObj)
		{
			if (princeObj == null)
			{
				completed(false, "The game was ended for a non-existent prince: " + princeID);
				return;
			}

			PrinceDescription prince = new PrinceDescription(princeObj);
			// The id is captured before LeaveCurrentGame clears GameID, because StopMentoring
			// needs it after the save.
			string gameId = prince.GameID;

			GameDetails gameDetails = prince.GameHistory.Find(h => h.GameId == prince.GameID);
			if (gameDetails == null && !ignoreHistory)
			{
				completed(false, "Tried to end a game before XP was rewarded for prince: " + princeID);
				return;
			}

			prince.LeaveCurrentGame();

			princeObj.Save(true, delegate()
			{
				// Mentor princes also stop mentoring this game. A missing mentor record or a
				// failed load still reports success, since the prince itself is already saved.
				if (!prince.IsMentorPrince)
				{
					completed(true, String.Empty);
				}
				else
				{
					bigDB.Load("Mentors", prince.PlayerID, delegate(DatabaseObject obj)
					{
						if (obj == null)
						{
							completed(true, String.Empty);
							return;
						}

						MentorEntry entry = new MentorEntry(bigDB, obj);

						entry.StopMentoring(gameId, 0, delegate()
						{
							completed(true, String.Empty);
						});
					},
					delegate(PlayerIOError err)
					{
						completed(true, String.Empty);
					});
				}
			},
			delegate(PlayerIOError error)
			{
				if (error.ErrorCode == ErrorCode.StaleData)
				{
					PrinceDescription.EndGameForPrince(bigDB, princeID, ignoreHistory, completed);
				}
				else
				{
					completed(false, error.Message);
				}
			});
		},
		delegate(PlayerIOError error)
		{
			completed(false, error.Message);
		});
	}

	/// <summary>
	/// Works on the raw database object without wrapping it. The save is skipped when the stored
	/// flag already equals the request; a missing key always causes a write.
	/// </summary>
	public static void SetVaultOverflow(BigDB bigDB, string princeID, bool vaultOverflow, Action<bool, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate (DatabaseObject princeObj)
		{
			if (princeObj.Contains("VaultOverflow") && princeObj.GetBool("VaultOverflow") == vaultOverflow)
			{
				completed(true, String.Empty);
				return;
			}

			princeObj.Set("VaultOverflow", vaultOverflow);
			princeObj.Save(true, delegate ()
			{
				completed(true, String.Empty);
			},
			 delegate (PlayerIOError error)
			{
				if (error.ErrorCode == ErrorCode.StaleData)
				{
					PrinceDescription.SetVaultOverflow(bigDB, princeID, vaultOverflow, completed);
				}
				else
				{
					completed(false, error.ToString());
				}
			});
		},
		delegate (PlayerIOError error)
		{
			completed(false, error.ToString());
		});
	}

	/// <summary>
	/// Keeps the list free of duplicates. An existing key returns false with no change; a new key
	/// is added and the array is rewritten into the database object, if one is attached.
	/// </summary>
	private bool AddResource(string key)
	{
		if (ResourcesInGame.Contains(key))
		{
			return false;
		}

		ResourcesInGame.Add(key);
		CopyResourcesInGameToDBObj(_dbObj);
		return true;
	}

	/// <summary>
	/// Returns false when the key is absent. Otherwise the key is removed and the array is
	/// rewritten.
	/// </summary>
	private bool RemoveResource(string key)
	{
		if (!ResourcesInGame.Remove(key))
		{
			return false;
		}

		CopyResourcesInGameToDBObj(_dbObj);
		return true;
	}

	/// <summary>
	/// Wraps the loaded object unchanged; nothing is saved.
	/// </summary>
	public static void LoadPrinceDesc(BigDB bigDB, string princeID, Action<PrinceDescription, string> completed)
	{
		bigDB.Load("Princes", princeID, delegate(DatabaseObject obj)
		{
			PrinceDescription princeDesc = new PrinceDescription(obj);
			completed(princeDesc, String.Empty);
		},
		delegate(PlayerIOError error)
		{
			completed(null, error.ToString());
		});
	}
	/// <summary>
	/// Changes only the property, which has no write-through. The title persists through SaveToDB
	/// or Save.
	/// </summary>
	public void SetTitle(string newTitle)
	{
		PrinceTitle = newTitle;
	}

	/// <summary>
	/// Starts a local game through the scene object named ConnectionStandalone. A GameID of
	/// "SaveGame" selects the Save type; anything else selects New. A failed init passes null to
	/// completed.
	/// </summary>
	public void JoinStandalone(PlayerDescription playerDesc, MapShortDesc mapShortDesc, Action<Connection> completed)
	{
		GameObject connectionObj = GameObject.Find("ConnectionStandalone");
		Assert.Test(connectionObj != null);

		ConnectionStandalone localConnection = connectionObj.GetComponent<ConnectionStandalone>();

		ConnectionStandalone.StandaloneType type = ConnectionStandalone.StandaloneType.New;
		if (GameID == "SaveGame")
		{
			type = ConnectionStandalone.StandaloneType.Save;
		}

		// The int cast keeps only the low 32 bits of the local-time tick count, so the value
		// passed can be negative.
		localConnection.Init(playerDesc, type, mapShortDesc, (int)DateTime.Now.Ticks,
							 delegate(bool success)
		{
			if (!success)
			{
				completed(null);
			}
			else
			{
				Connection conn = new Connection(localConnection);

				// setup so that we get an ADDPLAYERRESULT message from the local server when we should be ready to start
				conn.AddOnMessage(delegate(object sender, Message message)
				{
					if (message.Type == "ADDPLAYERRESULT")
					{
						conn.ClearOnMessageHandlers();

						SMRAddPlayerResult result = new SMRAddPlayerResult();
						result.process(message, null);

						completed(conn);
					}
				}, true);


				// The add-player request carries this prince's id, so the local server adds this
				// prince.
				SRSAddPlayer send = new SRSAddPlayer(playerDesc, PrinceID);

				Message sendMsg = Message.Create(send.type);
				send.copyToMessage(sendMsg);

				conn.Send(sendMsg);
			}
		});
	}

	#endregion
}
