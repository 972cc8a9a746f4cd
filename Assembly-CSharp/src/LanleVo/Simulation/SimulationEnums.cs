/*
 * Shared enumerations for the simulation. They cover altar, crafting and transfer station states,
 * kinds of cheat, command, edit and player action, goal and map settings, processing phases and
 * totem boosts. Members without explicit values are numbered from 0 in declaration order.
 * Inserting or reordering a member therefore shifts every later value and changes the meaning of
 * any integer saved earlier. Two enums are bit flags meant to be combined with |. Two give one
 * value more than one name. Three end with a member whose value is the count of the members before
 * it.
 */
namespace LanleVo.Simulation
{
    public enum AchievementType
    {
        Unknown,
        BossDefeated,
        GoodCrafted,
        GameCompleted
    }

    public enum AltarBehavior
    {
        Unknown,
        ConvertOnInput,
        ActivateAndConvertOnTicks
    }

    /// <summary>
    /// None is 0, so an unset field reads as None.
    /// </summary>
    public enum AltarState
    {
        None,
        AcceptingInput,
        Crafting,
        Offering,
        Crafted,
        Offered,
        Uncrafting,
        Unoffering,
        Depleted
    }

    public enum AntPauseType
    {
        None,
        Emerge,
        Pickup,
        Intersection,
        Dropoff
    }

    /// <summary>
    /// There is no None member, so a default-initialized value is AddGold (0).
    /// </summary>
    public enum CheatType
    {
        AddGold,
        ClearAllGoals,
        MakeGamePrivate,
        BoostScore,
        SpeedUp,
        SpeedDown,
        DecrementWorldStart,
        WorldReset,
        GiveResource,
        TutorialEdit,
        ReviveBoss,
        RemoveCheatFlag,
        PickUpAll,
        AddHoursToStartTime,
        ForceWin,
        ZeroOutPrinceLevel,
        ForceGameEnd,
        GiveGoldenGood
    }

    /// <summary>
    /// Has no empty member; the default value is ResetCycle (0).
    /// </summary>
    public enum CommandType
    {
        ResetCycle,
        PauseCycle,
        PauseAtCycle,
        SetGold,
        SetSpells,
        SetSpeed,
        ClearPostLoadObjects,
        PlaceHarvestable,
        SetInfiniteDay,
        SetCycleLengths
    }

    /// <summary>
    /// Shares names with AltarState, but Crafted is 3 here and 4 there. Converting between the two
    /// by casting the integer would mismatch.
    /// </summary>
    public enum CraftingState
    {
        None,
        AcceptingInput,
        Crafting,
        Crafted,
        Uncrafting
    }

    /// <summary>
    /// FromWorldLoc is a second name for World (0), and the two compare equal. Enum.ToString may
    /// print either name for that value, so don't rely on the text.
    /// </summary>
    public enum DialogDescType
    {
        World,
        UI,
        FromWorldLoc = World
    }

    public enum DialogEventType
    {
        Triggered,
        Changed
    }

    [System.Serializable]
    public enum DialogInfoType
    {
        ShowAlways,
        ShowOnMouseover,
        ShowOnDemand
    }

    public enum DropoffResult
    {
        Success,
        NoDropoff,
        StopMovement
    }

    public enum EditActionType
    {
        ToggleEditMode,
        SaveMap,
        RegenMap,
        PromoteMapToTest,
        PromoteMapToLive,
        ToggleMapTest,
        RemoveAllResources,
        ForceCreepRecalc,
        TakeOwnership,
        ChangePlayerIndex
    }

    /// <summary>
    /// Bit flags. A server tutorial game holds IsServer | IsTutorial = 3. Test one flag with (flags
    /// &amp; IsTutorial) != 0. None is the empty set.
    /// </summary>
    [System.Flags]
    public enum GameUseFlags
    {
        None = 0,
        IsServer = 1,
        IsTutorial = 2,
        IsScoreUpdater = 4
    }

    /// <summary>
    /// Has no None member; the default value is Victory (0).
    /// </summary>
    public enum GoalType
    {
        Victory,
        GroupIncome,
        GroupIncomePercentile,
        TimeBeatBoss,
        GroupDailyGoal,
        TimeBeatBossPercentile,
        SatisfyTower,
        DefeatMiniboss
    }

    public enum GoodTrackingEvent
    {
        Harvested,
        Sold,
        Crafted,
        ToCraftingStation,
        FromCraftingStation,
        ToTransferStation,
        FromTransferStation,
        TradeBonus,
        ToCatapult,
        FromCatapult,
        ToAltar,
        FromAltar,
        ToRecipeAltar,
        /// <summary>
        /// Its value, 13, equals the number of events before it. It works as a count, not as an
        /// event.
        /// </summary>
        NumGoodTrackingEvents
    }

    public enum GoodType
    {
        None,
        Basic,
        Crafted,
        Crystal
    }

    /// <summary>
    /// None is last (6), so a default-initialized anchor is Top, not None.
    /// </summary>
    [System.Serializable]
    public enum HintPromptAnchor
    {
        Top,
        Left,
        Right,
        Bottom,
        Boss,
        MiniBoss,
        None
    }

    public enum MapDescMode
    {
        Edit,
        Test,
        Live
    }

    public enum MapPlayerDescType
    {
        Inactive,
        Joinable,
        NotJoinable,
        Mentor
    }

    /// <summary>
    /// Values run from 0 for Tiny to 3 for Large in the listed order.
    /// </summary>
    public enum MapSize
    {
        Tiny,
        Small,
        Medium,
        Large
    }

    public enum MapState
    {
        Dev,
        Live,
        Deprecated
    }

    public enum MiniBossEvent
    {
        Unlocked,
        Captured
    }

    public enum ModifiableValueType
    {
        None,
        ByAddition,
        ByPercent,
        ByDirect
    }

    public enum ModifierScope
    {
        Unknown,
        Adjacent,
        LocalPlayer,
        AllPlayers
    }

    public enum MoveType
    {
        Linear,
        Parabolic,
        Shake
    }

    public enum OperatorType
    {
        None,
        Add,
        Multiply,
        Divide
    }

    public enum PlacementType
    {
        WorldSizeDividedByValue,
        Explicit
    }

    /// <summary>
    /// ClientToServer is 0, not a bit. (flags &amp; ClientToServer) is always 0 and
    /// HasFlag(ClientToServer) is always true, so it shows only as the absence of the other bits.
    /// For example, ServerRelayToClients | SetToPending = 9.
    /// </summary>
    [System.Flags]
    public enum PlayerActionProcessingFlag
    {
        ClientToServer = 0,
        ServerRelayToClients = 1,
        ImmediateClientProcess = 2,
        ServerInitiatedOnly = 4,
        SetToPending = 8,
        SendImmediateToServer = 16
    }

    /// <summary>
    /// Has no empty member; a default-initialized action type is CycleCompleted (0).
    /// </summary>
    public enum PlayerActionType
    {
        CycleCompleted,
        AddPlayer,
        PlayerJoined,
        PlayerLeft,
        Purchase,
        Pickup,
        Rotate,
        Place,
        SetAltarRecipe,
        BossDefeated,
        Cheat,
        Chat,
        ChatSeen,
        PlayerEventProcessed,
        GameEndProcessed,
        GoalRewarded,
        RequestGoalArbitration,
        RequestGoalArbitrationResult,
        SyncToPrince,
        UpdateResources,
        TutorialCommand,
        CycleSyncRequest,
        CycleSync,
        AddPlayerEvent,
        UnlockMiniboss,
        DefeatMiniboss,
        DemolishVote,
        Demolish,
        KickPlayer,
        GrantGold,
        InviteResponse,
        SetInvitation,
        InviteToGame,
        CancelInvite,
        InviteError,
        ModGameLength,
        Snapshot,
        PickupFromSnapshot,
        PlaceFromSnapshot,
        SetAltarRecipeFromSnapshot,
        ModPlaceHarvestable,
        AbandonGame,
        EditSignPost,
        SyncEditorOverrides,
        PlaceCollectable,
        PickupCollectable,
        EditCmdAck,
        Edit,
        SyncMapDesc,
        ClearHasUnseenChat
    }

    public enum ProcessingPhase
    {
        Start,
        Cleanup,
        BeginNightCycle,
        RunNightCycle,
        EndNightCycle,
        BeginCycle,
        RunDayCycle,
        EndCycle,
        Complete,
        /// <summary>
        /// Its value, 9, equals the number of phases before it.
        /// </summary>
        NumPhases
    }

    public enum ProcessingType
    {
        Regrow,
        BeginCycle,
        PreMove,
        MoveCycles,
        Move,
        Animation,
        Action,
        Craft,
        EndDayCycle,
        EndNightCycle,
        /// <summary>
        /// Its value, 10, is the count of the types before it. BeginCycle here is 1, unrelated to
        /// ProcessingPhase.BeginCycle (5).
        /// </summary>
        NumProcessingTypes
    }

    public enum TargetType
    {
        Player,
        Game,
        WOType,
        GoodType,
        WOKey,
        GoodKey,
        AllWOs,
        AllGoods
    }

    public enum TotemArtBoostProperty
    {
        Unknown,
        Day,
        Money,
        Stone,
        Water,
        Gem,
        Fruit,
        Enemy,
        TowerOrFlame,
        Loot,
        Motes,
        Generic0,
        Generic1,
        Generic2,
        Generic3
    }

    /// <summary>
    /// Positive sizes are 1 to 3 and negative sizes 4 to 6, in the same small, medium, large order.
    /// For example, MediumNegative (5) minus 3 gives MediumPositive (2).
    /// </summary>
    public enum TotemArtBoostSize
    {
        Unknown,
        SmallPositive,
        MediumPositive,
        LargePositive,
        SmallNegative,
        MediumNegative,
        LargeNegative
    }

    /// <summary>
    /// Scopes come in blocks of four: Treasure 1–4, Local 5–8, Global 9–12. The number within a
    /// block is (value − 1) % 4, so Local2 = 7 gives 2.
    /// </summary>
    public enum TotemArtScope
    {
        Unknown,
        Treasure0,
        Treasure1,
        Treasure2,
        Treasure3,
        Local0,
        Local1,
        Local2,
        Local3,
        Global0,
        Global1,
        Global2,
        Global3
    }

    /// <summary>
    /// Same names and values as ModifierScope, 0 to 3, so casting between the two keeps the
    /// meaning.
    /// </summary>
    public enum TotemScope
    {
        Unknown,
        Adjacent,
        LocalPlayer,
        AllPlayers
    }

    public enum TransferState
    {
        None,
        AcceptingInput,
        Transferring,
        Transferred,
        Resetting
    }

    /// <summary>
    /// All is 0, so an unset condition type requires every condition.
    /// </summary>
    public enum TriggerConditionType
    {
        All,
        Any
    }

    public enum TriggerEventStage
    {
        Waiting,
        Processing,
        Completed
    }

    public enum TriggerEventType
    {
        ShowDialog
    }

    public enum TriggerType
    {
        InventorySelected
    }

    /// <summary>
    /// Normal, Active, Exists, InRange and Operational all equal Alive (0). A test for any of them
    /// matches the others and a default-initialized field. Only Dead (1) and DeadAndDone (2) are
    /// distinct.
    /// </summary>
    public enum WorldObjectState
    {
        Alive,
        Dead,
        DeadAndDone,
        // other names the files use for a living object
        Normal = Alive,
        Active = Alive,
        Exists = Alive,
        InRange = Alive,
        Operational = Alive
    }
}
