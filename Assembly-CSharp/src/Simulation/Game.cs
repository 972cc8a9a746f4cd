/*
 * Holds the full state of one simulated game and drives it: players, world, object and goods
 * managers, timing and pause state, chat and an event log. Callers turn wall-clock time into cycle
 * ticks with UpdateCycleAccums. A day cycle runs as BeginCycle, then ProcessCycleStep until it
 * returns false, then EndCycle; a night runs as BeginNightCycle, ProcessNightStep and
 * EndNightCycle. Outside code subscribes to private events through the Add and Set methods, and
 * those events fire through the matching Trigger methods. A game is built fresh from a map, from a
 * serialized map layout, or from a full save; for full saves, Save and the serializer constructor
 * must handle the same fields in the same order, and BackCompatLoad reads older layouts.
 */
#undef GAMEDEBUG
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace LanleVo.Simulation
{
    public class Game
    {
        /// <summary>
        /// Once the event log passes this count, LogGameEvent drops the oldest half (512 entries),
        /// so after each call the log holds at most 1024 entries.
        /// </summary>
        private const int MaxGameEventLogSize = 1024;

        /// <summary>
        /// Starts at 0 after construction, but ClearCyclesToCredit sets it to 1, so a cleared value
        /// differs from a freshly built game's value.
        /// </summary>
        public int CyclesToCredit { get; private set; }

        /// <summary>
        /// The order matters: live scores of active humans are pushed into GameDescription before
        /// UpdateFinalScore and EndGame run on the description.
        /// </summary>
        public void EndGame( bool wonTheGame )
        {
            UpdateScoresToDescription();
            GameDescription.UpdateFinalScore();
            GameDescription.EndGame( wonTheGame );
        }

        // Misc data
        public DateTime LastTime { get; set; }
        /// <summary>
        /// Leftover wall-clock milliseconds not yet turned into cycle ticks; after each
        /// UpdateCycleAccums it is less than one GetMoveTiming interval.
        /// </summary>
        public double TimeAccum { get; set; }
        /// <summary>
        /// Whole cycle ticks earned from elapsed time. This class only adds to it, and it is
        /// zeroed, together with TimeAccum, whenever Paused is assigned.
        /// </summary>
        public int CycleTicksAccum { get; set; }
        
        // Big DB objects
        public GameDescription GameDescription { get; private set; }
        public Config Config { get; private set; }
        public Player[] Players { get; private set; }

        // Various "managers" for holding game objects
        public World World { get; private set; }
        public WorldObjectsMgr WorldObjectsMgr { get; private set; }
        public GoodsMgr GoodsMgr { get; private set; }
        public GlobalChatMgr GlobalChatMgr { get; private set; }
        public GoldenDropMgr GoldenDropMgr { get; private set; }

        public int PlayerStartingGold { get; private set; }
        public int PlayerGoldCap { get; private set; }
        public int MentorStartingGold { get; private set; }

        public int GameCycle { get; set; }
        public float GameAnimationTimer { get; set; }

        // Editing
        public string EditOwner { get; set; }
        public EditorConfigOverrides EditorConfigOverrides { get; private set; }
        public EditorGameOverrides EditorGameOverrides { get; private set; }

        // For client game: server said more for me
        public bool ResourceUpdateWait { get; set; }

        // Useful things for situations where we need to send stuff to clients
        public List<WOAnt> LoopList { get; private set; }

        /// <summary>
        /// True as soon as any mentor slot is not active. Edit mode and map testing never need a
        /// mentor, and a game with no mentor slots returns false.
        /// </summary>
        public bool CheckIfGameNeedsMentor()
        {
            if (IsEditMode || MapTesting)
                return false;

            foreach (Player player in Players)
            {
                if (!player.IsMentor)
                {
                    continue;
                }

                if (!player.IsActive)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddOnFillResourcesFromPrinceDesc(OnFillResourcesFromPrinceDesc onFillResourcesFromPrinceDesc)
        {
            OnFillResourcesFromPrinceDesc += onFillResourcesFromPrinceDesc;
        }
        public void RemoveOnFillResourcesFromPrinceDesc(OnFillResourcesFromPrinceDesc onFillResourcesFromPrinceDesc)
        {
            OnFillResourcesFromPrinceDesc -= onFillResourcesFromPrinceDesc;
        }

        /// <summary>
        /// Subscribers add resource names for the player into the caller's set; with no subscriber
        /// the set is left as it was passed in.
        /// </summary>
        public void FillResourcesFromPrinceDesc(Player player, HashSet<String> resources)
        {
            if (OnFillResourcesFromPrinceDesc != null)
            {
                OnFillResourcesFromPrinceDesc(player, resources);
            }
        }


        public void AddHasAccessToRecipe(HasAccessToRecipe hasAccessToRecipe)
        {
            HasAccessToRecipe += hasAccessToRecipe;
        }
        public void RemoveHasAccessToRecipe(HasAccessToRecipe hasAccessToRecipe)
        {
            HasAccessToRecipe -= hasAccessToRecipe;
        }
        /// <summary>
        /// The subscribed delegate alone decides, given the player's PrinceID. With no subscriber
        /// every recipe is refused, and with several subscribers a multicast delegate returns only
        /// the last one's result.
        /// </summary>
        public bool PlayerHasAccessToRecipe(Player player, String goodKey, String goodSubKey, int goodLevel)
        {
            if (HasAccessToRecipe != null)
            {
                return HasAccessToRecipe(player.PrinceID, goodKey, goodSubKey, goodLevel);
            }

            return false;
        }

        /// <summary>
        /// These events stay private, so outside code subscribes only through the Add, Remove and
        /// Set methods and fires them only through the Trigger methods below.
        /// </summary>
        private event OnFillResourcesFromPrinceDesc OnFillResourcesFromPrinceDesc;
        private event HasAccessToRecipe HasAccessToRecipe;

        private event OnMiniBossEvent OnMiniBossEvent;
        private event OnGoalRewarded OnGoalRewarded;
        private event OnGameLeft OnGameLeft;
        private event OnPrinceKicked OnPrinceKicked;
        private event OnSyncToPrince OnSyncToPrince;
        private event OnConsumeItem OnConsumeItem;
        private event OnCycleSync OnCycleSync;
        private event OnGameInvite OnGameInvite;
        private event OnGameInviteByEmail OnGameInviteByEmail;
        private event OnCancelGameInvite OnCancelGameInvite;
        private event OnGameInviteCompleted OnGameInviteCompleted;
        private event OnRewardXp OnRewardXp;
        private event OnMapEditRequested OnMapEditRequested;
        private event OnMapTestToggled OnMapTestToggled;
        private event OnServerEditAckReceived OnServerEditAckReceived;
        private event OnGoldenGoodDrop OnGoldenGoodDrop;
        private event OnPlayerResourceUpdateReceived OnPlayerResourceUpdateReceived;

        // Per play session data
        public void UpdateEditorOverrides(EditorConfigOverrides configOverrides, EditorGameOverrides gameOverrides)
        {
            // Both override objects are replaced, and the config is handed the new config
            // overrides object.
            EditorConfigOverrides = configOverrides;
            EditorGameOverrides = gameOverrides;
            Config.SetEditorConfigOverrides(EditorConfigOverrides);
        }

        /// <summary>
        /// Ignored outside edit mode, so play and map-test sessions keep the MapDesc they started
        /// with.
        /// </summary>
        public void UpdateMapDesc(MapDesc mapDesc)
        {
            if (this.IsEditMode == false)
            {
                return;
            }

            this.MapDesc = mapDesc;
        }

        /// <summary>
        /// True only when the population segment is "Map" and map testing is off; toggling testing
        /// flips this without touching the description.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                if (GameDescription.PopulationSegment != "Map")
                    return false;

                return MapTesting == false;
            }
        }

        /// <summary>
        /// Equal to CurrCycleIncrement. Save writes it, but the loader reads it into a local that
        /// is thrown away, because CurrCycleIncrement is restored earlier from its own field.
        /// </summary>
        public int GameTicks
        {
            get
            {
                return CurrCycleIncrement;
            }
        }

        public DateTime GameStart { get; private set; }
        public DateTime GameEnd { get { return GameDescription.GameOverTime; } }
        public TimeSpan TimeRemaining { get; private set; }

        /// <summary>
        /// The game counts as over once the description holds any GameOverTime other than
        /// DateTime.MinValue.
        /// </summary>
        public bool GameIsOver { get { return GameDescription.GameOverTime != DateTime.MinValue; } }

        public int NumPlayersWhoContributedToWin { get; private set; }

        public int CurrCycleIncrement { get; set; }
        public int CurrCycleIncrementAcrossPhases { get; set; }

        public bool ForceWin { get; set; }
        public int CurrRewardKey { get; set; }

        // Careful! This can get set to null due to how we handle editing. Best way to check null is via the GameDescription.PopulationSegment.
        public MapDesc MapDesc { get; private set; }
        /// <summary>
        /// Returns the first boss in the map's list, or null when there is no MapDesc or the list
        /// is empty.
        /// </summary>
        public MapBossDesc GetPrimaryBoss()
        {
            if (this.MapDesc == null)
            {
                return null;
            }

            if (MapDesc.MapBossDescs.Count == 0)
            {
                return null;
            }

            return MapDesc.MapBossDescs[0];
        }
        public GameUseFlags GameUse { get; private set; }
        /// <summary>
        /// Each test masks GameUse with one flag and compares the result, so flags combine freely,
        /// as in BinaryCopyForScoreUpdater, which ORs IsScoreUpdater into the source game's flags.
        /// </summary>
        public bool IsTutorial { get { return (GameUse & GameUseFlags.IsTutorial) == GameUseFlags.IsTutorial; } }
        public bool IsScoreUpdater { get { return (GameUse & GameUseFlags.IsScoreUpdater) == GameUseFlags.IsScoreUpdater; } }
        public bool IsServer { get { return (GameUse & GameUseFlags.IsServer) == GameUseFlags.IsServer; } }

        public void SetCyclesToCredit( int num )
        {
            CyclesToCredit = num;
        }
        public void ClearCyclesToCredit()
        {
            CyclesToCredit = 1;
        }

        private List<ChatMessage> ChatMessages { get; set; }

        // Used for dumping relevant game 
        private readonly List<string> _gameEventLog = new List<string>();
        public readonly List<string> FreeBuildings = new List<string>();
        public List<string> GameEventLog { get { return _gameEventLog; } }

        /// <summary>
        /// Each entry is prefixed with a fixed tag string. Example: adding the 1025th entry removes
        /// entries 0 to 511, leaving 513 with the oldest first.
        /// </summary>
        public void LogGameEvent(string str)
        {
            _gameEventLog.Add(string.Format("{0} : {1}", "0.209.140117.1", str));

            if (_gameEventLog.Count > MaxGameEventLogSize)
            {
                _gameEventLog.RemoveRange(0, MaxGameEventLogSize/2);
            }
        }

        public bool MapTesting { get; private set; }
        /// <summary>
        /// Entering test mode prepares objects for testing, places the harvestables and mini-bosses
        /// the map asks for, and applies overrides and zeroed cost ramps to each player, all before
        /// the flag is set. Leaving test mode asks the manager to clear test state. Subscribed
        /// listeners are told the new value in both directions.
        /// </summary>
        public void ToggleMapTesting()
        {
            if (!MapTesting)
            {
                WorldObjectsMgr.SetupForTesting();
                // Passes no error log, and the build result is not checked here.
                DoBuildWorldPostLoad(null);

                foreach (Player player in Players)
                {
                    player.ApplyOverrides(this, false);
                    player.ZeroOutCostRamps();
                }

                MapTesting = true;
            }
            else
            {
                WorldObjectsMgr.ClearPostTesting(this);

                MapTesting = false;
            }

            TriggerOnMapTestToggled(MapTesting);
        }

        /// <summary>
        /// Taken from the description for new games and from the stream for loaded ones; LoadForMap
        /// overwrites it with the map layout's seed.
        /// </summary>
        public int RandomSeed { get; private set; }
        /// <summary>
        /// Drawn from a Random created without a seed for each new game, so two fresh games can
        /// differ; saves carry this value, so a reloaded game keeps it.
        /// </summary>
        public float RandForConfigSet { get; private set; }
        public int PlayerActionChangeCounter { get; set; }

        public bool InfiniteDay { get; private set; }
        public void SetInfiniteDay(bool onoff)
        {
            InfiniteDay = onoff;
        }

        public bool DoForceBreakFromProcessing { get; private set; }
        /// <summary>
        /// A latch: it stays set until ClearForceBreakFromProcessing is called, and nothing in this
        /// class clears it on its own.
        /// </summary>
        public void ForceBreakFromProcessing()
        {
            DoForceBreakFromProcessing = true;
        }
        public void ClearForceBreakFromProcessing()
        {
            DoForceBreakFromProcessing = false;
        }

        /// <summary>
        /// Handlers go into a private multicast event, and TriggerOnProcessedCycle invokes them in
        /// subscription order, passing this game.
        /// </summary>
        public void AddProcessedDayCycleHandler( System.Action<Game> handler )
        {
            OnProcessedDayCycle += handler;
        }
        public void RemoveProcessedDayCycleHandler( System.Action<Game> handler )
        {
            OnProcessedDayCycle -= handler;
        }
        private event System.Action<Game> OnProcessedDayCycle;
        public void TriggerOnProcessedCycle()
        {
            if( OnProcessedDayCycle != null )
                OnProcessedDayCycle( this );
        }

        // Editor/Sim Menu -- speed control
        public int SpeedMultiplier { 
            get
            {
                return _speedMultiplier;
            }
            set
            {
                _speedMultiplier = value;
            }
        }
        /// <summary>
        /// Only ever incremented; this class neither resets it nor saves it.
        /// </summary>
        public int CycleResetCounter { get; private set; }
        public void IncrementCycleResetCounter()
        {
            ++CycleResetCounter;
        }
        /// <summary>
        /// Arms a one-shot pause at the given across-phases cycle and unpauses now. The Paused
        /// getter fires only when the counter equals that cycle exactly, so a counter that jumps
        /// past it never pauses.
        /// </summary>
        public void SetPauseCycle(int cycle)
        {
            _pauseCycle = cycle;
            Paused = false;
        }

        // Editor/Sim Menu - pausing
        public bool Paused
        {
            // Reading Paused can change state: on the armed cycle it disarms the pause, resets
            // speed to 1 and sets Paused through the setter.
            get
            {
                if( _pauseCycle >= 0 && CurrCycleIncrementAcrossPhases == _pauseCycle )
                {
                    _pauseCycle = -1;
                    _speedMultiplier = 1;
                    Paused = true;
                }
                return _paused;
            }
            set
            {
                // Every assignment zeroes both accumulators and restarts LastTime at the current
                // time, so the next UpdateCycleAccums measures only from this moment and time
                // spent paused is not turned into ticks. Assigning the same value again still
                // resets them.
                _paused = value;

                TimeAccum = 0;
                CycleTicksAccum = 0;
                LastTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Moving GameStart later shortens the elapsed time CheckEndOfGame sees and pushes the
        /// capped end in UpdateCycleAccums later. Example: adding one hour to a game with two hours
        /// left leaves three.
        /// </summary>
        public void CheatAddToGameStart(TimeSpan timespan)
        {
            GameStart += timespan;
        }

        public void AddGoalRewardedHandler(OnGoalRewarded onGoalRewarded)
        {
            OnGoalRewarded += onGoalRewarded;
        }

        public void AddOnGameLeftHandler(OnGameLeft onGameLeft)
        {
            OnGameLeft += onGameLeft;
        }

        public void AddOnPrinceKickedHandler(OnPrinceKicked onPrinceKicked)
        {
            OnPrinceKicked += onPrinceKicked;
        }

        public void AddCycleSyncHandler( OnCycleSync onCycleSync )
        {
            OnCycleSync += onCycleSync;
        }

        public void AddGameInviteHandler( OnGameInvite onGameInvite )
        {
            OnGameInvite += onGameInvite;
        }

        public void AddGameInviteByEmailHandler( OnGameInviteByEmail onGameInviteByEmail )
        {
            OnGameInviteByEmail += onGameInviteByEmail;
        }

        public void AddCancelGameInviteHandler( OnCancelGameInvite onCancelGameInvite )
        {
            OnCancelGameInvite += onCancelGameInvite;
        }

        public void AddGameInviteCompletedHandler( OnGameInviteCompleted onGameInviteCompleted )
        {
            OnGameInviteCompleted += onGameInviteCompleted;
        }

        public void AddSyncToPrinceHandler( OnSyncToPrince onSyncToPrince )
        {
            OnSyncToPrince += onSyncToPrince;
        }

        public void AddGoldenGoodDropHandler(OnGoldenGoodDrop onGoldenGoodDrop)
        {
            OnGoldenGoodDrop += onGoldenGoodDrop;
        }

        public void AddConsumeItemHandler( OnConsumeItem onConsumeItem)
        {
            OnConsumeItem += onConsumeItem;
        }

        public void AddMiniBossEvent(OnMiniBossEvent onMiniBossEvent)
        {
            OnMiniBossEvent += onMiniBossEvent;
        }

        public void AddRewardXpEvent(OnRewardXp onRewardXp)
        {
            OnRewardXp += onRewardXp;
        }

        public void AddMapEditRequestedEvent(OnMapEditRequested onMapEditRequested)
        {
            OnMapEditRequested += onMapEditRequested;
        }

        public void AddMapTestToggled(OnMapTestToggled onMapTestToggled)
        {
            OnMapTestToggled += onMapTestToggled;
        }

        public void AddServerEditAckReceived(OnServerEditAckReceived onServerEditAckReceived)
        {
            OnServerEditAckReceived += onServerEditAckReceived;
        }

        /// <summary>
        /// Replaces any earlier subscriber instead of adding to it, so only the delegate passed
        /// here stays subscribed.
        /// </summary>
        public void SetOnPlayerResourceUpdateReceived(OnPlayerResourceUpdateReceived onPlayerResourceUpdateReceived)
        {
            OnPlayerResourceUpdateReceived = null;
            OnPlayerResourceUpdateReceived += onPlayerResourceUpdateReceived;
        }

        public void ClearOnPlayerResourceUpdateReceived()
        {
            OnPlayerResourceUpdateReceived = null;
        }

        /// <summary>
        /// Like every Trigger method here, it does nothing when no handler is subscribed.
        /// </summary>
        public void TriggerOnPlayerResourceUpdateReceived(String princeId)
        {
            if (OnPlayerResourceUpdateReceived != null)
            {
                OnPlayerResourceUpdateReceived(princeId);
            }
        }

        public void TriggerServerEditAckReceived(String ack)
        {
            if (OnServerEditAckReceived != null)
            {
                OnServerEditAckReceived(ack);
            }
        }

        public void TriggerOnMapTestToggled(bool testing)
        {
            if (OnMapTestToggled != null)
            {
                OnMapTestToggled(testing);
            }
        }

        public void TriggerOnRewardXpEvent(XPReward xpReward)
        {
            if (OnRewardXp != null)
            {
                OnRewardXp(xpReward);
            }
        }

        public void TriggerOnMapEditRequested(string playerDisplayName, string request)
        {
            if (OnMapEditRequested != null)
            {
                OnMapEditRequested(playerDisplayName, request);
            }
        }

        public void TriggerOnMiniBossEvent(String princeID, String miniBoss, MiniBossEvent miniBossEvent)
        {
            if (OnMiniBossEvent != null)
            {
                OnMiniBossEvent(princeID, miniBoss, miniBossEvent);
            }
        }

        public void TriggerOnGoalRewarded(String princeID, String[] playerRewards, int goldReward)
        {
            if (OnGoalRewarded != null)
            {
                OnGoalRewarded(princeID, playerRewards, goldReward);
            }
        }

        public void TriggerOnGameLeft(String princeID)
        {
            if (OnGameLeft != null)
            {
                OnGameLeft(princeID);
            }
        }
        public void TriggerOnPrinceKicked(String princeID)
        {
            if (OnPrinceKicked != null)
            {
                OnPrinceKicked(princeID);
            }
        }

        public void TriggerOnSyncToPrince(String princeID)
        {
            if (OnSyncToPrince != null)
            {
                OnSyncToPrince(princeID);
            }
        }

        public void TriggerOnGoldenGoodDrop(String princeID, string goodKey, int dropIndex)
        {
            if( OnGoldenGoodDrop != null )
            {
                OnGoldenGoodDrop( princeID, goodKey, dropIndex );
            }
        }

        public void TriggerOnGameInvite( String princeID, String invitedPrinceDisplayName, int invitedPlayerIndex)
        {
            if (OnGameInvite != null)
            {
                OnGameInvite(princeID, invitedPrinceDisplayName, invitedPlayerIndex);
            }
        }

        public void TriggerOnGameInviteByEmail(String princeID, String email, int invitedPlayerIndex)
        {
            if (OnGameInviteByEmail != null)
            {
                OnGameInviteByEmail(princeID, email, invitedPlayerIndex);
            }
        }

        public void TriggerOnGameInviteCompleted(String inviteID)
        {
            if (OnGameInviteCompleted != null)
            {
                OnGameInviteCompleted(inviteID);
            }
        }

        public void TriggerOnCancelGameInvite(String princeID, int invitedPlayerIndex)
        {
            if (OnCancelGameInvite != null)
            {
                OnCancelGameInvite(princeID, invitedPlayerIndex);
            }
        }

        public void TriggerOnConsumeItem(String princeID, string item)
        {
            if (OnConsumeItem != null)
            {
                OnConsumeItem(princeID, item);
            }
        }

        public void TriggerOnCycleSync(int cycleIncrement, int requestByPlayerIndex)
        {
            if (OnCycleSync != null)
            {
                OnCycleSync(cycleIncrement, requestByPlayerIndex);
            }
        }

        /// <summary>
        /// There is no upper bound; GetMoveTiming divides by the multiplier, which shortens the
        /// interval per tick, while DecreaseSimSpeed never goes below 1.
        /// </summary>
        public void IncreaseSimSpeed()
        {
            _speedMultiplier++;
        }

        public void DecreaseSimSpeed()
        {
            if (_speedMultiplier > 1)
            {
                _speedMultiplier--;
            }
        }

        public void ResetSimSpeed()
        {
            _speedMultiplier = 1;
        }

        /// <summary>
        /// False while the game is still running, even if the description's Won flag is already
        /// set.
        /// </summary>
        public bool WasVictorious()
        {
            if (GameIsOver == false)
            {
                return false;
            }

            return GameDescription.Won;
        }

        /// <summary>
        /// Index 0 is skipped along with negative indexes. For the given player, each destroyable
        /// TerrainObject they own is picked up at its location through Player.PickupResource.
        /// </summary>
        public void PickupPlayerTerrainObjects(int playerIndex)
        {
            if (playerIndex <= 0)
            {
                return;
            }

            Player player = GetPlayerByIndex(playerIndex);
            if (player == null)
            {
                return;
            }

            foreach (var worldObject in WorldObjectsMgr.AllWorldObjects)
            {
                if (worldObject.PlayerIndex != playerIndex)
                {
                    continue;
                }

                if (worldObject.WODesc.CanDestroy == false)
                {
                    continue;
                }

                var terrainObject = worldObject as TerrainObject;
                if (terrainObject == null)
                {
                    continue;
                }

                player.PickupResource(this, terrainObject.Loc);
            }
        }

        /// <summary>
        /// Clears the tutorial mark from each tutorial object the player owns and removes tutorial
        /// sell stores through Die. It then forces a creep grid rebuild and bumps the player's
        /// change counter. Every load runs this for each player.
        /// </summary>
        public void UnlockTutorialVillage(int playerIndex)
        {
            Player player = GetPlayerByIndex(playerIndex);
            if (player == null)
            {
                return;
            }

            foreach (var worldObject in WorldObjectsMgr.AllWorldObjects)
            {
                if (worldObject.PlayerIndex != playerIndex)
                {
                    continue;
                }

                if (worldObject.IsTutorialObject == false)
                {
                    continue;
                }

                worldObject.ClearAsTutorialObject();

                var sellStore = worldObject as WOSellStore;
                if (sellStore != null)
                {
                    sellStore.Die(this);
                }
            }

            World.CreepGrid.NeedsUpdate = true;
            World.CreepGrid.Update(this);
            player.ChangeCounter++;
        }

        /// <summary>
        /// Tutorials never end here. The allowed length is the description's GameLength plus the
        /// bonus hours, and TimeRemaining is that length minus the time elapsed since GameStart.
        /// </summary>
        public bool CheckEndOfGame()
        {
            // can't win in a tutorial, by design
            if (IsTutorial)
            {
                return false;
            }

            // Game will definitely end at this many hours! Bonuses will change us. And if they do... you might see some
            // odd times for game length. Just remember this rule: the game ends when CurrentGameLengthHours elapses after start.
            var currentGameLength = GameDescription.GameLength + new TimeSpan(_modifiableBonusGameLengthInHours.CurrValue, 0, 0);

            if (GameIsOver)
            {
                // For a finished game, the remaining time is fixed at the allowed length minus the
                // actual span from start to GameOverTime, and the end is reported whether or not
                // the map is timed.
                var realActualWALLTIMElengthOfGame = TimeSpan.FromTicks(GameEnd.Ticks - GameStart.Ticks);
                TimeRemaining = realActualWALLTIMElengthOfGame.Subtract( currentGameLength ).Negate();
                return true;
            }

            // Example: a 24 h length plus 2 bonus hours gives 26 h, so 27 h after GameStart the
            // remaining time is -1 h and a timed map ends. Untimed maps never end here, though
            // TimeRemaining still goes negative.
            DateTime currentTime = DateTime.UtcNow;
            TimeSpan lengthOfGame = TimeSpan.FromTicks( currentTime.Ticks - GameStart.Ticks );
            TimeRemaining = lengthOfGame.Subtract( currentGameLength ).Negate();

            if( ( TimeRemaining <= TimeSpan.Zero ) && MapDesc.TimedGame )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: a MoveTiming of 200 at speed 3 gives 66 ms per tick, because integer division
        /// drops the remainder; at speed 1 the config value comes back unchanged.
        /// </summary>
        public int GetMoveTiming()
        {
            if (SpeedMultiplier == 1)
            {
                return Config.MoveTiming;
            }

            return Config.MoveTiming / SpeedMultiplier;
        }

        public void SetSimTrace(bool onoff)
        {
            _enableSimTrace = onoff;
        }

        /// <summary>
        /// Writes every queued trace line, oldest first, to a file in a SimTraces folder under the
        /// working directory, named with the UTC time to the second, emptying the queue as it goes.
        /// With nothing queued it writes nothing and returns false; after writing, the queue is
        /// empty, so the final check is false as well.
        /// </summary>
        public bool DumpSimTrace()
        {
            if (_simTrace.Count == 0)
                return false;

            System.IO.Directory.CreateDirectory("SimTraces");
            string filename = "SimTrace_" + DateTime.UtcNow.ToString("yyyy-MM-dd-HH-mm-ss");
            using (StreamWriter w = new StreamWriter(System.IO.Path.Combine("SimTraces", filename)))
            {
                while (_simTrace.Count > 0)
                    w.WriteLine(_simTrace.Dequeue());
                w.Flush();
            }

            return _simTrace.Count > 0;
        }

        /// <summary>
        /// Lines are queued only while tracing is on, and they stay in memory until DumpSimTrace
        /// writes them out.
        /// </summary>
        public void SimTrace( string str )
        {
            if (_enableSimTrace == false)
            {
                return;
            }
            _simTrace.Enqueue( str );
        }

        /// <summary>
        /// Turns the wall-clock time since LastTime into whole cycle ticks. With capForGameEnd,
        /// time past the bonus-adjusted game end does not count: now is clamped to the end, and if
        /// the end already lies before LastTime the accumulators are simply reset.
        /// </summary>
        public void UpdateCycleAccums(bool capForGameEnd)
        {
            // Update the cycle timers based on the last time we did an iteration of the update
            DateTime NOW = DateTime.UtcNow;

            if (capForGameEnd)
            {
                var gameOver = GameStart + GameDescription.GameLength + new TimeSpan(_modifiableBonusGameLengthInHours.CurrValue, 0, 0);
                if (gameOver < NOW)
                {
                    NOW = gameOver;
                    if (NOW < LastTime)
                    {
                        TimeAccum = 0;
                        CycleTicksAccum = 0;
                        LastTime = DateTime.UtcNow;
                        return;
                    }
                }
            }

            TimeSpan deltaTime = NOW.Subtract( LastTime );
            double timeMS = deltaTime.TotalMilliseconds;

            TimeAccum += timeMS;
            // LastTime takes the real current time even when now was clamped, so after the end
            // every later capped call takes the reset branch and adds no ticks.
            LastTime = DateTime.UtcNow;

            // Example: at 50 ms per tick, 30 ms left over plus 145 ms elapsed makes 175 ms; that
            // gives 3 ticks, 25 ms stays in TimeAccum and CycleTicksAccum grows by 3.
            long cycleIncrements = (long) (TimeAccum / GetMoveTiming());
            TimeAccum -= ( cycleIncrements * GetMoveTiming() );

            CycleTicksAccum += (int) cycleIncrements;
        }

        /// <summary>
        /// The game is full when no slot is both free of a PrinceID and joinable by a human, so
        /// empty mentor slots do not keep a game open.
        /// </summary>
        public bool IsFull {
            get {
                Player unoccupiedPlayer = Array.Find( Players, p => {
                    return string.IsNullOrEmpty( p.PrinceID ) && p.IsJoinableHuman;
                });
                return ( unoccupiedPlayer == null );
            }
        }
        public void AddPlayerActionCycleCompleted( PlayerActionCycleCompleted playerActionCycleCompleted )
        {
            _playerActionCycleCompleteds.Add( playerActionCycleCompleted );
        }
        /// <summary>
        /// Runs each queued post-cycle action in the order it was added, then empties the queue,
        /// and returns false when nothing is queued. An action that queues another from inside
        /// DoActionPostCycle would change the list during the foreach, which List&lt;T&gt; rejects
        /// with an exception.
        /// </summary>
        public bool ProcessPlayerActionCycleCompleted()
        {
            if( _playerActionCycleCompleteds.Count == 0 )
            {
                return false;
            }
            foreach( PlayerActionCycleCompleted playerActionCycleCompleted in _playerActionCycleCompleteds )
            {
                playerActionCycleCompleted.DoActionPostCycle(this);
            }
            _playerActionCycleCompleteds.Clear();
            return true;
        }
        /// <summary>
        /// The stored message keeps the raw text, player index, location and timestamp; only the
        /// log line carries the display name.
        /// </summary>
        public void AddChatMessage( Player player, string message, WorldLoc loc, float timestamp )
        {
            string l = player.DisplayName + "@" + timestamp + " (" + loc.X + "," + loc.Y + "): " + message;
            ChatMessages.Add( new ChatMessage( player.PlayerIndex, message, loc, timestamp ) );
            Log.LogInfo( LogCategory.Game, l );
        }

        /// <summary>
        /// Returns false, changing nothing, when there is no world or no world objects. Otherwise
        /// players begin the cycle first, dynamic object ids are reset, regrowth runs before
        /// begin-cycle processing, and the step counter starts over at 0.
        /// </summary>
        public bool BeginCycle()
        {
            if( World == null || ( WorldObjectsMgr.AllWorldObjects.Count == 0 ) )
            {
                return false;
            }

            foreach (var player in this.Players)
            {
                player.BeginCycle();
            }

            // Reset our guids
            WorldObjectsMgr.ResetDynamicObjectID();

            // Sim Regrowth
            WorldObjectsMgr.Process( this, ProcessingType.Regrow, 0 );

            // Sim begin cycle
            WorldObjectsMgr.Process( this, ProcessingType.BeginCycle, 0 );
            CurrCycleIncrement = 0;

            // Created on the first successful BeginCycle and reused after that, so it is null
            // until then.
            if (LoopList == null)
			{
                LoopList = new List<WOAnt>();
			}

            return true;
        }

        /// <summary>
        /// Only restarts the step counter for ProcessNightStep; no objects are processed here.
        /// </summary>
        public void BeginNightCycle()
        {
            CurrCycleIncrement = 0;
        }

        public void EndNightCycle()
        {
            WorldObjectsMgr.Process(this, ProcessingType.EndNightCycle, 0);
        }

        /// <summary>
        /// Runs one simulation tick through the processing phases in a fixed order: action,
        /// pre-move, move cycles, move, optional animation, then craft. Returns whether more ticks
        /// remain. In infinite day the length check is skipped unless a full cycle is requested,
        /// and the step always reports more to come.
        /// </summary>
        public bool ProcessCycleStep( bool runningFullCycle, bool processAnims )
        {
            if( !InfiniteDay || runningFullCycle )
            {
                // A call made once the cycle is complete processes nothing and returns false.
                if( CurrCycleIncrement >= Config.NumTicksInMoveCycle( CurrCycleIncrement ) )
                    return false;
            }

            WorldObjectsMgr.Process( this, ProcessingType.Action, CurrCycleIncrement );
            WorldObjectsMgr.Process( this, ProcessingType.PreMove, CurrCycleIncrement );
            WorldObjectsMgr.Process( this, ProcessingType.MoveCycles, CurrCycleIncrement );
            WorldObjectsMgr.Process( this, ProcessingType.Move, CurrCycleIncrement );
            if( processAnims )
                WorldObjectsMgr.Process( this, ProcessingType.Animation, CurrCycleIncrement );
            WorldObjectsMgr.Process( this, ProcessingType.Craft, CurrCycleIncrement );

            CurrCycleIncrement++;

            if( InfiniteDay )
                return true;

            // Example: when NumTicksInMoveCycle returns 10, the call that runs tick 9 raises the
            // counter to 10 and returns false.
            return ( CurrCycleIncrement != Config.NumTicksInMoveCycle( CurrCycleIncrement ) );
        }

        /// <summary>
        /// Example: with 5 night ticks the counter goes from 0 to 5 over five calls, the fifth
        /// returning false, and any later call returns false without counting. Only the counter
        /// moves; world objects are processed in EndNightCycle.
        /// </summary>
        public bool ProcessNightStep()
        {
            if (CurrCycleIncrement >= Config.NumTicksInNightCycle)
            {
                return false;
            }

            CurrCycleIncrement++;

            return ( CurrCycleIncrement < Config.NumTicksInNightCycle );
        }

        /// <summary>
        /// End-of-day processing of world objects runs before each player's EndCycle, the reverse
        /// of BeginCycle, where players go first.
        /// </summary>
        public void EndCycle()
        {
            // End of cycle updates
            WorldObjectsMgr.Process( this, ProcessingType.EndDayCycle, 0 );

            foreach (var player in this.Players)
            {
                player.EndCycle();
            }
        }

        public int GetNumActivePlayers()
        {
            int result = 0;

            foreach (var player in this.Players)
            {
                if (player.IsActiveHuman)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// A slot counts as abandoned when its AbandonedBy text is not null or empty.
        /// </summary>
        public int GetNumAbandonedPlayers()
        {
            int result = 0;

            foreach (var player in this.Players)
            {
                if (string.IsNullOrEmpty(player.AbandonedBy) == false)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first slot whose PrinceID equals the given one, or null; a null argument
        /// matches a slot whose PrinceID is also null.
        /// </summary>
        public Player GetPlayerByPrinceID(string princeID)
        {
            return Array.Find( Players, player => player.PrinceID == princeID );
        }

        /// <summary>
        /// Negative indexes give null; indexes past the end are checked only by Assert.Test before
        /// the array access.
        /// </summary>
        public Player GetPlayerByIndex(int playerIndex)
        {
            Assert.Test( playerIndex < Players.Length, "playerIndex < Players.Length" );
            if (playerIndex < 0)
            {
                return null;
            }

            return Players[playerIndex];
        }

        /// <summary>
        /// Builds a message naming the game ID and the error, writes it to the error log and
        /// reports failure by passing null to the callback.
        /// </summary>
        private void HandleAddPlayerFailed(PrinceDescription princeDescription, PlayerIOClient.ErrorLog errorLog, String error, Action<Player> completed)
        {
            String msg = String.Format("Add player to game {0} failed: {1}", GameDescription.GameID, error);

            errorLog.WriteError(msg);
            completed(null);
        }

        private void ApplyVeteranStatus(Player player, PlayerDescription playerDescription)
        {
        }

        /// <summary>
        /// Every path reports through the callback before returning. A slot already holding this
        /// prince ID is refreshed and returned. A prince ID missing from the player description
        /// gives null. Otherwise the first empty slot a human may join, or a mentor slot for a
        /// mentor prince, is assigned, the creep grid is rebuilt and that slot is returned, or null
        /// if no slot is free.
        /// </summary>
        public void AssignPlayerEverywhereButServer(PlayerDescription playerDesc, String princeID, Action<Player> completed)
        {
            Player player = Array.Find(Players, p => p.PrinceID == princeID);
            if (player != null)
            {
                PrinceDescription princeDesc = playerDesc.PrinceDescriptions.Find(p => p.PrinceID == princeID);
                if (princeDesc != null)
                {
                    // Refreshing only copies the display name and the admin and test flags; the
                    // slot is not assigned again.
                    player.DisplayName = princeDesc.GetDisplayName(playerDesc);
                    player.IsAdmin = playerDesc.IsAdmin;
                    player.IsTest = playerDesc.IsTest;
                }
                completed(player);
                return;
            }

            PrinceDescription princeDescription = playerDesc.PrinceDescriptions.Find(p => p.PrinceID == princeID);
            if (princeDescription == null)
            {
                completed(null);
                return;
            }

            // Example: slots [filled, empty mentor, empty human] give index 2 for a normal prince
            // but index 1 for a mentor prince.
            int index = Array.FindIndex(Players, 0, p =>
                string.IsNullOrEmpty(p.PrinceID) && ((p.IsJoinableHuman) || (princeDescription.IsMentorPrince && p.IsMentor)));
            if (index < 0)
            {
                completed(null);
                return;
            }

            Players[index].AssignPlayer(playerDesc, princeDescription);

            ApplyVeteranStatus(Players[index], playerDesc);

            World.CreepGrid.NeedsUpdate = true;
            World.CreepGrid.Update(this);

            completed(Players[index]);
        }

        /// <summary>
        /// Moves by mentors never update the description's last-move name. The prince must own a
        /// slot, since the player found here is used without a null test.
        /// </summary>
        public void UpdateLastMoveToDB(PlayerIOClient.BigDB bigDB, String princeID)
        {
            Player player = GetPlayerByPrinceID(princeID);
            if (player.IsMentor == false)
            {
                this.GameDescription.UpdateLastMove(player.DisplayName);
            }
        }

        /// <summary>
        /// Counts satiated ice towers and online non-mentor players. With one satiated tower or
        /// none, the flag is cleared; with two or more towers and at least two such players, it is
        /// set; otherwise it keeps its last value. Example: three satiated towers with one player
        /// online leave the flag unchanged.
        /// </summary>
        public void UpdateCloseToVictory()
        {
            var icePeopleTowers = WorldObjectsMgr.AllWorldObjects.FindAll(wo => wo is WOIceTower);

            int numSatiatedTowers = 0;
            foreach (WOIceTower iceTower in icePeopleTowers)
            {
                if (iceTower.IsSatiated())
                {
                    ++numSatiatedTowers;
                }
            }

            // If there isn't a single base left, then we can't possibly be close to victory.
            if (numSatiatedTowers <= 1)
            {
                GameDescription.CloseToVictory = false;
                return;
            }

            int numOnline = 0;
            Array.ForEach(Players, player =>
                {
                    if (player.IsOnline && !player.IsMentor)
                    {
                        ++numOnline;
                    }
                });
            
            // as soon as there are two players on and there are > 2 bases, source decides.
            if (numOnline >= 2 && numSatiatedTowers >= 2)
            {
                GameDescription.CloseToVictory = true;
            }
        }


        /// <summary>
        /// totalCycleTicks is the tick count across all phases times the move timing; it is
        /// computed once and passed along with each active human's gold and cycle score, and
        /// players who are not active humans are skipped.
        /// </summary>
        public void UpdateScoresToDescription()
        {
            int totalCycleTicks = Config.NumTicksInAllPhases( int.MaxValue ) * Config.MoveTiming;

            foreach (var player in this.Players)
            {
                if (player.IsActiveHuman == false)
                {
                    continue;
                }

                int score = player.CycleScore;
                GameDescription.UpdateScore( player.PrinceID, player.CurrencySetPlayer.GetGold(), score, totalCycleTicks );
            }
        }

        /// <summary>
        /// Builds only the content the map asks for: harvestables, mini-bosses or both. With
        /// neither, there is nothing to build and it reports success; otherwise it returns the
        /// BuildWorld result, which the map-layout constructor uses to decide whether to retry.
        /// </summary>
        private bool DoBuildWorldPostLoad(PlayerIOClient.ErrorLog errorLog)
        {
            var worldBuildingFlags = World.WorldBuildingFlags.PlaceNone;
            if (MapDesc.GenerateHarvestables)
            {
                worldBuildingFlags |= World.WorldBuildingFlags.PlaceHarvestables;
            }
            if (MapDesc.GenerateMiniBosses)
            {
                worldBuildingFlags |= World.WorldBuildingFlags.PlaceMiniBosses;
            }
            if (worldBuildingFlags != World.WorldBuildingFlags.PlaceNone)
            {
                return World.BuildWorld(Config, MapDesc, WorldObjectsMgr, worldBuildingFlags, errorLog);
            }

            return true;
        }

        private int _speedMultiplier = 1;

        /// <summary>
        /// -1 means no pause is armed; SetPauseCycle sets it, and the Paused getter clears it when
        /// the pause fires.
        /// </summary>
        private int _pauseCycle = -1;
        private bool _paused;
        private bool _enableSimTrace;
        private readonly Queue<string> _simTrace = new Queue<string>();
        /// <summary>
        /// Bonus hours added to the description's game length, both in CheckEndOfGame and in the
        /// capped UpdateCycleAccums; it starts at 0 and Save does not write it.
        /// </summary>
        private ValueModifiableByAddition _modifiableBonusGameLengthInHours = new ValueModifiableByAddition( 0 );

        /// <summary>
        /// Post-cycle actions waiting for ProcessPlayerActionCycleCompleted, which runs and then
        /// clears them.
        /// </summary>
        private readonly List<PlayerActionCycleCompleted> _playerActionCycleCompleteds = new List<PlayerActionCycleCompleted>();

        /// <summary>
        /// Builds a new game on a map from scratch: the players come from the description, and each
        /// one is set up only after the world exists.
        /// </summary>
        public Game(GameUseFlags gameUseFlags, GameDescription gameDescription, Config config, MapDesc mapDesc, PlayerIOClient.ErrorLog errorLog)
        {
            CyclesToCredit = 0;

            MapDesc = mapDesc;

            GameUse = gameUseFlags;

            LastTime = DateTime.UtcNow;

            GameDescription = gameDescription;

            CurrCycleIncrement = 0;
            World = new World(this);

            // GameStart is the current time, so a new game's remaining time starts at its full
            // allowed length.
            GameStart = DateTime.UtcNow;
            GameAnimationTimer = 0;
            GameCycle = 0;

            GoodsMgr = new GoodsMgr(IsServer);

            ChatMessages = new List<ChatMessage>();
            GlobalChatMgr = new GlobalChatMgr(this);

            EditorConfigOverrides = new EditorConfigOverrides();
            EditorGameOverrides = new EditorGameOverrides();

            RandomSeed = gameDescription.Seed;
            Random randForAllPlayers = new Random();
            RandForConfigSet = (float)randForAllPlayers.NextDouble();

            Config = config;
            // A one-slot placeholder, replaced below by the description's player array.
            Players = new[] { new Player(0, false, false, true) };

            _speedMultiplier = 1;

            // Gold settings come from the map, not from the description.
            this.PlayerStartingGold = mapDesc.InitialGold;
            this.PlayerGoldCap = mapDesc.GoldCap;
            this.MentorStartingGold = mapDesc.InitialMentorGold;

            // Initialize the players to whatever players will be registered with the game desc
            Players = GameDescription.GetPlayerArray();

            GoldenDropMgr = new GoldenDropMgr( this );

            Assert.Test(GameDescription != null, "GameDescription != null");

            // The pre-decrement test allows four attempts (loopLimit 4, 3, 2, 1). Each attempt
            // gets a new object manager and world, and only a successful Create replaces World and
            // rebuilds the creep grid. If all four fail, World stays the empty one made earlier
            // while WorldObjectsMgr holds the last attempt's manager.
            int loopLimit = 5;
            while (--loopLimit > 0)
            {
                WorldObjectsMgr = new WorldObjectsMgr(IsServer, IsTutorial);

                World world = new World(this);
                if (world.Create(Config, mapDesc, WorldObjectsMgr, errorLog))
                {
                    World = world;
                    World.CreepGrid.NeedsUpdate = true;
                    World.CreepGrid.Update(this);
                    break;
                }
            }

            // Setup any initial player stuff after the dust settles a bit...
            foreach (Player player in Players)
            {
                // Runs after the world loop, so each player's setup works against the world the
                // loop settled on.
                player.DoInitialSetup(this);
            }
        }

        /// <summary>
        /// Builds a game from a map's serialized layout. With forEdit the layout is loaded once and
        /// nothing is generated; otherwise up to four attempts each call BeginRead, reload the
        /// layout and generate harvestables or mini-bosses, stopping at the first success.
        /// </summary>
        public Game(GameUseFlags gameUseFlags, GameDescription gameDescription, Config config, MapDesc mapDesc, Serializer serializer, bool forEdit, PlayerIOClient.ErrorLog errorLog)
        {
            Assert.Test( gameDescription != null, "gameDescription != null" );

            CyclesToCredit = 0;

            GameUse = gameUseFlags;

            MapDesc = mapDesc;

            LastTime = DateTime.UtcNow;

            GameDescription = gameDescription;

            CurrCycleIncrement = 0;
            World = new World(this);

            GameStart = DateTime.UtcNow;
            GameAnimationTimer = 0;
            GameCycle = 0;

            // Must exist before the load loop, because LoadForMap copies IsServer and IsTutorial
            // from the current manager when it replaces it.
            WorldObjectsMgr = new WorldObjectsMgr( IsServer, IsTutorial );
            GoodsMgr = new GoodsMgr(IsServer);

            ChatMessages = new List<ChatMessage>();
            GlobalChatMgr = new GlobalChatMgr(this);

            EditorConfigOverrides = new EditorConfigOverrides();
            EditorGameOverrides = new EditorGameOverrides();

            RandomSeed = gameDescription.Seed;
            Random randForAllPlayers = new Random();
            RandForConfigSet = (float)randForAllPlayers.NextDouble();

            Config = config;
            Players = new[] { new Player(0, false, false, true) };

            _speedMultiplier = 1;

            this.PlayerStartingGold = mapDesc.InitialGold;
            this.PlayerGoldCap = mapDesc.GoldCap;
            this.MentorStartingGold = mapDesc.InitialMentorGold;

            // Initialize the players to whatever players will be registered with the game desc
            Players = GameDescription.GetPlayerArray();
            GoldenDropMgr = new GoldenDropMgr( this );

            int loopLimit = 5;
            while (--loopLimit > 0 )
            {
                serializer.BeginRead();

                LoadForMap(serializer, MapDesc);

                if (forEdit)
                {
                    break;
                }

                if (DoBuildWorldPostLoad(errorLog))
                {
                    break;
                }
            }

            // Setup any initial player stuff after the dust settles a bit...
            foreach ( Player player in Players )
            {
                player.DoInitialSetup( this );
            }
        }

        /// <summary>
        /// Restores a game from a full save. Older layouts go to BackCompatLoad; otherwise fields
        /// are read in exactly the order Save writes them. After that, the creep grid is rebuilt,
        /// tutorial villages are unlocked, players run PostLoad and the objects are told about the
        /// config.
        /// </summary>
        public Game(GameUseFlags gameUseFlags, Serializer serializer, Config configLatest)
        {
            if (serializer.SaveVersion < SaveVersion.ClientnessSeparationBeforeEvilTwin)
            {
                // Gives the older-layout path a fresh event log before handing over; the field is
                // readonly, so only a constructor can replace it.
                _gameEventLog = new List<string>();
                BackCompatLoad( gameUseFlags, serializer, configLatest );
                return;
            }

            GameUse = gameUseFlags;

            GoodsMgr = new GoodsMgr(IsServer);

            EditorConfigOverrides = new EditorConfigOverrides();
            EditorGameOverrides = new EditorGameOverrides();

            this.MapDesc = new MapDesc( serializer );
            // Saves older than MapDescPartiallySerialized carry their own Config. A config passed
            // in takes its place, but when its goods version differs from the saved one, it is
            // handed the saved GoodDescMgr and version through ReplaceGoodsDescMgr.
            if (serializer.SaveVersion < SaveVersion.MapDescPartiallySerialized)
            {
                this.Config = new Config(serializer);
                if (configLatest != null)
                {
                    GoodDescMgr goodDescMgr = Config.GoodDescMgr;
                    int oldBaseGoodsVersion = Config.GoodsVersion;

                    // Config from client is authoritative
                    Config = configLatest;

                    if (oldBaseGoodsVersion != configLatest.GoodsVersion)
                    {
                        // Client is different version than the save, lets use the one in the save
                        Config.ReplaceGoodsDescMgr(goodDescMgr, oldBaseGoodsVersion);
                    }
                }
            }
            else
            {
                // Newer saves hold no Config, so the caller must supply one.
                Assert.Test(configLatest != null, "Config not given to game?");
                Config = configLatest;
            }
            Config.SetEditorConfigOverrides(this.EditorConfigOverrides);

            // Players come right after the MapDesc, matching Save; each is numbered by its
            // position and fixed up for the save version.
            int playerCount = serializer.GetInt();
            List<Player> loadedPlayers = new List<Player>();
            for (int i = 0; i < playerCount; i++)
            {
                Player player = new Player(i, false, false, true);
                player.Load(serializer);
                player.FixupForOldSaves(this, serializer.SaveVersion);
                loadedPlayers.Add(player);
            }
            Players = loadedPlayers.ToArray();

            RandomSeed = serializer.GetInt();
            // LastTime is restored from the save, so the first UpdateCycleAccums after a load
            // counts the time between save and load, capped at the game end when asked.
            LastTime = DateTime.FromBinary(serializer.GetLong());
            TimeAccum = serializer.GetDouble();
            CycleTicksAccum = serializer.GetInt();
            CurrCycleIncrement = serializer.GetInt();
            CurrCycleIncrementAcrossPhases = serializer.GetInt();

            NumPlayersWhoContributedToWin = serializer.GetInt();
            EditOwner = serializer.GetString();

            // Fixup editor overrides... GameDesc will set based on play mode - but ideally we should not use this in play mode... 
            EditorConfigOverrides.Load(serializer);
            EditorGameOverrides.Load(serializer, null); // not used in play mode.


            // Only server and tutorial games give the description the config's MapDescMgr; all
            // others pass null.
            if (IsServer || IsTutorial)
            {
                GameDescription = new GameDescription(serializer, Config.MapDescMgr);
            }
            else
            {
                GameDescription = new GameDescription(serializer, null);
            }

            PlayerStartingGold = serializer.GetInt();
            PlayerGoldCap = serializer.GetInt();
            // Saves before MentorGoldIsSeparate stored no mentor amount, so mentors start with the
            // player amount.
            MentorStartingGold = PlayerStartingGold;
            if (serializer.SaveVersion >= SaveVersion.MentorGoldIsSeparate)
            {
                MentorStartingGold = serializer.GetInt();
            }

            // A stored zero starting gold is replaced, and the cap is overwritten with -1 even if
            // a nonzero cap was saved.
            if (PlayerStartingGold == 0)
            {
                PlayerStartingGold = 200000;
                PlayerGoldCap = -1;
            }

            RandForConfigSet = serializer.GetFloat();

            // These four ints are read and dropped only to keep the stream aligned for older
            // layouts.
            if (serializer.SaveVersion < SaveVersion.ApparentlyUnusedInputFlags)
            {
                serializer.GetInt();
                serializer.GetInt();
                serializer.GetInt();
                serializer.GetInt();
            }
            
            World = new World(this);
            World.Load(serializer);

            WorldObjectsMgr = new WorldObjectsMgr( IsServer, IsTutorial );
            // World objects load after the world and are given the player count just read.
            WorldObjectsMgr.Load( serializer, World, Config, MapDesc, Players.Length );

            GoldenDropMgr = new GoldenDropMgr( this, serializer );

            // The saved tick value is read and thrown away; CurrCycleIncrement was already
            // restored earlier from its own field.
            int ticksIgnored = serializer.GetInt();
            GameCycle = serializer.GetInt();
            // GameStart is restored from the save, so elapsed time counts from the original start,
            // including time the game spent unloaded.
            GameStart = DateTime.FromBinary( serializer.GetLong() );

            GlobalChatMgr = new GlobalChatMgr( this, serializer );

            int numMessages = serializer.GetInt();
            // Sized to the saved count; each message is read in turn and echoed to the console.
            ChatMessages = new List<ChatMessage>(numMessages);
            for (; numMessages > 0; --numMessages)
            {
                ChatMessage msg = new ChatMessage();
                msg.Load(serializer);
                ChatMessages.Add( msg );
                System.Console.WriteLine( "Message: " + msg.message );
            }

            // Speed is restored as saved, so a game saved while sped up resumes sped up.
            _speedMultiplier = serializer.GetInt();

            CurrRewardKey = serializer.GetInt();

            _gameEventLog = new List<string>();
            // Save writes a zero count here, so for saves it made this loop reads no entries.
            int eventVecEnd = serializer.GetInt();
            for (int i = 0; i < eventVecEnd; i++)
            {
                _gameEventLog.Add(serializer.GetString());
            }

            // if, for whatever reason, the world wasn't aware this game was using a different build version (broken saves?) update it
            World.CreepGrid.NeedsUpdate = true;
            World.CreepGrid.Update(this);

            // Tutorial villages are unlocked for every slot on each load, before the players run
            // PostLoad.
            foreach (Player player in Players)
            {
                UnlockTutorialVillage( player.PlayerIndex );
            }

            foreach (Player player in Players)
            {
                player.PostLoad( this );
            }

            WorldObjectsMgr.HandleConfigReload( World, Config );
        }

        /// <summary>
        /// Reads the older save layouts. Each field added later is read only when the save version
        /// is at or past the version that added it, and fields later dropped are read and thrown
        /// away in the versions that had them, keeping the stream aligned. Unlike the current
        /// layout, Config is always read from the stream and players come after the world objects.
        /// </summary>
        private void BackCompatLoad(GameUseFlags gameUseFlags, Serializer serializer, Config configLatest)
        {
            GameUse = gameUseFlags;

            GoodsMgr = new GoodsMgr(IsServer);

            EditorConfigOverrides = new EditorConfigOverrides();
            EditorGameOverrides = new EditorGameOverrides();

            this.MapDesc = new MapDesc( serializer );
            this.Config = new Config(serializer);
            // The config passed in replaces the saved one only when the saved config's rules
            // version is at least GoodsVersionAdded; older saved configs are kept as read.
            if (Config.RulesVersion >= RulesVersion.GoodsVersionAdded && configLatest != null)
            {
                GoodDescMgr goodDescMgr = Config.GoodDescMgr;
                int oldBaseGoodsVersion = Config.GoodsVersion;

                // Config from client is authoritative
                Config = configLatest;

                if (oldBaseGoodsVersion != configLatest.GoodsVersion)
                {
                    // Client is different version than the save, lets use the one in the save
                    Config.ReplaceGoodsDescMgr(goodDescMgr, oldBaseGoodsVersion);
                }
            }
            Config.SetEditorConfigOverrides(this.EditorConfigOverrides);

            // Saves before RandomSeedSaved leave RandomSeed at its default of 0.
            if (serializer.SaveVersion >= SaveVersion.RandomSeedSaved)
            {
                RandomSeed = serializer.GetInt();
            }
            LastTime = DateTime.FromBinary(serializer.GetLong());
            TimeAccum = serializer.GetDouble();
            CycleTicksAccum = serializer.GetInt();
            CurrCycleIncrement = serializer.GetInt();
            if (serializer.SaveVersion >= SaveVersion.CycleIncrementAllPhasesAdded)
            {
                CurrCycleIncrementAcrossPhases = serializer.GetInt();
            }
            if (serializer.SaveVersion >= SaveVersion.ContributedToWinCountAdded)
            {
                NumPlayersWhoContributedToWin = serializer.GetInt();
            }
            if (serializer.SaveVersion >= SaveVersion.EditOwnerAdded)
            {
                EditOwner = serializer.GetString();
            }
            if (serializer.SaveVersion >= SaveVersion.EditorConfigAdded)
            {
                EditorConfigOverrides.Load(serializer);
                EditorGameOverrides.Load(serializer, null);
            }
            // A flag, read and thrown away, exists in saves from DeprecatedCycleFlagAdded up to
            // but not including DeprecatedCycleFlagRemoved, except at exactly
            // CycleIncrementAllPhasesAdded, which lacks it.
            if (serializer.SaveVersion != SaveVersion.CycleIncrementAllPhasesAdded &&
                serializer.SaveVersion >= SaveVersion.DeprecatedCycleFlagAdded &&
                serializer.SaveVersion < SaveVersion.DeprecatedCycleFlagRemoved)
            {
                serializer.GetBoolean();
            }

            if (IsServer || IsTutorial)
            {
                GameDescription = new GameDescription(serializer, Config.MapDescMgr);
            }
            else
            {
                GameDescription = new GameDescription(serializer, null);
            }

            if (serializer.SaveVersion >= SaveVersion.PlayerGoldSaved)
            {
                PlayerStartingGold = serializer.GetInt();
                PlayerGoldCap = serializer.GetInt();
                MentorStartingGold = PlayerStartingGold;
                if (serializer.SaveVersion >= SaveVersion.MentorGoldIsSeparate)
                {
                    MentorStartingGold = serializer.GetInt();
                }

                if (PlayerStartingGold == 0)
                {
                    PlayerStartingGold = 200000;
                    PlayerGoldCap = -1;
                }
            }
            else
            {
                // Saves before PlayerGoldSaved get the same fixed defaults for both players and
                // mentors.
                PlayerStartingGold = 200000;
                PlayerGoldCap = -1;
                MentorStartingGold = 200000;
            }

            if (serializer.SaveVersion >= SaveVersion.RandForConfigSetAdded)
            {
                RandForConfigSet = serializer.GetFloat();
            }

            // Old config data and a NotificationMgr block are loaded into objects that are then
            // dropped, only to move past their bytes.
            if (serializer.SaveVersion < SaveVersion.ConfigDeprecatedDataRemoved)
            {
                Config.DeprecatedLoad(serializer);
            }

            if (serializer.SaveVersion < SaveVersion.NotificationMgrRemoved)
            {
                NotificationMgr.NotificationMgr notificationMgr = new NotificationMgr.NotificationMgr();
                notificationMgr.Load(serializer, Config);
            }

            if (serializer.SaveVersion < SaveVersion.ApparentlyUnusedInputFlags)
            {
                serializer.GetInt();
                serializer.GetInt();
                serializer.GetInt();
                serializer.GetInt();
            }

            World = new World(this);
            World.Load(serializer);

            WorldObjectsMgr = new WorldObjectsMgr( IsServer, IsTutorial );
            // In this layout players are read after the world objects, so int.MaxValue is passed
            // where the current loader passes Players.Length.
            WorldObjectsMgr.Load( serializer, World, Config, MapDesc, int.MaxValue );

            List<Player> loadedPlayers = new List<Player>();
            if (serializer.SaveVersion >= SaveVersion.VariablePlayerCount)
            {
                int playerCount = serializer.GetInt();
                for (int i = 0; i < playerCount; i++)
                {
                    Player player = new Player(i, false, false, true);
                    player.Load(serializer);
                    player.FixupForOldSaves(this, serializer.SaveVersion);
                    loadedPlayers.Add(player);
                }
            }
            else
            {
                // Saves before VariablePlayerCount hold exactly nine players; slot 0 gets false as
                // the second Player argument and every other slot gets true.
                for (int i = 0; i < 9; i++)
                {
                    Player player = new Player(i, i != 0, false, true);
                    player.Load(serializer);
                    player.FixupForOldSaves(this, serializer.SaveVersion);
                    loadedPlayers.Add(player);
                }
            }
            Players = loadedPlayers.ToArray();

            GoldenDropMgr = new GoldenDropMgr( this, serializer );

            int ticksIgnored = serializer.GetInt();
            GameCycle = serializer.GetInt();
            GameStart = DateTime.FromBinary( serializer.GetLong() );

            // Saves without a GlobalChatMgr block get a fresh, empty manager.
            if (serializer.SaveVersion >= SaveVersion.GlobalChatMgrAdded)
            {
                GlobalChatMgr = new GlobalChatMgr( this, serializer );
            }
            else
            {
                GlobalChatMgr = new GlobalChatMgr( this );
            }

            int numMessages = serializer.GetInt();
            ChatMessages = new List<ChatMessage>(numMessages);
            for (; numMessages > 0; --numMessages)
            {
                ChatMessage msg = new ChatMessage();
                msg.Load(serializer);
                ChatMessages.Add( msg );
                System.Console.WriteLine( "Message: " + msg.message );
            }

            // Fields that older layouts store after the chat messages; they are read only to move
            // past them.
            if (serializer.SaveVersion < SaveVersion.VariablePlayerCount)
            {
                int lastTransactionNum = serializer.GetInt();
                bool storeIsDirty = serializer.GetBoolean();
                bool goalIsDirty = serializer.GetBoolean();
            }

            _speedMultiplier = serializer.GetInt();

            CurrRewardKey = 0;
            if (serializer.SaveVersion >= SaveVersion.RewardKeyAdded)
            {
                CurrRewardKey = serializer.GetInt();
            }

            if ( (serializer.SaveVersion >= SaveVersion.CreditForChallengeGoals) && (serializer.SaveVersion < SaveVersion.AugmentedDbIdentityAuth) )
            {
                bool activeHuman = serializer.GetBoolean();
            }

            if ( (serializer.SaveVersion >= SaveVersion.MetaLogDataAddedRedux) && (serializer.SaveVersion < SaveVersion.VariablePlayerCount) )
            {
                bool lastSaveGameOver = serializer.GetBoolean();
            }

            if ( (serializer.SaveVersion >= SaveVersion.ExtraMetaGameInfoAdded) && (serializer.SaveVersion < SaveVersion.AugmentedDbIdentityAuth) )
            {
                long lastSaveTime = serializer.GetLong();
            }

            // Event log entries are appended to the list the constructor created just before
            // handing over to this method.
            if ( serializer.SaveVersion >= SaveVersion.ServerEventLogEntryAdded)
            {
                int eventVecEnd = serializer.GetInt();
                for (int i = 0; i < eventVecEnd; i++)
                {
                    _gameEventLog.Add(serializer.GetString());
                }
            }

            World.CreepGrid.NeedsUpdate = true;
            World.CreepGrid.Update(this);

            foreach (Player player in Players)
            {
                UnlockTutorialVillage( player.PlayerIndex );
            }

			// For saves before EvilTwinAddedMeaningToVariedGameLength, the description's Won flag
			// is repaired. It is read directly from saves that recorded it, inferred for finished
			// games from whether they ended within the nominal length, and false for unfinished
			// ones. Example: a 48 h game that ended after 40 h leaves 8 h, which is not negative,
			// so it counts as won; ending at 50 h gives -2 h and a loss.
			if (serializer.SaveVersion < SaveVersion.EvilTwinAddedMeaningToVariedGameLength)
			{
                bool wasRecognizedAsWinner = false;
			    if ((serializer.SaveVersion >= SaveVersion.WinningTimeRecorded))
                {
                    wasRecognizedAsWinner = serializer.GetBoolean();
			    }
                else if (GameIsOver)
                {
                    var realActualWALLTIMElengthOfGame = TimeSpan.FromTicks(GameEnd.Ticks - GameStart.Ticks);
                    // Uses GameLength without the bonus hours, unlike CheckEndOfGame.
                    var roundedActualLength = realActualWALLTIMElengthOfGame.Subtract(this.GameDescription.GameLength).Negate();

                    // I must have a winner, realistically. However, I cannot honestly tell if it was a victory or a loss by a millisecond.
                    // In older versions this mattered via desc points values.
                    if (roundedActualLength.Ticks >= 0)
                    {
                        wasRecognizedAsWinner = true;
                    }
                    else
                    {
                        wasRecognizedAsWinner = false;
                    }
                }
                GameDescription.RepairWonFlag(wasRecognizedAsWinner);
            }

            foreach (Player player in Players)
            {
                player.PostLoad( this );
            }

            WorldObjectsMgr.HandleConfigReload( World, Config );
        }

        /// <summary>
        /// Points each ice fortress at the primary boss key; a map with fortresses is expected to
        /// have a boss, since the key is read from GetPrimaryBoss without a null test.
        /// </summary>
        public void DoPostLoadFixupHacks()
        {
            List<WorldObject> iceFortresses = WorldObjectsMgr.AllWorldObjects.FindAll(o => (o is WOIceFortress));

            foreach (WorldObject iceFortressObj in iceFortresses)
            {
                WOIceFortress iceFortress = iceFortressObj as WOIceFortress;
                Assert.Test(iceFortress != null, "iceFortress != null");
                MapBossDesc primaryBoss = GetPrimaryBoss();
                iceFortress.FixupBoss(primaryBoss.Key);
            }
        }

        /// <summary>
        /// The field order here is the contract the full-save constructor reads in. Adding,
        /// removing or reordering a field needs the matching change there, plus a version check for
        /// older saves.
        /// </summary>
        public void Save(Serializer serializer, Config.SaveType saveType)
        {
            MapDesc.Save(serializer, saveType);

            serializer.Add(Players.Length);
            foreach (Player player in Players)
            {
                player.Save(serializer);
            }

            serializer.Add(RandomSeed);
            serializer.Add(LastTime.ToBinary());
            serializer.Add(TimeAccum);
            serializer.Add(CycleTicksAccum);
            serializer.Add(CurrCycleIncrement);
            serializer.Add(CurrCycleIncrementAcrossPhases);
            serializer.Add(NumPlayersWhoContributedToWin);
            serializer.Add(EditOwner ?? string.Empty);
            EditorConfigOverrides.Save(serializer);
            EditorGameOverrides.Save(serializer);
            GameDescription.Save(serializer, saveType);

            serializer.Add(PlayerStartingGold);
            serializer.Add(PlayerGoldCap);
            serializer.Add(MentorStartingGold);
            serializer.Add(RandForConfigSet);

            World.Save(serializer);

            // Cleaning runs just before WorldObjectsMgr is written, so whatever Clean changes is
            // reflected in the saved objects.
            WorldObjectsMgr.Clean( this );
            GoodsMgr.Clean( this );

            WorldObjectsMgr.Save(serializer);
            GoldenDropMgr.Save( serializer );

            // Read back only to be thrown away; CurrCycleIncrement was already written above.
            serializer.Add(GameTicks);
            serializer.Add(GameCycle);
            serializer.Add(GameStart.ToBinary());

            GlobalChatMgr.Save(serializer);

            serializer.Add(ChatMessages.Count);
            foreach (ChatMessage msg in ChatMessages)
            {
                msg.Save(serializer);
            }

            serializer.Add(SpeedMultiplier);
            serializer.Add(CurrRewardKey);

            // Both save types write a zero event-log count, so the loader reads no log entries
            // back.
            if( saveType == Config.SaveType.StripForClient )
            {
                serializer.Add(0);
            }
            else
            {
                serializer.Add( 0 );
            }
        }

        public static void SaveToDB(object lockObject, Game game, ServerMessageDaemon server, bool isGameClosedSave, bool optimisticSave, bool toBackupTable, Action<bool> completed)
        {
            // No database, so do nothing but return
            Log.LogInfo(LogCategory.GameSave, "Game:SaveToDB");
            completed(true);
        }

        /// <summary>
        /// The payload starts with a save-version int, which sets the serializer's version before
        /// the game constructor reads; fortress fixups then run. Any exception during the load is
        /// logged as fatal, and null is returned instead of the exception being thrown.
        /// </summary>
        public static Game LoadFromBytes(Config config, byte[] bytes, GameUseFlags useFlags)
        {
            try
            {
                ByteSerializer serializer = new ByteSerializer(bytes, false);

                serializer.BeginRead();

                int saveVersionFromData = serializer.GetInt();
                serializer.SaveVersion = (SaveVersion)saveVersionFromData;

                Game game = new Game( useFlags, serializer, config );
                game.DoPostLoadFixupHacks();
                return game;
            }
            catch (Exception err)
            {
                Log.LogFatal( LogCategory.Startup, err.ToString() );
                return null;
            }
        }

        /// <summary>
        /// Loads the MapSaves record keyed by the game's map short-description key; mapDescKey
        /// appears only in log messages. The Live MapDesc is preferred and the Edit one is used
        /// with an error logged. The callback gets (game, null, empty) on success, (null, null,
        /// message) when neither exists, and (null, error, message) when the load fails.
        /// </summary>
        private static void FixupMapDescFromDB(PlayerIOClient.BigDB bigDB, Game game, string mapDescKey, Action<Game, Exception, string> completed)
        {
            bigDB.Load( "MapSaves", game.GameDescription.MapShortDesc.Key, 
                ( PlayerIOClient.DatabaseObject mapSaveObj ) =>
                {
                    PlayerIOClient.DatabaseObject obj = mapSaveObj.Contains("Live.MapDesc") ? mapSaveObj.GetObject("Live.MapDesc") : null;

                    if (obj == null)
                    {
                        obj = mapSaveObj.Contains("Edit.MapDesc") ? mapSaveObj.GetObject("Edit.MapDesc") : null;

                        Log.LogError( LogCategory.GameServer, string.Format("Back compat: Edit mapdesc (but not Live) found in db for: {0}", mapDescKey) );
                    }

                    if (obj != null)
                    {
                        game.MapDesc = new MapDesc( obj );
                        completed( game, null, string.Empty);
                    }
                    else
                    {
                        string error = string.Format( "Back compat: MapDesc not found in db for: {0}", mapDescKey );
                        Log.LogError( LogCategory.GameServer, error );
                        completed( null, null, error );
                    }
                }, 
                (PlayerIOClient.PlayerIOError err) => 
                { 
                    string error = string.Format( "Back compat: Error loading MapDesc in db for: {0}", mapDescKey );
                    Log.LogError( LogCategory.GameServer, error, err );
                    completed( null, err, error );
                }
            );
        }

        private static void FetchFromDBWithBackupTables(PlayerIOClient.BigDB bigDB, String[] tables, String key, Action<PlayerIOClient.DatabaseObject, PlayerIOClient.PlayerIOError> complete)
        {
            FetchFromDBWithBackupTablesRecurse(bigDB, tables, 0, key, complete);
        }

        /// <summary>
        /// Tries the tables one by one, each load starting only from the previous load's callback.
        /// The first non-null object wins; if every table misses, the callback gets (null, null),
        /// and a load error on any table ends the search with (null, error).
        /// </summary>
        private static void FetchFromDBWithBackupTablesRecurse(PlayerIOClient.BigDB bigDB, String[] tables, int currIndex, String key, Action<PlayerIOClient.DatabaseObject, PlayerIOClient.PlayerIOError> complete)
        {
            if (currIndex >= tables.Length)
            {
                complete( null, null );
                return;
            }

            String currTable = tables[currIndex];
            bigDB.Load(currTable, key, 
                (PlayerIOClient.DatabaseObject gameObj) => 
                {
                    if (gameObj != null)
                    {
                        complete( gameObj, null );
                        return;
                    }

                    // Do not have it, continue down the chain
                    FetchFromDBWithBackupTablesRecurse( bigDB, tables, currIndex + 1, key, complete );
                    return;
                }, 
                (PlayerIOClient.PlayerIOError err) => 
                { 
                    complete( null, err );
                    return; 
                });
        }

        public static void LoadFromDB(PlayerIOClient.BigDB bigDB, String gameID, Config config, Action<Game, Exception, string> completed )
        {
            // No database, so do nothing but return
            completed( null, null, string.Empty );
        }

        /// <summary>
        /// Writes only the map layout: seed, world, cleaned objects and editor overrides, in the
        /// order LoadForMap reads them. Fortresses get their edit-save fixup first.
        /// </summary>
        public void SaveForMap( Serializer serializer )
        {
            List<WorldObject> iceFortresses = WorldObjectsMgr.AllWorldObjects.FindAll(wo => (wo is WOIceFortress));
            foreach (WOIceFortress iceFortress in iceFortresses)
            {
                iceFortress.FixupOnEditSave( this );
            }

            // NOTE: Intentionally not saving timers/cycles/gamedesc etc... just state for quick loading and quack fixing of older stuff
            serializer.Add( RandomSeed );

            World.Save( serializer );

            WorldObjectsMgr.Clean( this );
            WorldObjectsMgr.Save( serializer );

            EditorConfigOverrides.Save( serializer );
            EditorGameOverrides.Save( serializer );
        }

        /// <summary>
        /// Replaces World and WorldObjectsMgr with fresh ones before reading, so each call starts
        /// from empty managers; the new manager copies IsServer and IsTutorial from the old one,
        /// which must already exist.
        /// </summary>
        public void LoadForMap(Serializer serializer, MapDesc mapDesc)
        {
            RandomSeed = serializer.GetInt();

            World = new World(this);
            WorldObjectsMgr = new WorldObjectsMgr(WorldObjectsMgr.IsServer, WorldObjectsMgr.IsTutorial);
            World.Load(serializer);

            // The object load is given the map's player count rather than Players.Length.
            int numPlayers = mapDesc.GetNumPlayersForPlayersArray();

            WorldObjectsMgr.Load( serializer, World, Config, mapDesc, numPlayers );

            if (serializer.SaveVersion >= SaveVersion.EditorConfigAdded)
            {
                EditorConfigOverrides.Load( serializer );

                // this is a a bit confusing, but I need to ensure old maps know where they come from in the new universe. But also, editing for fixup correctness...
                // Just directly assign the map tag manager...
                EditorGameOverrides.Load( serializer, mapDesc.MapTagManager );

                // Intro dialogs that older maps kept in the game overrides are handed to the map
                // description, then cleared so they are not carried forward in the overrides.
                MapDesc.UpdateIntroDialogsWithDeprecatedOverrides( EditorGameOverrides.DialogDescs );

                // Let's forget these. 
                EditorGameOverrides.DialogDescs.Clear();
            }
        }

        /// <summary>
        /// Makes a separate game by saving Config and then the game into one byte buffer and
        /// reading both back, with IsScoreUpdater added to the flags. Unlike the data LoadFromBytes
        /// reads, this buffer holds no version int, so the version is set on the serializer after
        /// writing and before BeginRead, and it steers the loader's version branches.
        /// </summary>
        public Game BinaryCopyForScoreUpdater()
        {
            ByteSerializer serializer = new ByteSerializer();

            Config.Save( serializer, Config.SaveType.Full );
            Save( serializer, Config.SaveType.Full );

            serializer.SaveVersion = SaveVersion.ReduceGameBinary;
            serializer.BeginRead();
            
            // Config must be read back first because it was written first.
            Config configFromSave = new Config( serializer );
            Game game = new Game( GameUse | GameUseFlags.IsScoreUpdater, serializer, configFromSave );
            game.DoPostLoadFixupHacks();
            
            return game;
        }
    }
}
