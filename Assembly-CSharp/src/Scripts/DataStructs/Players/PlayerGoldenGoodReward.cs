using System;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// Each instance of this class is one gift that has been or will be unlocked for a player, given
/// that they meet the correct conditions.
/// </summary>
public class PlayerGoldenGoodReward : IComparable<PlayerGoldenGoodReward>
{
    public PlayerGoldenGoodReward( string gameId, int dropIndex, string good, DateTime rewardTime )
    {
        DbKey = string.Format( "{0}_{1}", gameId, dropIndex );
        Good = good;
        RewardTime = rewardTime;
        HasBeenPopped = false;
    }
    
    public PlayerGoldenGoodReward( [NotNull] DatabaseObject obj )
    {
        DbKey = obj.Key;
        Good = obj.Contains("Good") ? obj.GetString("Good") : string.Empty;
        RewardTime = obj.Contains("RewardTime") ? obj.GetDateTime("RewardTime") : DateTime.UtcNow;
        HasBeenPopped = obj.Contains( "HasBeenPopped" ) && obj.GetBool( "HasBeenPopped" );
    }

    public PlayerGoldenGoodReward( [NotNull] Serializer serializer )
    {
        DbKey = serializer.GetString();
        Good = serializer.GetString();
        RewardTime = serializer.GetDateTime();
        HasBeenPopped = serializer.GetBoolean();
    }

    /// <summary>
    /// This should be a wo key representing an inventory item
    /// </summary>
    /// <remarks>
    /// This could also be a GoldenGoodsRewardReservoir key, but
    /// these are not used for gameplay purposes. (They're used only
    /// for predicting how the public rewards might go.)
    /// </remarks>
    [NotNull]
    public string Good { get; private set; }

    /// <summary>
    /// When this item is available, in real world time
    /// </summary>
    /// <remarks>
    /// This might be in the future. (Min +1 day.)
    /// </remarks>
    public DateTime RewardTime { get; private set; }
    
    /// <summary>
    /// True if this has been unlocked
    /// </summary>
    public bool HasBeenPopped { get; private set; }

    /// <summary>
    /// This key is an identifier only, and doesn't need to conform to standards.
    /// </summary>
    /// <remarks>
    /// Format: "{PrinceGameID}_{DropIndex}"
    /// </remarks>
    /// <example>
    /// Sav_7 - (from PrinceGameID=SaveGame and DropIndex=7)
    /// </example>
    [NotNull]
    public string DbKey { get; private set; }

    public void Save( Serializer serializer )
    {
        serializer.Add( DbKey );
        serializer.Add( Good );
        serializer.Add( RewardTime );
        serializer.Add( HasBeenPopped );
    }

    public void SaveToDb( DatabaseObject obj, string playerId )
    {
        obj.Set( "PlayerId", playerId );
        obj.Set( "Good", Good );
        obj.Set( "RewardTime", RewardTime );
        obj.Set( "HasBeenPopped", HasBeenPopped );
    }

    public void SetPopped()
    {
        HasBeenPopped = true;
    }

    public int CompareTo( PlayerGoldenGoodReward other )
    {
        return RewardTime.CompareTo( other.RewardTime );
    }
}
