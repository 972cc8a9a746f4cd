/*
 * Keeps one player's state in a game world: role flags, scores, gold, per-blueprint purchase
 * counts that set placement prices, banned tower zones, a queue of pending player events, achieved
 * goals and a stack of saved chat logs. Placement runs through CanPlaceResource and then
 * PlaceResource, which charges the current price and raises the blueprint's count. PickupResource
 * refunds one price step lower and lowers the count again, so the two stay symmetric. Most
 * state-changing methods bump ChangeCounter, which the UI polls, and registered handlers hear
 * about online changes, failed placements, goods and resource tracking. Save writes the fields in
 * a fixed order, and Load reads that order back while gating each field on serializer.SaveVersion
 * so older streams still parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleVo.Simulation;

namespace LanleVo.Simulation
{
    /// <summary>
    /// Player data. This is what we store in the player cache.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Next ID that AddPlayerEvent hands out; it is post-incremented, so IDs are unique and
        /// rising for this player, and Save/Load persist it so numbering keeps climbing after a
        /// reload.
        /// </summary>
        private int _playerEventNextID = 0;
        /// <summary>
        /// Pending events in arrival order: GetNextPlayerEvent peeks at the head,
        /// ProcessPlayerEvent removes by ID, and IsEventSuperceded treats entries after a given
        /// event as later ones.
        /// </summary>
        private readonly List<PlayerEvent> _playerEvents = new List<PlayerEvent>();
        /// <summary>
        /// A circular zone (centre Loc, Radius in WorldLoc distance units) where this player may
        /// not place towers until ExpireTime; IsTowerBanned checks it and Player.Save/Load persist
        /// it.
        /// </summary>
        private class BannedTower
        {
            public WorldLoc Loc { get; set; }
            public int Radius { get; set; }
            public DateTime ExpireTime { get; set; }

            /// <summary>
            /// Writes location, radius, then expiry; Load must read the same three values in the
            /// same order.
            /// </summary>
            public void Save(Serializer serializer)
            {
                Loc.Save(serializer);
                serializer.Add(Radius);
                // ToBinary keeps the DateTime kind, so FromBinary in Load gives back a UTC time
                // that compares correctly with DateTime.UtcNow in IsTowerBanned.
                serializer.Add(ExpireTime.ToBinary());
            }

            public void Load(Serializer serializer)
            {
                // A fresh WorldLoc is made before loading, so the loaded zone never shares a
                // location object with anything else.
                Loc = new WorldLoc();
                Loc.Load(serializer);
                Radius = serializer.GetInt();
                ExpireTime = DateTime.FromBinary(serializer.GetLong());
            }
        }

        /// <summary>
        /// Cache for GetBaseLoc; it stays null until a matching base object is found, so the lookup
        /// repeats on each call until one exists.
        /// </summary>
        private WorldLoc _baseLoc;

        /// <summary>
        /// LIFO stack of chat logs saved from picked-up chat objects; PickupResource pushes an
        /// entry and the next chat object placed by PlaceResource pops the newest one.
        /// </summary>
        private List<ChatStackEntry> _unplacedChatStack = new List<ChatStackEntry>();

        /// <summary>
        /// Point in time up to which accrued gold has been credited; UpdateGold moves it forward by
        /// whole update intervals only, so leftover time carries into the next call.
        /// </summary>
        private DateTime _lastGoldUpdate = DateTime.UtcNow;
        /// <summary>
        /// Time of the last UpdateGold call that got past the readiness check; later calls within
        /// 2000 ms of it credit nothing.
        /// </summary>
        private DateTime _lastGoldUpdateCall = DateTime.UtcNow;
        /// <summary>
        /// -1 means there is no server gold figure to compare with; when it is 0 or more,
        /// UpdateGold halves one payout if current gold is above it and then sets it back to -1.
        /// </summary>
        public int GoldFromServer = -1;

        /// <summary>
        /// Builds a player with empty tracking, zero scores and placeholder names and invitation
        /// values. ChangeCounter starts at -1, so the first change brings it to 0, the first
        /// non-negative value. Fields that an old save version lacks keep these values after Load,
        /// unless Load sets its own default.
        /// </summary>
        public Player(int playerIndex, bool isHuman, bool isMentor, bool canJoin)
        {
            StatTracking = new PlayerStatTracking();
            StatTrackingForAchievements = new PlayerStatTracking();
            PlayerIncomingTracking = new PlayerIncomingTracking();
            IsHuman = isHuman;
            IsMentor = isMentor;
            IsJoinable = canJoin;
            DisplayName = "The World"; // when in doubt, just make the world evil
            DisplayNameWithoutTitle = "The World";
            this.PlayerIndex = playerIndex;
            this.LastCycleScore = 0;
            CurrencySetPlayer = new CurrencySetPlayer();
            ChangeCounter = -1;
            Invitation = string.Empty;
            InvitedBy = string.Empty;
            InvitedName = "Somebody";
            InviteExpires = DateTime.MinValue;
            IsCheater = false;

            PurchasedResourceSet = new ResourceSet();
            AchievedGoals = new List<string>(); // blank list initialization is overriden when loading a save. Because we need to know what we need to add to the dictionary.
            Snapshot = new PlayerSnapshot();
        }

        public string PrinceID { get; set; }

        public bool IsAdmin { get; set; }

        public bool IsTest { get; set; }

        public bool IsEditor { get; set; }

        private bool _isOnline;
        /// <summary>
        /// Setting the same value does nothing; only a real change raises the online-status event,
        /// so handlers see each transition once.
        /// </summary>
        public bool IsOnline
        {
            get { return _isOnline; }
            set
            {
                if (_isOnline == value)
                {
                    return;
                }
                _isOnline = value;
                TriggerOnPlayerOnlineStatusChangedEvent();
            }
        }

        /// <summary>
        /// True for every non-human player, and for a human only once a PrinceID is set
        /// (AssignPlayer sets it); a human slot with an empty PrinceID counts as inactive.
        /// </summary>
        public bool IsActive { get { return !IsHuman || !string.IsNullOrEmpty(PrinceID); } }

        public bool IsActiveHuman { get { return IsHuman && !string.IsNullOrEmpty(PrinceID); } }

        public bool IsJoinableHuman { get { return IsHuman && IsJoinable; } }

        public bool IsHuman { get; private set; }

        public bool IsMentor { get; private set; }

        public bool IsJoinable { get; private set; }

        public string Invitation { get; set; }

        public string InvitedBy { get; set; }

        public string InvitedName { get; set; }

        public DateTime InviteExpires { get; set; }

        public string AbandonedBy { get; set; }

        public string AbandonedByDisplayName { get; set; }

        public int AbandonedIncome { get; set; }

        public int AbandonedTrade { get; set; }

        public int AbandonedContribution { get; set; }


        /// <summary>
        /// Last time the player got an action handled. Used to determine when to unjoin inactives.
        /// </summary>
        public DateTime LastPlayerActionTime { get; private set; }

        /// <summary>
        /// Time the join idol was timed - used to set down join cycle
        /// </summary>
        public DateTime JoinTime { get; private set; }

        public PlayerIncomingTracking PlayerIncomingTracking { get; private set; }

        /// <summary>
        /// If true, the player can edit special objects that pre-exist in the locked tutorial land - otherwise, only Builders 
        /// </summary>
        public bool CanEditTutorialLocked { get; set; }

        /// <summary>
        /// Its TowerLocs are checked by CanPickupResource; Load replaces the whole snapshot with a
        /// fresh one.
        /// </summary>
        public PlayerSnapshot Snapshot { get; set; }

        // This exists to prevent quitters from exploiting us
        public bool HasBeenPlaying { get; set; }

        public bool HasUnseenChat { get; set; }

        /// <summary>
        /// The name of the player, possibly including a title
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The name of the player, without a title
        /// </summary>
        public string DisplayNameWithoutTitle { get; set; }

        public int ScoreBoostCheat { get; set; }

        /// <summary>
        /// The player's score/income. Change in CycleScore from one cycle to the next is the
        /// player's income.
        /// </summary>
        public int CycleScore { get; set; }

        public int LastCycleScore { get; private set; }
        
        public int TradeScore { get; set; }
        public int BossContributionScore { get; set; }

        /// <summary>
        /// To keep players from abusing destroying towers to reduce cost ramp, we let them
        /// save it. When 0, they can get a cost ramp from destroying.
        /// </summary>
        public int MaxIncome { get; set; }

        /// <summary>
        /// The player group income. Max of members income.
        /// </summary>
        public int MaxGroupIncome { get; set; }

        /// <summary>
        /// Used for star to reward when crossing a milestone.
        /// </summary>
        public int PrevStarsOnMap { get; set; }

        /// <summary>
        /// Reset to 0 by DoInitialSetup, raised by IncrementMiniBossDefeat, and persisted by
        /// Save/Load.
        /// </summary>
        public int NumMiniBossesHelpedToDefeat { get; private set; }

        /// <summary>
        /// Data to track for analytics and logging - reset stat tracking should
        /// be called when the player selects start over when starting a new
        /// map.
        /// </summary>
        public PlayerStatTracking StatTracking { get; private set; }
        /// <summary>
        /// Gets the same data as StatTracking from every tracking method here, but the counts
        /// passed to handlers are always read from StatTracking.
        /// </summary>
        public PlayerStatTracking StatTrackingForAchievements { get; private set; }

        // HINTS

        public string MajorGoodSource { get; set; }
        public string MinorGoodSource { get; set; }

        /// <summary>
        /// Moves the current CycleScore into LastCycleScore before copying the new scores, so their
        /// difference is this cycle's income; e.g. old 120, new 150 gives LastCycleScore 120 and
        /// CycleScore 150. Unlike UpdateLastCycleScore, this does not bump ChangeCounter.
        /// </summary>
        public void UpdateCycleScore(Player scorePlayer)
        {
            LastCycleScore = CycleScore;
            CycleScore = scorePlayer.CycleScore;
            TradeScore = scorePlayer.TradeScore;
            BossContributionScore = scorePlayer.BossContributionScore;
        }

        // HACK!
        public void UpdateLastCycleScore()
        {
            // Makes CycleScore minus LastCycleScore read zero until scores change again, and bumps
            // ChangeCounter so the UI refreshes.
            LastCycleScore = CycleScore;
            ++ChangeCounter;
        }

        /// <summary>
        /// Set to a non-negative value on each change. Used by the UI to check
        /// when a refresh is necessary (no need to refresh otherwise).
        /// </summary>
        public int ChangeCounter { get; set; }

        /// <summary>
        /// Cheaters cannot join the challenge.
        /// </summary>
        public bool IsCheater { get; private set; }

        /// <summary>
        /// The server-assigned PlayerIndex value. This value can only be changed
        /// by the server. This value is what is synced off in the network sync
        /// functions in the Game. This value can be -1 up until the point that
        /// we get data back from the server.
        /// </summary>
        public int PlayerIndex { get; private set; }

        /// <summary>
        /// Humans keep their own index, while every non-human player maps to the single value -2,
        /// so all of them share one owner value for creep.
        /// </summary>
        public int PlayerIndexForCreep
        {
            get
            {
                if (IsHuman) return PlayerIndex;
                return -2;
            }
        }

        /// <summary>
        /// Per-blueprint count of units this player has placed and not picked up; PlaceResource
        /// increments it and PickupResource decrements it, and GetPurchaseIncrement turns it into
        /// the price step.
        /// </summary>
        public ResourceSet PurchasedResourceSet { get; private set; }
        public CurrencySetPlayer CurrencySetPlayer { get; private set; }

        /// <summary>
        /// Check based on the resources pa
        /// </summary>
        /// <param name="game"></param>
        /// <returns></returns>
        public bool HasAnyResourcesInPrinceDesc(Game game)
        {
            // Asks the game to fill a fresh set with the resource keys from this player's prince
            // description; any entry at all gives true.
            var allResources = new HashSet<string>();
            game.FillResourcesFromPrinceDesc(this, allResources);
            return allResources.Count > 0;
        }

        private bool HasResourceInPrinceDesc(Game game, string key)
        {
            var allResources = new HashSet<string>();
            game.FillResourcesFromPrinceDesc(this, allResources);
            return allResources.Contains(key);
        }

        /// <summary>
        /// When the editor overrides list any inventory, only those keys count as free basics;
        /// otherwise every basic blueprint key does. In both cases a key not found there can still
        /// be supplied by the prince description. E.g. with overrides {"a"}, basic blueprint "b" is
        /// placeable only if the prince description lists "b".
        /// </summary>
        public bool HasResourceToPlace(Game game, string key)
        {
            if (game.EditorGameOverrides.InventoryOverrides != null && game.EditorGameOverrides.InventoryOverrides.Count > 0)
            {
                if (game.EditorGameOverrides.InventoryOverrides.Contains(key))
                {
                    return true;
                }
            }
            else
            {
                if (game.Config.WODescMgr.GetAllBasicBlueprintKeys().Contains(key))
                {
                    return true;
                }
            }
            return HasResourceInPrinceDesc(game, key);
        }

        /// <summary>
        /// Chooses the base set the same way as HasResourceToPlace, then adds the
        /// prince-description keys; the HashSet drops duplicates, and the returned list follows set
        /// enumeration order and is not sorted.
        /// </summary>
        public List<string> GetAvailableResources(Game game)
        {
            var scratch = new HashSet<string>();
            if (game.EditorGameOverrides.InventoryOverrides != null &&
                game.EditorGameOverrides.InventoryOverrides.Count > 0)
            {
                scratch.UnionWith(game.EditorGameOverrides.InventoryOverrides);
            }
            else
            {
                scratch.UnionWith(game.Config.WODescMgr.GetAllBasicBlueprintKeys());
            }
            game.FillResourcesFromPrinceDesc(this, scratch);
            return scratch.ToList();
        }

        /// <summary>
        /// Handlers receive this player; they are added through AddOnPlayerOnlineStatusChangedEvent
        /// and fired by the IsOnline setter or by a direct trigger call.
        /// </summary>
        private event OnPlayerOnlineStatusChangedEvent OnPlayerOnlineStatusChangedEvent;

        public void AddOnPlayerOnlineStatusChangedEvent(OnPlayerOnlineStatusChangedEvent onPlayerOnlineStatusChangedEvent)
        {
            OnPlayerOnlineStatusChangedEvent += onPlayerOnlineStatusChangedEvent;
        }

        /// <summary>
        /// Public, so callers can re-announce the current status without changing IsOnline; nothing
        /// happens when no handler is registered.
        /// </summary>
        public void TriggerOnPlayerOnlineStatusChangedEvent()
        {
            if (OnPlayerOnlineStatusChangedEvent != null)
            {
                OnPlayerOnlineStatusChangedEvent(this);
            }
        }

        /// <summary>
        /// Prices are derived from these counts, so clearing them puts every blueprint back at its
        /// base price step.
        /// </summary>
        public void ZeroOutCostRamps()
        {
            PurchasedResourceSet.Clear();
        }

        public void AddToPurchaseIncrement(string key)
        {
            PurchasedResourceSet.Increment(key);
        }

        /// <summary>
        /// For placement, the number already placed is the step for the next unit. For a pickup the
        /// unit going back was the last one bought, so the step is one lower. E.g. after placing 3
        /// towers the next costs step 3 and picking one up refunds step 2. With a count of 0 the
        /// pickup branch returns -1.
        /// </summary>
        public int GetPurchaseIncrement(string key, bool forPlacement)
        {
            if (forPlacement)
            {
                return PurchasedResourceSet.GetNum(key);
            }
            return PurchasedResourceSet.GetNum(key) - 1;
        }

        /// <summary>
        /// Called on pickup so the next placement is priced one step lower.
        /// </summary>
        public void RemovePurchaseIncrement(string key)
        {
            // Subtract 1 from the count, but don't go below zero
            if (PurchasedResourceSet.GetNum(key) == 0) return;
            PurchasedResourceSet.Decrement(key);
        }

        /// <summary>
        /// For voting on a level. Null means not voted. +1/-1 are up/down votes. Other numbers
        /// not supported.
        /// </summary>
        public string Vote { get; set; }

        /// <summary>
        /// Goal keys in the order they were achieved; Load replaces the list with the one read from
        /// the stream.
        /// </summary>
        public List<string> AchievedGoals { get; private set; }

        /// <summary>
        /// Set by SetHasBeenGivenPreviousGoals and never cleared here; saves older than
        /// AddedGroupGoalHints2 load it as true.
        /// </summary>
        public bool HasBeenGivenPreviousGroupGoals { get; private set; }

        /// <summary>
        /// Delegate types with five to seven parameters nested in Player; within the class, Action
        /// with that many type arguments binds to these. Action&lt;string&gt; parameters further
        /// down still name the system delegate, since no nested Action takes one type argument.
        /// </summary>
        public delegate void Action<in T1, in T2, in T3, in T4, in T5>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
        public delegate void Action<in T1, in T2, in T3, in T4, in T5, in T6>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);
        public delegate void Action<in T1, in T2, in T3, in T4, in T5, in T6, in T7>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6, T7 p7);

        /// <summary>
        /// Gets the location the caller asked for and a short player-facing reason;
        /// CanPlaceResource and CanPickupResource raise it only when forRenderOnly is false.
        /// </summary>
        private event System.Action<WorldLoc, string> OnPlacementFailed;
        public void AddPlacementFailedHandler(System.Action<WorldLoc, string> handler)
        {
            OnPlacementFailed += handler;
        }

        public void RemovePlacementFailedHandler(System.Action<WorldLoc, string> handler)
        {
            OnPlacementFailed -= handler;
        }

        /// <summary>
        /// The final int is StatTracking's running count for that event type and good, read after
        /// the current event has been recorded.
        /// </summary>
        private event Action<Player, GoodTrackingEvent, GoodDesc, WorldObject, WorldObject, int> OnGoodTrackingEvent;
        public void AddGoodTrackingHandler(Action<Player, GoodTrackingEvent, GoodDesc, WorldObject, WorldObject, int> handler)
        {
            OnGoodTrackingEvent += handler;
        }

        public void RemoveGoodTrackingHandler(Action<Player, GoodTrackingEvent, GoodDesc, WorldObject, WorldObject, int> handler)
        {
            OnGoodTrackingEvent -= handler;
        }

        /// <summary>
        /// The final int is how many of that blueprint StatTracking has counted as placed,
        /// including this placement.
        /// </summary>
        private event Action<TerrainObject, WorldLoc, WODesc, CurrencySet, int> OnResourcePlaced;
        public void AddResourcePlacedHandler(Action<TerrainObject, WorldLoc, WODesc, CurrencySet, int> handler)
        {
            OnResourcePlaced += handler;
        }

        public void RemoveResourcePlacedHandler(Action<TerrainObject, WorldLoc, WODesc, CurrencySet, int> handler)
        {
            OnResourcePlaced -= handler;
        }

        /// <summary>
        /// The final int is how many of that blueprint StatTracking has counted as picked up,
        /// including this pickup.
        /// </summary>
        private event Action<TerrainObject, WorldLoc, WODesc, CurrencySet, int> OnResourcePickedUp;
        public void AddResourcePickedUpHandler(Action<TerrainObject, WorldLoc, WODesc, CurrencySet, int> handler)
        {
            OnResourcePickedUp += handler;
        }

        public void RemoveResourcePickedUpHandler(Action<TerrainObject, WorldLoc, WODesc, CurrencySet, int> handler)
        {
            OnResourcePickedUp -= handler;
        }

        /// <summary>
        /// Add tracking about positive or negative additions to gold for the player.
        /// </summary>
        /// <param name="goldEarned">Positive or negative amount of gold that
        /// the player has earned in a cycle</param>
        public void AddGoldTracking(int goldEarned, int numCyclesToCredit)
        {
            // The same amount and cycle credit go into both tracking objects, which are separate
            // instances.
            StatTracking.AddGoldEarned(goldEarned, numCyclesToCredit);
            StatTrackingForAchievements.AddGoldEarned(goldEarned, numCyclesToCredit);
        }

        /// <summary>
        /// Add tracking about changes in what goods a player has available.
        /// </summary>
        /// <param name="eventType">Event for when the good was collected, traded, etc.</param>
        /// <param name="goodDesc">Type of good being tracked for the event</param>
        /// <param name="woFrom">WO that the good came from</param>
        /// <param name="woTo">WO that the good is going to</param>
        /// <param name="numCyclesToCredit">The number of cycles that the player
        /// gets to claim for these purposes.</param>
        public void AddGoodTrackingEvent(
            GoodTrackingEvent eventType,
            GoodDesc goodDesc,
            WorldObject woFrom,
            WorldObject woTo,
            int numCyclesToCredit)
        {
            // Both trackers record the event before the handler fires, so the count the handler
            // gets already includes this event.
            StatTracking.AddGoodsTrackingEvent(eventType, goodDesc, numCyclesToCredit);
            StatTrackingForAchievements.AddGoodsTrackingEvent(eventType, goodDesc, numCyclesToCredit);

            if (OnGoodTrackingEvent != null)
            {
                OnGoodTrackingEvent(
                    this, 
                    eventType, 
                    goodDesc, 
                    woFrom, 
                    woTo, 
                    StatTracking.GetNumGoodsTrackingEvent(eventType, goodDesc)
                );
            }
        }

        /// <summary>
        /// Called only from PlaceResource, and only outside edit mode and score updating; records
        /// the blueprint key in both trackers, then notifies handlers with the updated count.
        /// </summary>
        private void AddResourcePlaced(TerrainObject to, WorldLoc loc, WODesc desc, CurrencySet cost)
        {
            StatTracking.AddResourcePlaced(desc.Key);
            StatTrackingForAchievements.AddResourcePlaced(desc.Key);

            if (OnResourcePlaced != null)
            {
                OnResourcePlaced(to, loc, desc, cost, StatTracking.GetNumResourcePlaced(desc.Key));
            }
        }

        /// <summary>
        /// Called only from PickupResource, on the refund path; records the pickup in both
        /// trackers, then notifies handlers with the updated count.
        /// </summary>
        private void AddResourcePickedUp(TerrainObject to, WorldLoc loc, WODesc desc, CurrencySet cost)
        {
            StatTracking.AddResourcePickedUp(desc.Key);
            StatTrackingForAchievements.AddResourcePickedUp(desc.Key);

            if (OnResourcePickedUp != null)
            {
                OnResourcePickedUp(to, loc, desc, cost, StatTracking.GetNumResourcePickedUp(desc.Key));
            }
        }

        public void SetPlayerIndex(int playerIndex)
        {
        }

        /// <summary>
        /// Not to be confused with SetResourceSet, sets all currency variables.
        /// </summary>
        /// <param name="currencySet"></param>
        public void SetCurrencySet(CurrencySetPlayer currencySet)
        {
            CurrencySetPlayer = currencySet;
            // Bumping ChangeCounter after the swap tells the UI that currency values need a
            // refresh.
            ++ChangeCounter;
        }

        public void AddAchievedGoal(string key)
        {
            // Goal keys are expected to be unique; adding a key already in the list trips the
            // assertion.
            Assert.Test(!AchievedGoals.Contains(key), "!AchievedGoals.Contains(key)");
            AchievedGoals.Add(key);
        }

        public void SetHasBeenGivenPreviousGoals()
        {
            HasBeenGivenPreviousGroupGoals = true;
        }

        public void MarkLastPlayerActionTime()
        {
            // Stored in UTC, which matches Load restoring it with DateTimeKind.Utc.
            LastPlayerActionTime = DateTime.UtcNow;
        }

        public WorldLoc GetBaseLoc(Game game)
        {
            // Finds the first non-tutorial object owned by this player whose type is
            // "wotype_sellstore" for humans or "wotype_icefortress" for others, and caches a new
            // WorldLoc copied from its X and Y. If there is no match, or the match is not a
            // TerrainObject, it returns null and tries again next time. A cached value is returned
            // from then on even if that object later moves or goes away.
            if (_baseLoc != null) return _baseLoc;

            var wo = game.WorldObjectsMgr.AllWorldObjects.Find(wo1 =>
            {
                return
                    wo1.WODesc.Type == (IsHuman ? "wotype_sellstore" : "wotype_icefortress") &&
                    wo1.PlayerIndex == PlayerIndex &&
                    !wo1.IsTutorialObject;
            }) as TerrainObject;
            if (wo != null)
            {
                _baseLoc = new WorldLoc(wo.Loc.X, wo.Loc.Y);
            }
            return _baseLoc;
        }

        public void DoInitialSetup(Game game)
        {
            // Adds starting gold (the mentor or normal amount) on top of any gold already held,
            // resets the mini-boss count, then applies editor overrides.
            if (IsMentor)
            {
                CurrencySetPlayer.AddActualGold(game.MentorStartingGold);
            }
            else
            {
                CurrencySetPlayer.AddActualGold(game.PlayerStartingGold);
            }
            NumMiniBossesHelpedToDefeat = 0;

            // Passing true keeps ApplyOverrides from calling DoInitialSetup again in edit mode,
            // which would recurse.
            ApplyOverrides(game, true);
        }

        public void BeginCycle()
        {
            // Both cycle methods only pass the cycle boundary on to PlayerIncomingTracking.
            PlayerIncomingTracking.BeginCycle();
        }

        public void EndCycle()
        {
            PlayerIncomingTracking.EndCycle();
        }

        public void SetHasUnseenChat(bool onoff)
        {
            HasUnseenChat = onoff;
        }

        public void ApplyOverrides(Game game, bool fromInitialSetup)
        {
            // When not called from setup and the game is in edit mode, it first reruns
            // DoInitialSetup, which adds starting gold and comes back here with fromInitialSetup
            // true. An override gold value of 0 or more then replaces the gold (clear, then add)
            // rather than adding to it; e.g. 100 starting gold with a non-mentor override of 50
            // ends at 50. A negative override leaves gold as it is, and IsMentor decides which of
            // the two overrides applies.
            if (!fromInitialSetup && game.IsEditMode)
            {
                DoInitialSetup(game);
            }

            if (game.EditorGameOverrides == null)
            {
                return;
            }

            if (game.EditorGameOverrides.InventoryOverrides.Count > 0)
            {
            }

            if (game.EditorGameOverrides.StartingGold >= 0 && !IsMentor)
            {
                CurrencySetPlayer.ClearActualGold();
                CurrencySetPlayer.AddActualGold(game.EditorGameOverrides.StartingGold);
            }

            if (game.EditorGameOverrides.MentorStartingGold >= 0 && IsMentor)
            {
                CurrencySetPlayer.ClearActualGold();
                CurrencySetPlayer.AddActualGold(game.EditorGameOverrides.MentorStartingGold);
            }
        }

        public void InitAbandonedPlayer(Game game, Player oldPlayer)
        {
            // Copy over things we want to keep
            DoInitialSetup(game);
            AbandonedBy = oldPlayer.PrinceID;
            AbandonedByDisplayName = oldPlayer.DisplayName;
            AbandonedIncome = oldPlayer.CycleScore;
            AbandonedTrade = oldPlayer.TradeScore;
            AbandonedContribution = oldPlayer.BossContributionScore;
            _bannedTowers = oldPlayer._bannedTowers;
            PurchasedResourceSet = oldPlayer.PurchasedResourceSet;
            _lastGoldUpdate = oldPlayer._lastGoldUpdate;
            // Brings the old player's currency into this player's existing currency object through
            // Update, after DoInitialSetup has already added starting gold.
            CurrencySetPlayer.Update(oldPlayer.CurrencySetPlayer);
            MajorGoodSource = oldPlayer.MajorGoodSource;
            MinorGoodSource = oldPlayer.MinorGoodSource;
        }

        public void IncrementMiniBossDefeat()
        {
            ++NumMiniBossesHelpedToDefeat;
        }

        public PlayerEvent GetNextPlayerEvent()
        {
            // Peeks at the oldest pending event and leaves it in the queue; returns null when none
            // are pending.
            if (_playerEvents.Count == 0)
            {
                return null;
            }
            return _playerEvents[0];
        }

        public bool HasBossDefeatedPlayerEvent()
        {
            // Tests by cast, so any subclass of PlayerEventBossDefeated matches as well.
            foreach (var ev in _playerEvents)
            {
                if (ev as PlayerEventBossDefeated != null)
                {
                    return true;
                }
            }
            return false;
        }

        public void AddPlayerEvent(PlayerEvent playerEvent)
        {
            // The ID comes from the per-player counter before the event joins the queue, so
            // GetPlayerEventByID can find it later.
            playerEvent.SetPlayerEventID(_playerEventNextID++);
            _playerEvents.Add(playerEvent);
            ++ChangeCounter;
        }

        /// <summary>
        /// Compares the event's Type value, whereas HasBossDefeatedPlayerEvent checks the runtime
        /// class.
        /// </summary>
        public bool HasPlayerEvent(PlayerEvent.EventType eventType)
        {
            foreach (var pe in _playerEvents)
            {
                if (pe.Type == eventType)
                {
                    return true;
                }
            }
            return false;
        }

        public void ProcessPlayerEvent(Game game, int id, PlayerEvent.EventType eventType)
        {
            // A missing ID is ignored when the game is over, or when this player is neither the
            // local player nor on the server. Otherwise the event must exist and carry the
            // expected type. It is logged, then Process and PostProcess run, and only then is it
            // removed, so it is still in the queue while it is being processed.
            var playerEvent = GetPlayerEventByID(id);
            if (game.GameIsOver && playerEvent == null)
            {
                // We don't need to deal with goal events after the game is over
                return;
            }

            // Also if its a goal event, its only gauranteed to have the supreme player in the 
            // supreme player's cache and the winning player in the winning player's cache
            // The server keeps every player's events (a room's server, run apart from the client, has no local player).
            bool localEvent = game.IsServer || this.PlayerIndex == Globals.GameInstance.LocalPlayer.PlayerIndex;
            // A non-local client may not hold this player's events at all, so a missing event is
            // skipped quietly instead of asserting.
            if (!localEvent && playerEvent == null)
            {
                return;
            }

            // Reaching here without an event means the server or the local player lacked one it
            // should hold; the assertion details record the event type and player index.
            Assert.Test(
                playerEvent != null,
                "playerEvent != null",
                (details, list) =>
                {
                    details["event"] = eventType.ToString();
                    details["playerIndex"] = PlayerIndex.ToString();
                }
            );

            Assert.Test(playerEvent.Type == eventType, "playerEvent.Type == eventType");

            // The "(Server)" tag tells server-side processing apart from client-side processing in
            // the GroupGoals log.
            Log.LogInfo(LogCategory.GroupGoals, "PlayerEvent processed: {0}, {1} {2}",
                id, eventType,
                (game.WorldObjectsMgr.IsServer ? "(Server)" : string.Empty)
            );

            playerEvent.Process(game, this);
            playerEvent.PostProcess();
            _playerEvents.Remove(playerEvent);
            
            ++ChangeCounter;
        }

        /// <summary>
        /// Weirdly we get the goal completed or reward event depending on the player and the time the world ends arrives. 
        /// It is therefore possible that we receive both if we are the winner. In this case don't process it twice.
        /// </summary>
        public void ProcessPlayerEventsForMultipleGoals(Game game)
        {
            // Counts the pending goal-achieved events; only when there are two or more does it
            // process and remove every reward and goal-achieved event. The walk goes back to front
            // so RemoveAt never shifts an index still to be visited. E.g. [GoalAchieved, Other,
            // Reward, GoalAchieved] gives a count of 2, so indexes 3, 2 and 0 are processed in
            // that order and Other stays queued.
            var goalAchievedCount = 0;
            foreach (var playerEvent in _playerEvents)
            {
                if (playerEvent as PlayerEventGoalAchieved != null)
                {
                    goalAchievedCount++;
                }
            }

            if (goalAchievedCount > 1)
            {
                for (int i = _playerEvents.Count - 1; i >= 0; --i)
                {
                    var playerEvent = _playerEvents[i];
                    if (playerEvent as PlayerEventReward != null || playerEvent as PlayerEventGoalAchieved != null)
                    {
                        playerEvent.Process(game, this);
                        playerEvent.PostProcess();
                        _playerEvents.RemoveAt(i);
                    }
                }
                ++ChangeCounter;
            }
        }

        public PlayerEvent GetPlayerEventByID(int id)
        {
            // Returns the first event with that ID, or null when none has it.
            return _playerEvents.Find(e => e.PlayerEventID == id);
        }

        /// <summary>
        /// Walks the queue in order and ignores entries up to and including the given event, found
        /// by ID. From the next entry on, it returns true at the first one that the event reports
        /// as superseding it. E.g. for [A, B, C] asked about B, A is skipped, B sets the flag and
        /// only C is tested. An event not in the queue sets no flag, so the result is false.
        /// </summary>
        public bool IsEventSuperceded(PlayerEvent playerEvent)
        {
            // Only superceded by later events
            bool after = false;
            for (int i = 0; i < _playerEvents.Count; ++i)
            {
                var otherEvent = _playerEvents[i];
                if (!after)
                {
                    if (otherEvent.PlayerEventID == playerEvent.PlayerEventID)
                    {
                        after = true;
                    }
                }
                else if (playerEvent.IsSuperceded(otherEvent))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Deal with a player joining the server.
        /// </summary>
        /// <param name="playerDescription"></param>
        public void AssignPlayer(PlayerDescription playerDescription, PrinceDescription princeDesc)
        {
            // Copies the role flags, builds DisplayName through the prince description (which may
            // add a title), keeps the bare name separately, and stamps JoinTime in UTC.
            PrinceID = princeDesc.PrinceID;

            IsAdmin = playerDescription.IsAdmin;
            IsTest = playerDescription.IsTest;
            IsEditor = playerDescription.IsEditor;
            DisplayName = princeDesc.GetDisplayName(playerDescription);
            DisplayNameWithoutTitle = playerDescription.DisplayName;
            JoinTime = DateTime.UtcNow;

            ++ChangeCounter;
        }

        #region Gold

        public void UpdateGold(Game game, int ticksInAllPhases, DateTime time, int rate)
        {
            // With no positive rate, both timestamps move to now, so no backlog builds up and
            // accrual starts from this moment once the rate turns positive again.
            if (rate <= 0)
            {
                // No rate. Reset time.
                _lastGoldUpdate = time;
                _lastGoldUpdateCall = time;
                return;
            }
            // MaxIncome keeps the highest rate ever passed in; it never goes down here.
            MaxIncome = Math.Max(MaxIncome, rate);

            var diff = time - _lastGoldUpdate;

            double ms = diff.TotalMilliseconds;
            // Milliseconds per single gold unit: one full cycle of ticks times move timing,
            // divided by the rate. E.g. 100 ticks at 50 per tick is 5000 per cycle; at rate 10
            // that gives 500 per gold. With 1750 ms elapsed, 3 gold are credited, the timestamp
            // moves 1500 ms forward and 250 ms carry over.
            float timePerUpdate = (float)(ticksInAllPhases * game.GetMoveTiming()) / rate;

            // Less than one interval elapsed; _lastGoldUpdateCall stays as it is, so it does not
            // delay the next call.
            if (ms < timePerUpdate)
            {
                // No updates ready.
                return;
            }

            // Calls within 2000 ms of the last payout return early; elapsed time is not lost,
            // because _lastGoldUpdate has not moved and the next allowed call credits the whole
            // backlog.
            if ((time - _lastGoldUpdateCall).TotalMilliseconds < 2000)
            {
                return;
            }
            _lastGoldUpdateCall = time;

            // Perform as many updates as are due
            var numUpdates = (int)(ms / timePerUpdate);
            // The cast truncates, so only whole intervals pay out; one gold per interval.
            var goldIncrement = numUpdates;
            // Integer halving, e.g. 3 becomes 1; only the payout shrinks, while the consumed time
            // below still uses the full numUpdates.
            if (GoldFromServer >= 0)
            {
                // If they bought the gold from the base, don't let them keep the gold.
                if (CurrencySetPlayer.GetGold() > GoldFromServer)
                {
                    goldIncrement /= 2;
                    GoldFromServer = -1; // Only want to see this correct once.
                }
            }

            // After game over nothing is added, but the timestamp still advances below, so that
            // time is used up rather than paid later.
            if (!game.GameIsOver)
            {
                CurrencySetPlayer.AddActualGold(goldIncrement);
            }
            var elapsedTime = numUpdates * timePerUpdate;
            // Advancing by whole intervals instead of setting it to time keeps the partial
            // interval for the next call.
            _lastGoldUpdate = _lastGoldUpdate.AddMilliseconds(elapsedTime);
        }

        #endregion

        #region production

        public CurrencySet GetCurrentResourceCost(Game game, string resource, bool forPlacement)
        {
            // Looks up the desc as seen by this player index and forwards to the desc-based
            // overload; the assertion expects the key to exist.
            var resourceDesc = game.Config.WODescMgr.GetWODesc(resource, PlayerIndex);
            Assert.Test(resourceDesc != null);
            return GetCurrentResourceCost(resourceDesc, forPlacement);
        }

        /// <summary>
        /// Prices one step below the current count with a floor of 0, regardless of placement; e.g.
        /// count 4 gives step 3, and count 0 gives step 0 instead of -1. Descs the player cannot
        /// place return null.
        /// </summary>
        public CurrencySet GetRecoveryResourceCost(WODesc resourceDesc)
        {
            Assert.Test(resourceDesc != null);
            if (!resourceDesc.IsPlaceableByPlayer) return null;
            var purchased = PurchasedResourceSet.GetNum(resourceDesc.Key);
            purchased = purchased - 1;
            if (purchased < 0) purchased = 0;

            return new CurrencySetWO(resourceDesc.PlacementBaseCost,
                                     resourceDesc.PlacementCostIncrement,
                                     purchased, PlayerIndex);
        }

        /// <summary>
        /// The step comes from GetPurchaseIncrement; CurrencySetWO gets base cost, per-step
        /// increment, that step and the owner index. Descs the player cannot place return null.
        /// </summary>
        public CurrencySet GetCurrentResourceCost(WODesc resourceDesc, bool forPlacement)
        {
            Assert.Test(resourceDesc != null);
            if (!resourceDesc.IsPlaceableByPlayer) return null;
            var purchaseIncrement = GetPurchaseIncrement(resourceDesc.Key, forPlacement);
            return new CurrencySetWO(resourceDesc.PlacementBaseCost,
                                     resourceDesc.PlacementCostIncrement,
                                     purchaseIncrement, PlayerIndex);
        }

        public CurrencySet GetFutureResourceCost(WODesc resourceDesc, bool forPlacement, int numExtra)
        {
            Assert.Test(resourceDesc != null);
            if (!resourceDesc.IsPlaceableByPlayer) return null;
            // Uses the same step as GetCurrentResourceCost and also passes numExtra on to
            // CurrencySetWO.
            var purchaseIncrement = GetPurchaseIncrement(resourceDesc.Key, forPlacement);
            return new CurrencySetWO(resourceDesc.PlacementBaseCost,
                                     resourceDesc.PlacementCostIncrement,
                                     purchaseIncrement, PlayerIndex, numExtra);
        }

        /// <summary>
        /// Try to purchase one unit of the specified type of resource, and return
        /// whether or not the purchase was allowed.
        /// </summary>
        /// <param name="resource">type of resource to purchase</param>
        public bool CanMakePurchase(Game game, string resource, Action<string> onFail)
        {
            // Every resource is refused: the callback gets the reason and the result is false.
            onFail(string.Format("Store purchases no longer part of game: {0}", resource));
            return false;
        }

        public void MakePurchase(Game game, string resource)
        {
        }

        public void AddBannedTower(WorldLoc loc, int radius, DateTime expireTime)
        {
            // Zones are only appended and never merged, so overlapping bans can coexist; expired
            // entries remain until a Load drops them.
            var bannedTower = new BannedTower();
            bannedTower.Loc = loc;
            bannedTower.Radius = radius;
            bannedTower.ExpireTime = expireTime;
            _bannedTowers.Add(bannedTower);
        }

        /// <summary>
        /// Saved by Save; Load adds only the entries that have not yet expired.
        /// </summary>
        private List<BannedTower> _bannedTowers = new List<BannedTower>();

        /// <summary>
        /// Looks at every zone that has not expired and contains loc (squared distance strictly
        /// below radius squared), and reports the longest time left. E.g. a radius-5 zone at
        /// distance 3 with 10 minutes left and a radius-2 zone at distance 1 with 30 minutes left
        /// give 30 minutes. A point exactly 5 away from a radius-5 centre is not banned.
        /// </summary>
        private bool IsTowerBanned(WorldLoc loc, out TimeSpan timeLeft)
        {
            var time = DateTime.UtcNow;
            timeLeft = TimeSpan.Zero;
            foreach (var bannedTower in _bannedTowers)
            {
                if (time >= bannedTower.ExpireTime) continue;
                var distSq = loc.DistanceSquared(bannedTower.Loc);
                if (distSq >= bannedTower.Radius * bannedTower.Radius) continue;
                var timeSpan = bannedTower.ExpireTime - time;
                if (timeSpan > timeLeft) timeLeft = timeSpan;
            }
            // TimeSpan.Zero doubles as the "no ban" marker, since timeLeft only grows from zero
            // when a zone applies.
            return timeLeft != TimeSpan.Zero;
        }

        /// <summary>
        /// Here is the definition of CanPlaceResource for the simulator.
        /// </summary>
        /// <param name="loc"></param>
        /// <param name="key"></param>
        /// <param name="forRenderOnly">If forRenderOnly is true, feedback is not provided for GUI messages. Only
        /// set this to false if the client is the player affected by a placement failure. Feedback will not
        /// be presented if ignoreBanList is true.</param>
        /// <param name="onFail">Display an error message using this action when it can't be placed.</param>
        /// <returns></returns>
        public bool CanPlaceResource(Game game, WorldLoc loc, string key, bool forRenderOnly, bool fromSnapshot, Action<string> onFail)
        {
            // Checks run in a fixed order and stop at the first failure: occupied cell, unknown
            // desc, deprecated desc, spirit key, poor fit, then the edit-mode shortcut, edit
            // rights, tower rules, availability and gold. Each failure path calls onFail, so it
            // must not be null.
            Assert.Test(onFail != null, "onFail != null");
            var terrainObject = game.World.GetTerrainObject(loc);
            if (terrainObject != null)
            {
                onFail(string.Format("Object already there"));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "something in the way");
                }
                return false;
            }
            var desc = game.Config.WODescMgr.GetWODesc(key, PlayerIndex);
            if (desc == null)
            {
                onFail(string.Format("No desc for: {0} -> {1}", key, PrinceID));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "invalid plan");
                }
                return false;
            }

            // Deprecation is judged against the version in the current game description.
            if (desc.IsDeprecated(game.GameDescription.Version))
            {
                onFail(string.Format("{0} is no longer in use", key));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "deprecated plan");
                }
                return false;
            }
            // Spirit keys are always refused here; the failure text points to a locked tomb
            // instead.
            if (desc.Type == "wotype_spiritkey")
            {
                onFail(string.Format("Must be used on a locked tomb."));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "no locked tomb");
                }
                return false;
            }
            
            // The placement location can differ from the requested loc, based on the desc and
            // world size; fit, rights and ban checks use it, while failure events report the
            // requested loc.
            var placementLoc = desc.GetPlacementLocation(loc, game.World.XSize, game.World.YSize);
            if (!game.World.CanPlaceTerrainObject(desc.XS, desc.YS, placementLoc))
            {
                onFail(string.Format("Doesn't fit: {0} -> {1}", key, PrinceID));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "won't fit");
                }
                return false;
            }

            // In edit mode, edit rights, bans, inventory and gold are not checked.
            if (game.IsEditMode)
            {
                return true;
            }

            // Signposts skip the edit-rights check; everything else needs CreepGrid.CanEdit over
            // its whole footprint, which may allow other players' territory when the desc says so.
            if (desc.Type != "wotype_signpost" && 
                !game.World.CreepGrid.CanEdit(
                    this,
                    placementLoc,
                    desc.XS, desc.YS,
                    desc.CanPlaceInOthersTerritory))
            {
                onFail(string.Format("Insufficient edit rights"));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "not your land");
                }
                return false;
            }

            if (desc.Type == "wotype_tower")
            {
                TimeSpan timeLeft;
                // The ban test uses the adjusted placement location, and any ban shown gives its
                // longest remaining time.
                if (IsTowerBanned(placementLoc, out timeLeft))
                {
                    onFail(string.Format("Tower banned"));
                    if (!forRenderOnly)
                    {
                        var bannedMessage = string.Format("Not allowed for {0}", SharedExtensionMethods.ToShortString(timeLeft));
                        if (OnPlacementFailed != null) OnPlacementFailed(loc, bannedMessage);
                    }
                    return false;
                }

                // The direction rule applies only once the hint manager reports the
                // "HintGoalPlaceFireTower" goal as achieved, i.e. returns non-null.
                if (Globals.GameInstance != null && Globals.GameInstance.HintMgr != null)
                {
                    if (Globals.GameInstance.HintMgr.HasAchievedGoalByGoalId("HintGoalPlaceFireTower") != null)
                    {
                        // One pass over all objects: this player's non-ghost objects with
                        // CreepRadius above 1 are collected as freeze towers and never become
                        // candidates. Every WOIceTower among the rest is a candidate, and the one
                        // with the smallest squared distance to the base is kept.
                        var baseLoc = GetBaseLoc(game);
                        var minDistSqFromBaseToFireTower = float.MaxValue;
                        WOIceTower closestFireTower = null;
                        
                        var freezeTowers = new List<TerrainObject>();
                        foreach (var wo in game.WorldObjectsMgr.AllWorldObjects)
                        {
                            if (wo.PlayerIndex == PlayerIndex)
                            {
                                if (wo.WODesc.CreepRadius > 1) //The player's frost tower
                                {
                                    if (wo.IsGhost) continue;
                                    freezeTowers.Add(wo as TerrainObject);
                                    continue;
                                }
                            }
                            var woFireTower = wo as WOIceTower;
                            if (woFireTower == null) continue;
                            var distSqBaseToTower = woFireTower.Loc.DistanceSquared(baseLoc);
                 
                            if (distSqBaseToTower < minDistSqFromBaseToFireTower)
                            {
                                minDistSqFromBaseToFireTower = distSqBaseToTower;
                                closestFireTower = woFireTower;
                            }
                        }
                        if (closestFireTower != null)
                        {
                            // From here the variable holds the plain distance (after the square
                            // root) from the new spot to the chosen tower.
                            minDistSqFromBaseToFireTower = (float) Math.Sqrt(placementLoc.DistanceSquared(closestFireTower.Loc));
                            foreach (var wo in freezeTowers)
                            {
                                var distSqBaseToFreeze = (float) Math.Sqrt(wo.Loc.DistanceSquared(closestFireTower.Loc));
                                // Placement is refused if any existing freeze tower is closer to
                                // that tower than the new spot plus 6. E.g. the new spot at 10 and
                                // a freeze tower at 14 gives 14 < 16, so it is refused; a freeze
                                // tower at 17 allows it. The new tower must therefore be at least
                                // 6 closer than every existing freeze tower.
                                if (distSqBaseToFreeze < minDistSqFromBaseToFireTower + 6f)
                                {
                                    //make a fire tower not a freeze tower.
                                    onFail(string.Format("wrong direction"));
                                    if (!forRenderOnly)
                                    {
                                        var message = string.Format("Place closer to {0}", closestFireTower.WODesc.DisplayName);
                                        if (OnPlacementFailed != null) OnPlacementFailed(loc, message);
                                    }
                                    return false;
                                }
                            }
                        }
                        
                    }
                }
            }

            // A placement from a snapshot counts as available even when the inventory checks fail.
            var hasResourceToPlace = HasResourceToPlace(game, key) || fromSnapshot;
            var isRecipeAltar = desc.Type == "wotype_recipe_altar";

            var hasFree = false;
            // Scans all of game.FreeBuildings; a single matching key makes this placement free of
            // the availability check.
            var indexToCheck = game.FreeBuildings.Count;
            while (indexToCheck > 0)
            {
                --indexToCheck;
                if (game.FreeBuildings[indexToCheck] == key) hasFree = true;
            }
            
            // A sell store is never treated as free, even when it is listed.
            if (desc.Type == "wotype_sellstore") hasFree = false;
            
            // Recipe altars also skip the availability check; other blueprints need inventory, a
            // snapshot or a free listing.
            if (!hasResourceToPlace && !isRecipeAltar && !hasFree)
            {
                onFail(string.Format("No available resource: {0} -> {1}", key, PrinceID));
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, string.Concat("no ", desc.DisplayName, "s available"));
                }
                return false;
            }
            // Gold is checked only for descs the player can place, because GetCurrentResourceCost
            // returns null for the others; the price uses the placement step.
            if (desc.IsPlaceableByPlayer &&
                !CurrencySetPlayer.HasSufficient(GetCurrentResourceCost(desc, true), PlayerIndex))
            {
                // The cost is computed again only to build the diagnostic text, next to the
                // player's current gold.
                onFail(string.Format(
                           "Not enough gold. Cost: {0} Player Gold: {1} ",
                           GetCurrentResourceCost(desc, true).GetGoldModified(PlayerIndex),
                           CurrencySetPlayer.GetGold()
                    ));

                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "not enough gold");
                }
                return false;
            }
            return true;
        }

        public TerrainObject PlaceResource(
            Game game,
            WorldLoc loc, 
            string key, 
            WorldObjectMetadata metadata,
            int objectID,
            int cycleID)
        {
            // An object already in the cell is removed through its owner's PickupResource, so that
            // owner is refunded; the cell must be empty before the new object is created.
            var oldTO = game.World.GetTerrainObject(loc);
            if (oldTO != null)
            {
                // Only objects with a negative ObjectID may be replaced this way; objects with IDs
                // of 0 or more are the ones treated as coming from the server below.
                Assert.Test(oldTO.ObjectID < 0, "oldTO.ObjectID < 0 " + oldTO.WODesc.Key + " replaced by " + key);
                var oldPlayer = game.GetPlayerByIndex(oldTO.PlayerIndex);
                Assert.Test(oldPlayer != null, "oldPlayer != null");
                oldPlayer.PickupResource(game, loc);
                Assert.Test(game.World.GetTerrainObject(loc) == null, "game.World.GetTerrainObject(loc) == null");
            }

            var isGhost = false;
            var newTO = game.WorldObjectsMgr.CreateWorldObject(
                game.World, game.Config, key, metadata, PlayerIndex, objectID, cycleID, false, isGhost, false, false) as TerrainObject;
            Assert.Test(newTO != null, "newTO != null");
            // Any placement marks the player as having played; PickupAllResources clears the flag
            // again.
            HasBeenPlaying = true;

            var desc = newTO.WODesc;
            // The price is read before AddToPurchaseIncrement below, so the charge uses the count
            // before this unit; e.g. count 2 charges step 2 and leaves count 3.
            var cost = GetCurrentResourceCost(desc, true);

            // Score updaters, edit mode and player index 0 place without paying and without
            // raising the count.
            if (!game.IsScoreUpdater && !game.IsEditMode && PlayerIndex != 0)
            {
                Assert.Test(desc.IsPlaceableByPlayer, "desc.IsPlaceableByPlayer");
                AddToPurchaseIncrement(desc.Key);
                CurrencySetPlayer.Subtract(cost, PlayerIndex);

                // Optimization - load prewarmed chat logs
                if (newTO as WOChat != null)
                {
                    // Pops the most recently saved chat log into the new chat object, restoring
                    // both its entries and its per-player seen state.
                    if (_unplacedChatStack.Count > 0)
                    {
                        var index = _unplacedChatStack.Count - 1;
                        var entry = _unplacedChatStack[index];
                        (newTO as WOChat).ReplaceChat(entry.SeenUpdateIncrementByPlayerIndex, entry.ChatEntries);
                        _unplacedChatStack.RemoveAt(index);
                    }
                }
            }

            var placementLoc = desc.GetPlacementLocation(loc, game.World.XSize, game.World.YSize);
            // The object is positioned at the adjusted placement location, the same one
            // CanPlaceResource checked.
            newTO.SetLoc(game.World, placementLoc);
            // Only objects with IDs from the server force a creep grid update; negative IDs leave
            // the flag alone.
            if (objectID >= 0)
            {
                // Only force an update if the item is from the server and not prewarming the cache
                game.World.CreepGrid.NeedsUpdate = true;
            }

            if (!game.IsScoreUpdater && !game.IsEditMode)
            {
                AddResourcePlaced(newTO, placementLoc, desc, cost);
            }

            // Outside map testing, objects placed in the editor are locked in position and
            // rotation, and CanPickupResource then refuses them outside edit mode.
            if (game.IsEditMode && !game.MapTesting)
            {
                newTO.SetLocked(true);
                newTO.SetLockedRotation(true);
            }

            ++ChangeCounter;
            return newTO;
        }

        /// <summary>
        /// forRenderOnly: Is only for display information. Is not a real request. When false, it allows feedback
        /// to be displayed on the GUI if the pickup fails.
        /// </summary>
        /// <param name="game"></param>
        /// <param name="loc"></param>
        /// <param name="forRenderOnly"></param>
        /// <param name="onFail"></param>
        /// <returns>Return whether or not the resource at the specified location can
        /// be picked up by the player.</returns>
        public bool CanPickupResource(Game game, WorldLoc loc,bool forRenderOnly,  Action<string> onFail)
        {
            // Missing object fails without a GUI message; edit mode allows anything. Unless
            // CanEditTutorialLocked is set, indestructible and harvestable objects are refused.
            // Locked objects, snapshot towers and objects the player owns neither directly nor
            // through the terrain are refused in every case.
            var wo = game.World.GetTerrainObject(loc);
            if (wo == null)
            {
                onFail(string.Format("No WO at location: ({0}, {1})", loc.X, loc.Y));
                return false;
            }
            if (game.IsEditMode) return true;
            if (!CanEditTutorialLocked)
            {
                if (!wo.WODesc.CanDestroy)
                {
                    if (!forRenderOnly && OnPlacementFailed != null)
                    {
                        OnPlacementFailed(loc, string.Format("can't be removed"));
                    }
                    onFail("CanDestroy == false"); 
                    return false;
                }
                if (wo.WODesc.IsHarvestable)
                {
                    if (!forRenderOnly && OnPlacementFailed != null)
                    {
                        OnPlacementFailed(loc, string.Format("can't be removed"));
                    }
                    onFail("IsHarvestable == true"); 
                    return false;
                }
            }
            if (wo.Locked)
            {
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "locked");
                }
                onFail("wo.Locked"); 
                return false;
            }
            // A tower recorded in the player's snapshot must be cleared from the snapshot before
            // it can be removed.
            if (Snapshot.TowerLocs != null && Snapshot.TowerLocs.Contains(wo.Loc))
            {
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "must clear snapshot");
                }
                onFail("tower in snapshot");
                return false;
            }
            // Passes if this player owns either the object or the terrain it stands on.
            if (wo.TerrainOwner != PlayerIndex && wo.PlayerIndex != PlayerIndex)
            {
                if (!forRenderOnly && OnPlacementFailed != null)
                {
                    OnPlacementFailed(loc, "not yours");
                }
                onFail(string.Format("WO and Cell not owned by player"));
                return false;
            }
            return true;
        }

        public void PickupResource(Game game, WorldLoc loc)
        {
            // Outside edit mode, an object owned by another player (not -1) is handed to that
            // owner's PickupResource, so the owner gets the refund; e.g. player 2 removing player
            // 3's tower on player 2's land refunds player 3. The owner's own call runs the refund
            // at the pickup step, lowers the count, records stats, saves chat, then kills the
            // object.
            var wo = game.World.GetTerrainObject(loc);
            Assert.Test(wo != null, "wo != null");
            Assert.Test(game.IsEditMode ||
                        (wo.PlayerIndex == PlayerIndex || wo.TerrainOwner == PlayerIndex),
                        "game.IsEditMode || (wo.PlayerIndex == PlayerIndex || wo.TerrainOwner == PlayerIndex)",
                        false,
                        (details, dumpList) => { details["PlayerIndex"] = PlayerIndex.ToString();
                            details["WorldObj"] = wo.WODesc.Key;
                        });
            var desc = wo.WODesc;
            if (!game.IsEditMode && wo.PlayerIndex != -1)
            {
                if (wo.PlayerIndex != PlayerIndex)
                {
                    var player = game.GetPlayerByIndex(wo.PlayerIndex);
                    // Returning here matters: the owner's call has already killed the object, so
                    // it must not die a second time.
                    player.PickupResource(game, loc);
                    return;
                }
                if (!game.IsScoreUpdater && desc.IsPlaceableByPlayer)
                {
                    Assert.Test(CanEditTutorialLocked || desc.CanDestroy || wo.ObjectID < 0,
                        "CanEditTutorialLocked || wo.WODesc.CanDestroy || wo.ObjectID < 0");
                    CurrencySet cost = null;
                    // The refund is priced before RemovePurchaseIncrement, so it matches the last
                    // step paid; e.g. count 3 refunds step 2 and leaves count 2, which is the
                    // price of the next placement.
                    cost = GetCurrentResourceCost(desc, false);
                    Assert.Test(cost != null, "no cost for " + desc.Key + " for player " + PlayerIndex);
                    
                    CurrencySetPlayer.Add(cost, PlayerIndex);

                    RemovePurchaseIncrement(desc.Key);

                    AddResourcePickedUp(wo, loc, desc, cost);

                    // Optimization - save chat logs for reuse
                    if (wo as WOChat != null)
                    {
                        // Only chats with at least one entry are stacked for reuse by the next
                        // placed chat object.
                        var chat = wo as WOChat;
                        if (chat.ChatEntries.Count > 0)
                        {
                            _unplacedChatStack.Add(new ChatStackEntry(chat.SeenUpdateIncrementByPlayerIndex, chat.ChatEntries));
                        }
                    }
                }
            }
            // Every path reaching here kills the object, including edit mode and unowned objects
            // that get no refund.
            wo.Die(game);
            ++ChangeCounter;
        }

        public void PickupAllResources(Game game)
        {
            // The list is fetched once up front; each destructible, non-ghost object is picked up
            // with its refund. Afterwards HasBeenPlaying is cleared and the invitation is emptied.
            List<WorldObject> resourcesToRemove = game.WorldObjectsMgr.GetAllObjectsForPlayer(PlayerIndex);
            foreach (var wo in resourcesToRemove)
            {
                if (wo.WODesc.CanDestroy && !wo.IsGhost)
                {
                    PickupResource(game, wo.Loc);
                }
            }
            HasBeenPlaying = false;
            Invitation = string.Empty; // play again!
        }

        #endregion

        public bool CanUnlockMiniboss(Game game, WorldLoc loc, string resource)
        {
            // Asserts the object is "wo_icefort"; true only when the fort is locked and accepts
            // the given resource.
            var wo = game.World.GetTerrainObject(loc);
            Assert.Test(wo != null, "wo != null");
            Assert.Test(wo.WODesc.Key == "wo_icefort", "wo.WODesc.Key == wo_icefort");
            var iceFortress = wo as WOIceFort;
            if (iceFortress.IsLocked && iceFortress.CanUnlock(resource))
            {
                return true;
            }
            return false;
        }

        public void UnlockMiniboss(Game game, WorldLoc loc, string resource)
        {
            // Does not check lock state or the resource again; CanUnlockMiniboss does that. The
            // unlock is credited to this player's index.
            var wo = game.World.GetTerrainObject(loc);
            Assert.Test(wo != null, "wo != null");
            Assert.Test(wo.WODesc.Key == "wo_icefort", "wo.WODesc.Key == wo_icefort");
            var iceFortress = wo as WOIceFort;
            iceFortress.Unlock(game, PlayerIndex);
            ++ChangeCounter;
        }

        public void SetAsCheater(bool isCheater)
        {
            // Bumps ChangeCounter so the UI picks up the new cheater state.
            IsCheater = isCheater;
            ++ChangeCounter;
        }

        /// <summary>
        /// Removes achieved goals ending in "ForBoss" or equal to "goal_bossDefeated", and every
        /// pending GoalAchieved, GoalReward and WorldsEnd event. Both loops run backwards so
        /// RemoveAt does not skip entries. ChangeCounter is not bumped.
        /// </summary>
        public void HackOutPreviouslyAchievedGoalsAndEvent()
        {
            // For this hack, we want to get rid of the "goal_bossDefeated" as well as stuff that ends in "ForBoss", because the boss's
            // info was blanked out.
            if (AchievedGoals != null)
            {
                for (int i = AchievedGoals.Count - 1; i >= 0; --i)
                {
                    if (AchievedGoals[i].EndsWith("ForBoss"))
                    {
                        AchievedGoals.RemoveAt(i);
                    }
                    else
                    {
                        if (AchievedGoals[i] == "goal_bossDefeated")
                        {
                            AchievedGoals.RemoveAt(i);
                        }
                    }
                }
            }
            for (int i = _playerEvents.Count - 1; i >= 0; --i)
            {
                if (_playerEvents[i].Type == PlayerEvent.EventType.GoalAchieved)
                {
                    _playerEvents.RemoveAt(i);
                }
                else
                {
                    if (_playerEvents[i].Type == PlayerEvent.EventType.GoalReward)
                    {
                        _playerEvents.RemoveAt(i);
                    }
                    else
                    {
                        if (_playerEvents[i].Type == PlayerEvent.EventType.WorldsEnd)
                        {
                            _playerEvents.RemoveAt(i);
                        }
                    }
                }
            }
        }

        public void PostLoad(Game game)
        {

        }

        public void Save(Serializer serializer)
        {
            // Nullable strings are written as empty; Load turns an empty Vote back into null.
            serializer.Add(PrinceID ?? string.Empty);
            serializer.Add(DisplayName ?? string.Empty);
            serializer.Add(DisplayNameWithoutTitle ?? string.Empty);
            StatTracking.Save(serializer);
            StatTrackingForAchievements.Save(serializer);
            serializer.Add(CycleScore);
            serializer.Add(LastCycleScore);
            // Times are stored as raw Ticks without their kind; Load rebuilds them as UTC.
            serializer.Add(LastPlayerActionTime.Ticks);
            serializer.Add(JoinTime.Ticks);
            serializer.Add(IsHuman);
            serializer.Add(IsMentor);
            serializer.Add(IsCheater);
            serializer.Add(IsAdmin);
            serializer.Add(IsTest);
            serializer.Add(IsEditor);
            serializer.Add(IsJoinable);
            serializer.Add(HasBeenPlaying);
            serializer.Add(HasUnseenChat);
            CurrencySetPlayer.Save(serializer);
            // Each collection is prefixed with its count so Load knows how many items follow.
            serializer.Add(_bannedTowers.Count);
            foreach (var bannedTower in _bannedTowers)
            {
                bannedTower.Save(serializer);
            }
            serializer.Add(Vote ?? string.Empty);
            serializer.Add(_playerEventNextID);
            serializer.Add(_playerEvents.Count);
            foreach (var playerEvent in _playerEvents)
            {
                // The type name goes ahead of each event's body so Load can create the right
                // subclass before reading the body.
                serializer.Add(playerEvent.Type.ToString());
                playerEvent.Save(serializer);
            }
            serializer.Add(AchievedGoals.Count);
            foreach (var goalKey in AchievedGoals)
            {
                serializer.Add(goalKey);
            }
            serializer.Add(HasBeenGivenPreviousGroupGoals);

            // Purchase counts sit after the goal data; Load reads them in this slot only for
            // versions from PlayerResourceSetStoresPurchasedResources on.
            PurchasedResourceSet.Save(serializer);
            serializer.Add(_unplacedChatStack.Count);
            foreach (var entry in _unplacedChatStack)
            {
                entry.Save(serializer);
            }

            serializer.Add(_lastGoldUpdate.Ticks);
            serializer.Add(Invitation);
            serializer.Add(InvitedBy);
            serializer.Add(InvitedName);
            serializer.Add(InviteExpires.Ticks);
            serializer.Add(NumMiniBossesHelpedToDefeat);
            serializer.Add(PrevStarsOnMap);
            serializer.Add(AbandonedBy ?? string.Empty);
            serializer.Add(AbandonedByDisplayName ?? string.Empty);
            serializer.Add(AbandonedIncome);
            serializer.Add(AbandonedTrade);
            serializer.Add(AbandonedContribution);
            serializer.Add(MaxIncome);
            serializer.Add(MaxGroupIncome);
            serializer.Add(MajorGoodSource);
            serializer.Add(MinorGoodSource);
            Snapshot.Save(serializer);
        }

        /// <summary>
        /// Reads back in Save's order. Fields added later are read only at or above their version,
        /// and fields that were dropped are read and thrown away below theirs, which keeps the
        /// stream aligned. Fields a version lacks keep the constructor values or get explicit
        /// defaults. Banned towers are appended to the current list rather than replacing it.
        /// </summary>
        public void Load(Serializer serializer)
        {
            // Streams older than AddedGroupGoalHints4 start with an extra string, which is thrown
            // away.
            if (serializer.SaveVersion < SaveVersion.AddedGroupGoalHints4)
            {
                serializer.GetString();
            }

            // Load Player data
            PrinceID = serializer.GetString();

            DisplayName = serializer.GetString();
            if (serializer.SaveVersion >= SaveVersion.AddedRecentFlagsToPlayerCache)
            {
                DisplayNameWithoutTitle = serializer.GetString();
            }

            if (serializer.SaveVersion >= SaveVersion.AddedStatTrackingForPlacementAchievement)
            {
                StatTracking.Load(serializer);
                StatTrackingForAchievements.Load(serializer);
            }

            // Before AddedBumpsPlayerFileName an int filled this slot and CycleScore was not
            // stored, so it stays as it was.
            if (serializer.SaveVersion < SaveVersion.AddedBumpsPlayerFileName)
            {
                serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.AddedBumpsPlayerFileName)
            {
                CycleScore = serializer.GetInt();
            }

            LastCycleScore = serializer.GetInt();

            if (serializer.SaveVersion >= SaveVersion.AddedGroupGoals3)
            {
                LastPlayerActionTime = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
            }
            else
            {
                LastPlayerActionTime = DateTime.MinValue;
            }
            if (serializer.SaveVersion >= SaveVersion.AddedJoinMissionThroughJoinIdol)
            {
                JoinTime = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
            }
            else
            {
                JoinTime = DateTime.MinValue;
            }

            // Streams older than TutorialEnding1 carry one more int here, which is skipped.
            if (serializer.SaveVersion < SaveVersion.TutorialEnding1)
            {
                serializer.GetInt();
            }

            // Older saves leave IsHuman and IsMentor at their constructor values.
            if (serializer.SaveVersion >= SaveVersion.AddedCasualBossMatch)
            {
                IsHuman = serializer.GetBoolean();
            }
            if (serializer.SaveVersion >= SaveVersion.AddedMentoringJoin)
            {
                IsMentor = serializer.GetBoolean();
            }

            // IsCheater is present in every supported version, so it is read unconditionally.
            IsCheater = serializer.GetBoolean();
            if (serializer.SaveVersion >= SaveVersion.AddedAdminToPlayerCache)
            {
                IsAdmin = serializer.GetBoolean();
            }
            if (serializer.SaveVersion >= SaveVersion.AddedTestToPlayerCache)
            {
                IsTest = serializer.GetBoolean();
            }
            if (serializer.SaveVersion >= SaveVersion.AddedEditorToPlayerCache)
            {
                IsEditor = serializer.GetBoolean();
            }
            if (serializer.SaveVersion >= SaveVersion.AddedGroupGoals2)
            {
                IsJoinable = serializer.GetBoolean();
            }
            if (serializer.SaveVersion >= SaveVersion.AddedServerPlayingFlags)
            {
                HasBeenPlaying = serializer.GetBoolean();
            }
            else
            {
                // Before the flag existed, any player with a PrinceID counts as having played.
                if (!string.IsNullOrEmpty(PrinceID))
                {
                    HasBeenPlaying = true;
                }
            }
            if (serializer.SaveVersion >= SaveVersion.AddedChatHistoryHint)
            {
                HasUnseenChat = serializer.GetBoolean();
            }
            else
            {
                // Trigger the hint once for existing users
                HasUnseenChat = true;
            }

            CurrencySetPlayer.Load(serializer);

            // Old streams hold a resource set here; it is read into a throwaway object only to
            // move past it.
            if (serializer.SaveVersion < SaveVersion.AddedVictoryCyclesRemaining)
            {
                var resourceSet = new ResourceSet();
                resourceSet.Load(serializer);
            }

            if (serializer.SaveVersion >= SaveVersion.CostRampImproved)
            {
                // Zones already expired at load time are read and discarded, so only active bans
                // come back.
                var numBannedTowers = serializer.GetInt();
                var now = DateTime.UtcNow;
                while (numBannedTowers > 0)
                {
                    --numBannedTowers;
                    var bannedTower = new BannedTower();
                    bannedTower.Load(serializer);
                    if (now < bannedTower.ExpireTime)
                    {
                        _bannedTowers.Add(bannedTower);
                    }
                }
            }

            Vote = serializer.GetString();
            // Empty means "not voted", which maps back to null as documented on Vote.
            if (string.IsNullOrEmpty(Vote)) Vote = null;

            _playerEventNextID = serializer.GetInt();
            var numPlayerEvents = serializer.GetInt();
            _playerEvents.Clear();
            for (var iPlayerEvent = 0; iPlayerEvent < numPlayerEvents; ++iPlayerEvent)
            {
                // Enum.Parse throws on an unknown type name; PlayerEvent.Create builds the
                // matching subclass, whose Load reads the body.
                var playerEventType = (PlayerEvent.EventType)Enum.Parse(typeof (PlayerEvent.EventType), serializer.GetString());
                var playerEvent = PlayerEvent.Create(playerEventType);
                if (playerEvent != null)
                {
                    playerEvent.Load(serializer);
                    // ShowTutorialCity events are read in full, which keeps the stream aligned,
                    // and then left out of the queue.
                    if (playerEvent as PlayerEventShowTutorialCity != null)
                    {
                        // Not needed any more
                        continue;
                    }
                    _playerEvents.Add(playerEvent);
                }
            }

            // Only streams between AddedPlayerCachesForGoals and FixedStarHints hold this string.
            if (serializer.SaveVersion >= SaveVersion.AddedPlayerCachesForGoals && serializer.SaveVersion < SaveVersion.FixedStarHints)
            {
                serializer.GetString(); // GoalHintKey - cleanup for a server side cache system that wasn't properly shared, also replaced by HasBeenGivenPreviousGroupGoals
            }

            // Replaces the constructor's list; saves older than AddedAchievedGoals end up with no
            // goals.
            AchievedGoals = new List<string>();
            if (serializer.SaveVersion >= SaveVersion.AddedAchievedGoals)
            {
                var goalCount = serializer.GetInt();
                for (var iGoal = 0; iGoal < goalCount; ++iGoal)
                {
                    AchievedGoals.Add(serializer.GetString()); //some goals may be lost if there was a data corruption issue, but shouldn't be too many
                }
            }
            if (serializer.SaveVersion >= SaveVersion.AddedGroupGoalHints2)
            {
                HasBeenGivenPreviousGroupGoals = serializer.GetBoolean();
            }
            else
            {
                HasBeenGivenPreviousGroupGoals = true;
            }


            // Load PurchaseIncrements

            if (serializer.SaveVersion < SaveVersion.AddedStatTrackingForPlacementAchievement)
            {
                // Older streams keep purchase data in layouts that BackCompatLoad1 reads and
                // throws away.
                BackCompatLoad1(serializer);
            }

            // Counts start empty. Between CurrencySet and
            // PlayerResourceSetStoresPurchasedResources the old category data is read and
            // discarded, and FixupForOldSaves rebuilds the counts from the world.
            PurchasedResourceSet = new ResourceSet();
            if (serializer.SaveVersion >= SaveVersion.PlayerResourceSetStoresPurchasedResources)
            {
                PurchasedResourceSet.Load(serializer);
            }
#pragma warning disable 612,618
            else if (serializer.SaveVersion >= SaveVersion.CurrencySet)
            {
                int numCategories = serializer.GetInt();
                for (var iCategory = 0; iCategory < numCategories; ++iCategory)
                {
                    serializer.GetString();

                    var numResources = serializer.GetInt();
                    for (var i = 0; i < numResources; ++i)
                    {
                        serializer.GetInt();
                    }
                }
            }
#pragma warning restore 612,618

            // Newer streams store full ChatStackEntry records; older ones store only the chat
            // entries, which are wrapped with a null seen-state.
            _unplacedChatStack = new List<ChatStackEntry>();
            if (serializer.SaveVersion >= SaveVersion.AddedUnplacedChatStack)
            {
                if (serializer.SaveVersion >= SaveVersion.AddedUnplacedChatStackSeenUpdates)
                {
                    int count = serializer.GetInt(); // chatLogStack
                    for (var iStackEntry = 0; iStackEntry < count; ++iStackEntry)
                    {
                        var entry = new ChatStackEntry();
                        entry.Load(serializer);
                        _unplacedChatStack.Add(entry);
                    }
                }
                else
                {
                    int count = serializer.GetInt(); // chatLogStack
                    for (var iDequeue = 0; iDequeue < count; ++iDequeue)
                    {
                        List<ChatEntry> unplacedChatEntryDeque  = new List<ChatEntry>();
                        int numChatEntries = serializer.GetInt(); // chatLog
                        for (var iChat = 0; iChat < numChatEntries; ++iChat)
                        {
                            var chatEntry = new ChatEntry();
                            chatEntry.Load(serializer);
                            unplacedChatEntryDeque.Add(chatEntry);
                        }
                        _unplacedChatStack.Add(new ChatStackEntry(null, unplacedChatEntryDeque));
                    }
                }
            }
            if (serializer.SaveVersion >= SaveVersion.AddedLastGoldUpdateTime)
            {
                // PeekLong looks without consuming: a non-zero value is the gold timestamp, while
                // zero marks a layout of three strings and a long, all of which are consumed.
                var peek = serializer.PeekLong();
                if (peek != 0)
                {
                    _lastGoldUpdate = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
                }
                else
                {
                    // Add placeholder for 2 first day players
                    serializer.GetString();
                    serializer.GetString();
                    serializer.GetString();
                    serializer.GetLong();
                    _lastGoldUpdate = DateTime.UtcNow;
                }
            }
            else
            {
                _lastGoldUpdate = DateTime.UtcNow;
            }

            // Optimization - premit gold
            _lastGoldUpdate = DateTime.UtcNow;
            // Both gold timestamps are set equal to now, so UpdateGold's interval and 2000 ms
            // throttle start fresh after a load.
            _lastGoldUpdateCall = _lastGoldUpdate;

            // Without stored invitation data, the defaults match the constructor's.
            if (serializer.SaveVersion >= SaveVersion.AddedInviteToPrince)
            {
                Invitation = serializer.GetString();
                InvitedBy = serializer.GetString();
                InvitedName = serializer.GetString();
                InviteExpires = new DateTime(serializer.GetLong(), DateTimeKind.Utc);
            }
            else
            {
                Invitation = string.Empty;
                InvitedBy = string.Empty;
                InvitedName = "Somebody";
                InviteExpires = DateTime.MinValue;
             }

            if (serializer.SaveVersion >= SaveVersion.AddedMoreInterestingMiniBossActivity)
            {
                this.NumMiniBossesHelpedToDefeat = serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.AddedStarHint)
            {
                PrevStarsOnMap = serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.SerializedAbandonedScore)
            {
                AbandonedBy = serializer.GetString();
                AbandonedByDisplayName = serializer.GetString();
            }
            else
            {
                AbandonedBy = string.Empty;
                AbandonedByDisplayName = string.Empty;
            }

            // Older saves keep the abandoned scores at 0.
            if (serializer.SaveVersion >= SaveVersion.AbandonedIncomeFixed)
            {
                AbandonedIncome = serializer.GetInt();
                AbandonedTrade = serializer.GetInt();
                AbandonedContribution = serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.MaxIncomeSerialized)
            {
                MaxIncome = serializer.GetInt();
                MaxGroupIncome = serializer.GetInt();
            }

            if (serializer.SaveVersion >= SaveVersion.MajorMinorGoodSource)
            {
                MajorGoodSource = serializer.GetString();
                MinorGoodSource = serializer.GetString();
            }

            // Always a fresh snapshot, filled only when the stream is new enough to contain one.
            Snapshot = new PlayerSnapshot();
            if (serializer.SaveVersion >= SaveVersion.PlayerSnapshot)
            {
                Snapshot.Load(serializer);
            }
        }

        public void FixupForOldSaves(Game game, SaveVersion saveVersion)
        {
            // Saves that already store purchase counts need nothing. For older ones, purchase
            // counts are rebuilt from the world, so the world objects must already be loaded.
            // Saves without a gold timestamp also get game.LastTime as their accrual point.
            if (saveVersion >= SaveVersion.PlayerResourceSetStoresPurchasedResources)
            {
                return;
            }
            if (saveVersion < SaveVersion.AddedLastGoldUpdateTime)
            {
                // No need to mint gold for players from beyond the grave.
                _lastGoldUpdate = game.LastTime;
            }

            // Since the cost util server improvements were added, gold ramps really are per
            // player, not universal. So we can just increment the quantity by 1 here, if the
            // player hadn't placed any yet.

            PurchasedResourceSet = new ResourceSet();
            // Counts each live, owned, non-tutorial, non-ghost, unlocked, player-placeable object
            // once per blueprint; e.g. 3 live towers plus 1 ghost give a count of 3, so the next
            // tower costs step 3.
            foreach (var wo in game.WorldObjectsMgr.AllWorldObjects)
            {
                if (wo.PlayerIndex != PlayerIndex) continue;
                if (wo.IsTutorialObject) continue;
                if (wo.IsGhost) continue;
                if (wo.WorldObjectState != WorldObjectState.Alive) continue;
                var terrainObject = wo as TerrainObject;
                // Locked terrain objects are left out, as are editor placements, which
                // PlaceResource locks.
                if (terrainObject != null && terrainObject.Locked) continue;
                var desc = wo.WODesc;
                if (!desc.IsPlaceableByPlayer) continue;
                AddToPurchaseIncrement(desc.Key);
            }
        }

        /// <summary>
        /// Back compat loading
        /// </summary>
        /// <param name="serializer"></param>
        public void BackCompatLoad1(Serializer serializer)
        {
            // Only moves the stream forward and keeps nothing. Before PlayersTrackTheirPurchases2
            // there are two key/int maps (only from PlayerHasProductionIncrements on); later there
            // are category-keyed maps. Versions from PlayerPurchaseResourceSetBackupSupport on add
            // two more key/int lists. Load calls this only below
            // AddedStatTrackingForPlacementAchievement.
            if (serializer.SaveVersion < SaveVersion.PlayersTrackTheirPurchases2)
            {
                if (serializer.SaveVersion >= SaveVersion.PlayerHasProductionIncrements)
                {
                    var count = serializer.GetInt(); // _productionIncrements
                    for (var i = 0; i < count; ++i)
                    {
                        serializer.GetString(); // key
                        serializer.GetInt(); // value
                    }
                    count = serializer.GetInt(); // _movementIncrements
                    for (var i = 0; i < count; ++i)
                    {
                        serializer.GetString(); // key
                        serializer.GetInt(); // value
                    }
                }
            }
            else
            {
                var count = serializer.GetInt(); // _purchaseIncrements
                for (var iPurchase = 0; iPurchase < count; ++iPurchase)
                {
                    serializer.GetString(); // category
                    var innerCount = serializer.GetInt(); // innerCount
                    for (var i = 0; i < innerCount; ++i)
                    {
                        serializer.GetString(); // key
                        serializer.GetInt(); // value
                    }
                }
            }

            if (serializer.SaveVersion >= SaveVersion.PlayerPurchaseResourceSetBackupSupport)
            {
                var count = serializer.GetInt();
                for (var i = 0; i < count; ++i)
                {
                    serializer.GetString();
                    serializer.GetInt();
                }
                count = serializer.GetInt(); // backup resourceSet count
                for (var i = 0; i < count; ++i)
                {
                    serializer.GetString();
                    serializer.GetInt();
                }
            }
        }
    }
}
