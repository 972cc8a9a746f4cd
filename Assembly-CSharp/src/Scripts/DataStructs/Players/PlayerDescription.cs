/*
 * Holds one player's account-level state: identity, gems, flags, vault slot counts, prince prices,
 * princes, inventory and options. It moves that state between four forms: standalone defaults, a
 * PlayerIO BigDB record, a binary Message payload and a generic Serializer stream. Save and Load
 * must write and read fields in the same order, and Load skips fields that older SaveVersion
 * streams lack. CopyToMessage and the Message constructor both use SaveVersion.ReduceGameBinary so
 * the two stay in step. The BigDB path is not symmetric: SaveToDb writes only some fields, and the
 * DatabaseObject constructor leaves princes and inventory empty. The vault and upgrade helpers
 * check inventory items against config descriptions to count slots and to pick items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;
using LanleVo.Simulation;

/// <summary>
/// The Player Description counts as meta state of the game - can be saved between games, used to control the game... XP? Coins? Gems?
/// </summary>
public class PlayerDescription
{
    /// <summary>
    /// Builds a standalone player from fixed defaults, with nine princes and no database; the
    /// supplemental part is the empty instance made by CreateEmpty.
    /// </summary>
    public PlayerDescription( string playerID, string displayName )
    {
        PlayerID = playerID;
        DisplayName = displayName;
        PopulationSegment = "Standalone";

        #region defaults
        Email = "standalone@studio.example";
        IsGuest = true;
        NumGems = 50;
        // ResetSlots sets NumSlots to int.MaxValue; every path in this class except Load sets it
        // that way.
        ResetSlots();
        NumNameChangesAvailable = 1;
        NextPrinceCost = 800;
        NextPrinceDiscount = 46;
        NextPrinceInventorySlotCost = 700;
        NextPrinceInventorySlotDiscount = 40;
        NumGames = 1;
        Inventory = new List<InventoryItem>();
        ExpiredInventory = new List<InventoryItem>();
        PurchaseHistory = new List<PurchaseInfo>();
        AccountCreated = DateTime.UtcNow;
        PrinceDescriptions = new List<PrinceDescription>();
        PlayerOptions = new PlayerOptions();
        PlayerOptions.ResetToDefaults();
        AKA = string.Empty;
        IsAdmin = true;
        IsTest = false;
        IsEditor = true;
        TutorialExperiment = "Pub";
        NumBaseVaultSlots = 0;
        NumVaultSlotsPurchased = 0;
        MentorCustomPreference = 0;


        // Makes princes for indices 0 to 8. Index 1 reuses prince 0's ID, so two entries share one
        // PrinceID and GetPrinceDescriptionByID returns index 0 for it. Indices 1 to 8 are tagged
        // with game ID "SaveGame", while index 0 keeps whatever CreateForStandalone gave it.
        for( int i = 0;  i < 9; i++ )
        {
            string princeID = Guid.NewGuid().ToString();
            if( i == 1 )
            {
                // This works only because index 0 was added on the previous pass; if the loop
                // reached index 1 with an empty list, the indexer would throw.
                princeID = PrinceDescriptions[0].PrinceID;
            }
            PrinceDescription princeDesc = PrinceDescription.CreateForStandalone( PlayerID, princeID, i, isMentorPrince:false, isEditorPrince:false );

            if( i > 0 )
            {
                princeDesc.SetGameID( "SaveGame" );
            }
            
            PrinceDescriptions.Add( princeDesc );
        }
        #endregion

        PlayerDescriptionSupplemental = PlayerDescriptionSupplemental.CreateEmpty( );

        TestEnableConsole( this );
    }

    /// <summary>
    /// Rebuilds a player from a BigDB record, and each missing key falls back to a default, so an
    /// empty record still gives a usable object. Princes and inventory start empty, and the next
    /// prince price is reset to 1500 with no discount.
    /// </summary>
    public PlayerDescription( Config config, DatabaseObject obj, PlayerDescriptionSupplemental playerDescriptionSupplemental )
    {
        PlayerID = obj.Key;
        DisplayName = obj.Contains("DisplayName") ? obj.GetString("DisplayName") : string.Empty;
        PopulationSegment = obj.Contains("PopSeg") ? obj.GetString("PopSeg") : "Pub";
        NumGems = obj.Contains("NumGems") ? obj.GetInt("NumGems") : 0;
        IsGuest = obj.Contains("IsGuest") && obj.GetBool("IsGuest");
        
        AccountCreated = obj.Contains("AccountCreated") ? obj.GetDateTime("AccountCreated") : DateTime.UtcNow;
        AccountRegistered = obj.Contains("AccountRegistered") ? obj.GetDateTime("AccountRegistered") : DateTime.MinValue;
        AKA = obj.Contains("AKA") ? obj.GetString("AKA") : string.Empty;
        NumBaseVaultSlots = obj.Contains( "NumBaseVaultSlots" ) ? obj.GetInt( "NumBaseVaultSlots" ) : 0;
        // The stored base slot count is raised to the config minimum but never lowered. A stored
        // 10 with a config of 20 gives 20; a stored 30 stays 30.
        if( NumBaseVaultSlots < config.NumBaseVaultSlots )
        {
            NumBaseVaultSlots = config.NumBaseVaultSlots;
        }
        NumVaultSlotsPurchased = obj.Contains( "NumVaultSlotsPurchased" ) ? obj.GetInt( "NumVaultSlotsPurchased" ) : 0;
        // NumSlots is not read from the record; it is always int.MaxValue here.
        NumSlots = int.MaxValue;
        NumUsesFix = obj.Contains("NumUsesFix") ? obj.GetBool("NumUsesFix") : false;

        // Only whether the key exists is recorded; its contents are not read.
        HasOldItemArray = obj.Contains( "OldItems" );

        // The newest key wins. An explicit NumNameChangesAvailable is used as stored. Otherwise a
        // legacy NumNameChanges above zero means the one free change was already spent, leaving 0.
        // With neither key the player gets 1.
        if( obj.Contains( "NumNameChangesAvailable" ) )
        {
            NumNameChangesAvailable = obj.GetInt( "NumNameChangesAvailable" );
        }
        else if( obj.Contains( "NumNameChanges" ) && obj.GetInt( "NumNameChanges" ) > 0 )
        {
            NumNameChangesAvailable = 0;
        }
        else
        {
            NumNameChangesAvailable = 1;
        }
        
        NumGames = obj.Contains("NumGames") ? obj.GetInt("NumGames") : 0;
        IsAdmin = obj.Contains("IsAdmin") ? obj.GetBool("IsAdmin") : false;
        IsTest = obj.Contains("IsTest") ? obj.GetBool("IsTest") : false;
        IsEditor = obj.Contains("IsEditor") ? obj.GetBool("IsEditor") : false;
        MentorCustomPreference = obj.Contains( "MentorCustomPreference" ) ? obj.GetInt( "MentorCustomPreference" ) : 0;

        // Guests always get "Unregistered", whatever is stored. A registered player with no stored
        // Email gets one derived from the player ID.
        if (IsGuest)
        {
            Email = "Unregistered";
        }
        else
        {
            Email = obj.Contains("Email") ? obj.GetString("Email") : ConvertPlayerIDToEmail(PlayerID, IsGuest);
        }
        
        Inventory = new List<InventoryItem>();
        PlayerOptions = new PlayerOptions();
        if( obj.Contains( "Options" ) )
        {
            PlayerOptions.LoadFromDatabaseObject( obj.GetObject("Options") );
        }
        else
        {
            PlayerOptions.ResetToDefaults();
        }

        Inventory = new List<InventoryItem>();
        ExpiredInventory = new List<InventoryItem>();
        PurchaseHistory = new List<PurchaseInfo>();

        // Each array element becomes a PurchaseInfo in stored order; a missing key leaves the
        // history empty.
        if( obj.Contains( "PurchaseHistory" ) )
        {
            DatabaseArray purchaseArray = obj.GetArray( "PurchaseHistory" );
            for( int i = 0; i < purchaseArray.Count; i++ )
            {
                DatabaseObject purchaseObj = purchaseArray.GetObject( i );
                PurchaseInfo purchaseInfo = new PurchaseInfo( purchaseObj );
                PurchaseHistory.Add( purchaseInfo );
            }
        }

        TutorialExperiment = obj.Contains( "TutorialExperiment" ) ? obj.GetString( "TutorialExperiment" ) : "Pub";

        PlayerDescriptionSupplemental = playerDescriptionSupplemental;
        PrinceDescriptions = new List<PrinceDescription>();
        SetNextPrincePrice( 1500, 0);
    }

    /// <summary>
    /// Reads the byte array at the given offset and decodes it with Load. The SaveVersion must
    /// match the one CopyToMessage writes with, or the version-gated reads in Load would fall out
    /// of step with the bytes.
    /// </summary>
    public PlayerDescription( Message msg, uint offset )
    {
        byte[] playerDescriptionData = msg.GetByteArray( offset );
        ByteSerializer serializer = new ByteSerializer( playerDescriptionData, false ) { SaveVersion = SaveVersion.ReduceGameBinary };

        Load( serializer );
        TestEnableConsole( this );
    }

    /// <summary>
    /// Decodes from a caller-supplied serializer, whose SaveVersion decides which optional fields
    /// Load reads.
    /// </summary>
    public PlayerDescription( Serializer serializer )
    {
        Load( serializer );
    }


    public string PlayerID { get; private set; }
    public string DisplayName { get; private set; }
    public string PopulationSegment { get; private set; }
    public string Email { get; private set; }
    public string AKA { get; private set; }
    public bool IsGuest { get; private set; }
    public int NumGems { get; private set; }
    public int NumSlots { get; private set; }
    public int NumBaseVaultSlots { get; private set; }
    public int NumVaultSlotsPurchased { get; private set; }
    public int NumNameChangesAvailable { get; private set; }
    public int NextPrinceCost { get; private set; }
    public int NextPrinceDiscount { get; private set; }
    public int MentorCustomPreference { get; private set; }
    public int NextPrinceInventorySlotCost { get; private set; }
    public int NextPrinceInventorySlotDiscount { get; private set; }
    public int NumGames { get; private set; }
    public DateTime AccountCreated  { get; private set; }
    public DateTime AccountRegistered { get; private set; }
    public List<PrinceDescription> PrinceDescriptions  { get; private set; }
    public List<InventoryItem> Inventory { get; set; }
    public List<InventoryItem> ExpiredInventory { get; set; }
    public PlayerOptions PlayerOptions { get; set; }
    public bool IsAdmin { get; private set; }
    public bool IsTest { get; private set; }
    public bool IsEditor { get; private set; }
    public bool NumUsesFix { get; private set; }
    public bool HasOldItemArray { get; private set; }
    public List<PurchaseInfo> PurchaseHistory { get; private set; }
    public string TutorialExperiment { get; private set; }
    /// <summary>
    /// Worked example: 20 base slots, 5 purchased and 2 infinite items give 27.
    /// CalculateVaultSlotsUsed also counts those infinite items when their descriptions are known
    /// and not deprecated, so the two cancel out.
    /// </summary>
    public int AvailableVaultSlots
    {
        // Infinite items show up in the inventory temporarily, so don't let that count against the slots!
        get { return NumBaseVaultSlots + NumVaultSlotsPurchased + Inventory.Count( item => item.IsInfinite ); }
    }

    /// <summary>
    /// Returns the first prince whose PrinceID matches, or null if none does; unlike OwnsPrince, it
    /// ignores PrinceAKA.
    /// </summary>
    public PrinceDescription GetPrinceDescriptionByID( string princeID )
    {
        return PrinceDescriptions.Find(
            delegate( PrinceDescription desc )
            {
                return desc.PrinceID == princeID;
            } );
    }
    
    public PlayerDescriptionSupplemental PlayerDescriptionSupplemental { get; private set; }

    /// <summary>
    /// Copies no state from this player beyond ID and display name. The result has standalone
    /// defaults and nine newly made princes, all retagged with game ID "Tutorial".
    /// </summary>
    public PlayerDescription CloneForTutorial()
    {
        PlayerDescription playerDesc = new PlayerDescription( PlayerID, DisplayName );

        foreach( PrinceDescription princeDesc in playerDesc.PrinceDescriptions )
        {
            princeDesc.SetGameID( "Tutorial" );
        }

        return playerDesc;
    }

    /// <summary>
    /// Returns the highest level among the princes, or 0 when the list is empty.
    /// </summary>
    public int GetMaxPrinceLevel( Config config )
    {
        int highestLevel = 0;
        foreach( PrinceDescription princeDescription in PrinceDescriptions )
        {
            int level = princeDescription.GetLevel( config, 0 );
            if( level > highestLevel )
            {
                highestLevel = level;
            }
        }
        return highestLevel;
    }

    /// <summary>
    /// Overwrites this instance in place as a spectator profile: no gems, no name changes, admin
    /// and editor flags off, and a single prince at index 0. PlayerDescriptionSupplemental is left
    /// as it was.
    /// </summary>
    public void FillForObserver( string playerID, string displayName )
    {
        PlayerID = playerID;
        DisplayName = displayName;
        PopulationSegment = "Observer";

        Email = "Observer@studio.example";
        IsGuest = true;
        NumGems = 0;
        ResetSlots();
        NumNameChangesAvailable = 0;
        NextPrinceCost = 800;
        NextPrinceDiscount = 46;
        NextPrinceInventorySlotCost = 700;
        NextPrinceInventorySlotDiscount = 40;
        NumGames = 1;

        Inventory = new List<InventoryItem>();
        ExpiredInventory = new List<InventoryItem>();
        PurchaseHistory = new List<PurchaseInfo>();
        AccountCreated = DateTime.UtcNow;
        PrinceDescriptions = new List<PrinceDescription>();
        PlayerOptions = new PlayerOptions();
        PlayerOptions.ResetToDefaults();
        AKA = string.Empty;
        IsAdmin = false;
        IsTest = false;
        IsEditor = false;
        TutorialExperiment = "Pub";
        NumBaseVaultSlots = 0;
        NumVaultSlotsPurchased = 0;
        MentorCustomPreference = 0;

        string princeID = Guid.NewGuid().ToString();
        PrinceDescription princeDesc = PrinceDescription.CreateForStandalone( PlayerID, princeID, 0, isMentorPrince: false, isEditorPrince: false );

        PrinceDescriptions.Add( princeDesc );
    }

    private static void TestEnableConsole( PlayerDescription playerDescription )
    {
        Globals.ConnectionMgr.TestEnableConsole( playerDescription );
    }

    /// <summary>
    /// Spends one name change but never goes below 0. The rename happens even when no changes were
    /// left, because the method itself does not refuse.
    /// </summary>
    public void ChangeDisplayName( string newName )
    {
        NumNameChangesAvailable--;
        if( NumNameChangesAvailable < 0 )
        {
            NumNameChangesAvailable = 0;
        }
        DisplayName = newName;
    }
    /// <summary>
    /// Renames without touching the name-change allowance.
    /// </summary>
    public void SetDisplayName( string newName )
    {
        DisplayName = newName;
    }

    public void ResetNumNameChangesAvailable()
    {
        NumNameChangesAvailable = 0;
    }

    public void IncrementNumNameChangesAvailable()
    {
        NumNameChangesAvailable++;
    }

    public void AddVaultSlot()
    {
        NumVaultSlotsPurchased++;
    }

    /// <remarks>
    /// The client should always use this version (since it doesn't know the server's numbers)
    /// </remarks>
    [PublicAPI]
    public int CalculateVaultSlotsUsed( PlayerGoldenGoodsRewardTable goldenGoodsTable, Config config )
    {
        // Used slots are the popped golden goods plus inventory entries whose description exists
        // and is not deprecated. For example, 3 popped goods and 10 items, of which 1 has no
        // description and 2 are deprecated, give 3 + 7 = 10.
        int numGoldenGoodsUsed = goldenGoodsTable.CalculateNumberPopped();
        int numInventoryUsed = 0;
        RulesVersion rulesVersion = config.RulesVersion;
        foreach( InventoryItem invItem in Inventory )
        {
            var woDesc = config.WODescMgr.GetWODesc( invItem.Key );

            if( woDesc == null )
            {
                continue; // Can happen when migrating from SaveGame, which uses old data that lacks some woDescs, so just ignore
            }

            if( woDesc.IsDeprecated( rulesVersion ) )
            {
                continue; // deprecated things do not take up slots
            }
            numInventoryUsed++;
        }

        return numGoldenGoodsUsed + numInventoryUsed;
    }

    /// <summary>
    /// The player is over the limit only when used slots strictly exceed available slots; being
    /// exactly at the limit still counts as within it.
    /// </summary>
    public bool IsOverVaultLimit( [NotNull] PlayerGoldenGoodsRewardTable goldenGoodsTable, [NotNull] Config config )
    {
        int numSlotsTaken = CalculateVaultSlotsUsed( goldenGoodsTable, config );
        return numSlotsTaken > AvailableVaultSlots;
    }

    public void SetNextPrincePrice( int price, int discount )
    {
        NextPrinceCost = price;
        NextPrinceDiscount = discount;
    }

    public void SetNextPrinceInventorySlotPrice( int price, int discount )
    {
        NextPrinceInventorySlotCost = price;
        NextPrinceInventorySlotDiscount = discount;
    }

    public void ResetSlots()
    {
        NumSlots = int.MaxValue;
    }

    public void AddSlots( int numSlots )
    {
    }

    /// <summary>
    /// Returns true only when the value actually changed; setting the same value does nothing and
    /// returns false.
    /// </summary>
    public bool SetGuestFlag( bool isGuest )
    {
        if( IsGuest == isGuest )
        {
            return false;
        }
        IsGuest = isGuest;
        return true;
    }

    public void ClearInventory()
    {
        Inventory = new List<InventoryItem>();
    }

    /// <summary>
    /// Counts every item with this key, including items that are not fully owned or are infinite,
    /// unlike CalcNumUpgradeItemsAvailable.
    /// </summary>
    public int GetNumInventoryOfType( string type )
    {
        int count = 0;
        foreach( InventoryItem invItem in Inventory )
        {
            if( invItem.Key == type )
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Removes only the first item with this PayVaultID. Returning right after Remove keeps the
    /// foreach from advancing over a modified list, which would throw. With no match, the list is
    /// unchanged.
    /// </summary>
    public void RemoveInventory( string payVaultID )
    {
        foreach( InventoryItem item in Inventory )
        {
            if( item.PayVaultID == payVaultID )
            {
                Inventory.Remove( item );
                return;
            }
        }
    }

    public void AddExpiredItem( InventoryItem item )
    {
        ExpiredInventory.Add( item );
    }

    public void ClearExpiredItems()
    {
        ExpiredInventory = new List<InventoryItem>();
    }

    /// <summary>
    /// Matches on either PrinceID or PrinceAKA; a null prince list means the prince is not owned.
    /// </summary>
    public bool OwnsPrince( string princeID )
    {
        if( PrinceDescriptions == null )
        {
            return false; // Can't own
        }

        PrinceDescription princeDescMatchingID = PrinceDescriptions.Find(
            princeDesc => princeDesc.PrinceID == princeID || princeDesc.PrinceAKA == princeID );

        return princeDescMatchingID != null;
    }
    
    /// <summary>
    /// Writes only the keys below. Princes, inventory, NumVaultSlotsPurchased,
    /// MentorCustomPreference and the admin, test and editor flags are not written here.
    /// </summary>
    public void SaveToDb( DatabaseObject databaseObject )
    {
        databaseObject.Set( "DisplayName", DisplayName );
        databaseObject.Set( "PopSeg", PopulationSegment );
        databaseObject.Set( "NumGems", NumGems );
        databaseObject.Set( "IsGuest", IsGuest );
        databaseObject.Set( "AccountCreated", AccountCreated );
        databaseObject.Set( "NumUsesFix", NumUsesFix );
        databaseObject.Set( "NumBaseVaultSlots", NumBaseVaultSlots );
        databaseObject.Set( "NumNameChangesAvailable", NumNameChangesAvailable );
        databaseObject.Set( "NumGames", NumGames );
        // DateTime.MinValue means never registered, the same value the DB constructor uses when
        // the key is missing, so leaving the key out reads back the same way.
        if( AccountRegistered != DateTime.MinValue )
        {
            databaseObject.Set( "AccountRegistered", AccountRegistered );
        }
        // An empty AKA is left out, and the loader reads a missing AKA as empty.
        if( !string.IsNullOrEmpty( AKA ) )
        {
            databaseObject.Set("AKA", AKA);
        }
        if (IsGuest)
        {
            databaseObject.Set( "Email", "Unregistered" );
        }
        else
        {
            databaseObject.Set( "Email", Email );
        }

        DatabaseObject optionsObj = new DatabaseObject();
        PlayerOptions.CopyToDatabaseObject( optionsObj );
        databaseObject.Set( "Options", optionsObj );

        DatabaseArray expiredInvArray = new DatabaseArray();
        foreach( InventoryItem item in ExpiredInventory )
        {
            DatabaseObject itemObj = new DatabaseObject();
            item.SaveToDb( itemObj );
            expiredInvArray.Add( itemObj );
        }
        databaseObject.Set( "ExpiredInventory", expiredInvArray );

        DatabaseArray purchaseHistoryArray = new DatabaseArray();
        foreach( PurchaseInfo purchaseInfo in PurchaseHistory )
        {
            DatabaseObject itemObj = new DatabaseObject();
            purchaseInfo.SaveToDb( itemObj );
            purchaseHistoryArray.Add( itemObj );
        }
        databaseObject.Set( "PurchaseHistory", purchaseHistoryArray );

        databaseObject.Set( "TutorialExperiment", TutorialExperiment );
    }

    public void CopyToMessage( Message msg )
    {
        // Uses the same SaveVersion as the Message constructor so the receiver decodes the same
        // field set.
        ByteSerializer serializer = new ByteSerializer { SaveVersion = SaveVersion.ReduceGameBinary };
        Save( serializer );
        msg.Add( serializer.GetBytes( false ) );
    }

    /// <summary>
    /// The field order here is the binary layout, and Load must read the same fields in the same
    /// positions.
    /// </summary>
    public void Save( Serializer serializer )
    {
        serializer.Add( PlayerID );
        serializer.Add( DisplayName );
        serializer.Add( PopulationSegment );
        serializer.Add( NumGems );
        serializer.Add( Email );
        serializer.Add( IsGuest );
        serializer.Add( IsAdmin );
        serializer.Add( MentorCustomPreference );
        serializer.Add( IsTest );
        serializer.Add( IsEditor );
        serializer.Add( AKA );
        serializer.Add( NumSlots );
        serializer.Add( NumNameChangesAvailable );
        serializer.Add( NextPrinceCost );
        serializer.Add( NextPrinceDiscount );
        serializer.Add( NextPrinceInventorySlotCost );
        serializer.Add( NextPrinceInventorySlotDiscount );
        serializer.Add( NumBaseVaultSlots );
        serializer.Add( NumVaultSlotsPurchased );
        serializer.Add( TutorialExperiment );
        serializer.Add( NumGames );
        
        // A null prince list is written as count 0. Null inventory, expired inventory and options
        // are replaced on this object before writing, so Save can change the instance.
        if( PrinceDescriptions == null )
        {
            serializer.Add( 0 );
        }
        else
        {
            serializer.Add( PrinceDescriptions.Count );
            foreach( PrinceDescription desc in PrinceDescriptions )
            {
                desc.Save( serializer );
            }
        }
        
        if( Inventory == null )
        {
            Inventory = new List<InventoryItem>();
        }
        serializer.Add( Inventory.Count );
        foreach( InventoryItem item in Inventory )
        {
            item.Save( serializer );
        }

        if( ExpiredInventory == null )
        {
            ExpiredInventory = new List<InventoryItem>();
        }

        serializer.Add( ExpiredInventory.Count );
        foreach( InventoryItem expiredItem in ExpiredInventory )
        {
            expiredItem.Save( serializer );
        }

        if( PlayerOptions == null )
        {
            PlayerOptions = new PlayerOptions();
            PlayerOptions.ResetToDefaults();
        }

        PlayerOptions.Save( serializer );

        // Both this Save and the PlayerDescriptionSupplemental constructor that Load calls handle
        // no data, so the stream ends in step either way.
        PlayerDescriptionSupplemental.Save( serializer );
    }

    /// <summary>
    /// Reads in Save's order. Fields gated on SaveVersion keep their defaults (null, 0 or false)
    /// when the stream predates them; for example, a pre-P1_LD1 stream leaves PopulationSegment
    /// null.
    /// </summary>
    private void Load( Serializer serializer )
    {
        PlayerID = serializer.GetString();
        DisplayName = serializer.GetString();
        if( serializer.SaveVersion >= SaveVersion.P1_LD1 )
        {
            PopulationSegment = serializer.GetString();
        }
        NumGems = serializer.GetInt();
        Email = serializer.GetString();
        IsGuest = serializer.GetBoolean();
        IsAdmin = serializer.GetBoolean();
        if( serializer.SaveVersion >= SaveVersion.P3_P1 )
        {
            MentorCustomPreference = serializer.GetInt();
        }
        if( serializer.SaveVersion >= SaveVersion.Demo_2014_02 )
        {
            IsTest = serializer.GetBoolean();
        }
        if( serializer.SaveVersion >= SaveVersion.TeleportMechanic )
        {
            IsEditor = serializer.GetBoolean();
        }
        AKA = serializer.GetString();
        NumSlots = serializer.GetInt();
        NumNameChangesAvailable = serializer.GetInt();
        NextPrinceCost = serializer.GetInt();
        NextPrinceDiscount = serializer.GetInt();

        if( serializer.SaveVersion >= SaveVersion.MultipurchaseSpawn )
        {
            NextPrinceInventorySlotCost = serializer.GetInt();
            NextPrinceInventorySlotDiscount = serializer.GetInt();
        }

        if( serializer.SaveVersion >= SaveVersion.P4_D1 )
        {
            NumBaseVaultSlots = serializer.GetInt();
            NumVaultSlotsPurchased = serializer.GetInt();
        }
        TutorialExperiment = serializer.GetString();
        NumGames = serializer.GetInt();
        // Older streams carry one extra boolean here, which is read and discarded so the prince
        // count after it lines up.
        if( serializer.SaveVersion < SaveVersion.P1_LD1 )
        {
            serializer.GetBoolean(); //playOnStandaloneApp - dummy
        }

        // Each list is preceded by its count, as Save writes it, so exactly that many entries are
        // decoded before the next section.
        int numPrinces = serializer.GetInt();
        PrinceDescriptions = new List<PrinceDescription>( numPrinces );
        for( int i = 0; i < numPrinces; ++i )
        {
            PrinceDescription desc = new PrinceDescription( serializer );
            PrinceDescriptions.Add( desc );
        }

        int numItems = serializer.GetInt();
        Inventory = new List<InventoryItem>();
        for( int i = 0; i < numItems; ++i )
        {
            InventoryItem woDesc = new InventoryItem( serializer );
            Inventory.Add( woDesc );
        }
        numItems = serializer.GetInt();
        ExpiredInventory = new List<InventoryItem>();
        for( int i = 0; i < numItems; ++i )
        {
            InventoryItem expiredItem = new InventoryItem( serializer );
            ExpiredInventory.Add( expiredItem );
        }


        // Purchase history is not in the binary stream, so it is always empty after Load.
        PurchaseHistory = new List<PurchaseInfo>();

        PlayerOptions = new PlayerOptions();
        PlayerOptions.Load( serializer );

        PlayerDescriptionSupplemental = new PlayerDescriptionSupplemental( serializer );
        TestEnableConsole( this );
    }

    public void GameStarted()
    {
        NumGames++;
    }

    /// <summary>
    /// Undoes one GameStarted; neither method clamps the count.
    /// </summary>
    public void GameFailed()
    {
        NumGames--;
    }

    /// <summary>
    /// Sorts in place by description Type and then by Key, both compared ordinally. For example,
    /// type "Armor" comes before "Weapon", and items of the same type are ordered by key. If either
    /// item lacks a description, their raw keys are compared instead.
    /// </summary>
    public static void SortInventory( List<InventoryItem> inventory, WODescMgr woDescMgr )
    {
        inventory.Sort(
            delegate( InventoryItem item, InventoryItem item2 )
            {
                var itemWODesc = woDescMgr.GetWODesc( item.Key );
                var item2WODesc = woDescMgr.GetWODesc( item2.Key );

                if( item2WODesc == null || itemWODesc == null )
                {
                    // If we can't find one of them in woDescMgr, default to alphabetical
                    return string.Compare( item.Key, item2.Key, StringComparison.Ordinal );
                }

                int typeCompare = string.Compare( itemWODesc.Type, item2WODesc.Type, StringComparison.Ordinal );
                if( typeCompare < 0 )
                {
                    return -1;
                }
                if( typeCompare > 0 )
                {
                    return 1;
                }

                return string.Compare( itemWODesc.Key, item2WODesc.Key, StringComparison.Ordinal );
            } );
    }

    private static string ConvertPlayerIDToEmail( string playerID, bool isGuest )
    {
        if( isGuest )
        {
            return "Unregistered";
        }
        // STEP 1 of 2: Strip account provider (PROCEDURE MUST MATCH SERVER!)
        string email = playerID.Remove( 0, 6 );

        // STEP 2 of 2: Swap underscores for at symbol (PROCEDURE MUST MATCH SERVER!)
        return email.Replace('_', '@');
    }

    /// <summary>
    /// An item is eligible only if it is fully owned and not infinite.
    /// </summary>
    public static bool CanBeUsedToUpgradeRecipe( InventoryItem item )
    {
        return item.IsFullyOwned && !item.IsInfinite;
    }

    /// <summary>
    /// For each requested type in order, takes the first eligible item with that key whose
    /// PayVaultID is not already taken, and returns those PayVaultIDs. It returns null as soon as
    /// one type cannot be met. A repeated type needs distinct items: ["gem","gem"] with one
    /// eligible gem gives null. An empty request gives an empty list, and Inventory is not
    /// modified.
    /// </summary>
    [CanBeNull]
    public List<string> GatherItems( List<string> itemsToConsume )
    {
        var items = new List<string>();

        foreach( var itemType in itemsToConsume )
        {
            bool foundItem = false;
            foreach( InventoryItem inventoryItem in Inventory )
            {
                if( inventoryItem.Key != itemType )
                {
                    continue;
                }

                if( !CanBeUsedToUpgradeRecipe( inventoryItem ) )
                {
                    continue;
                }

                if( items.Contains(inventoryItem.PayVaultID) )
                {
                    continue;
                }
                items.Add( inventoryItem.PayVaultID );

                foundItem = true;
                break;
            }
            if( !foundItem )
            {
                return null;
            }
        }

        return items;
    }

    /// <summary>
    /// Counts eligible items of one type. GatherItems needs at least as many as the number of times
    /// that type is requested.
    /// </summary>
    public int CalcNumUpgradeItemsAvailable( string itemType )
    {
        int count = 0;
        foreach( InventoryItem inventoryItem in Inventory )
        {
            if( inventoryItem.Key != itemType )
            {
                continue;
            }

            if( !CanBeUsedToUpgradeRecipe( inventoryItem ) )
            {
                continue;
            }

            count++;
        }
        return count;
    }
}
