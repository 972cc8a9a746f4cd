/*
 * Declares delegate signatures for simulation callbacks. Most return void and carry identifiers of
 * whatever changed, such as a prince ID, a player index, a good or a world object. Added and
 * removed events come in pairs with matching parameters. Several take no arguments and only signal
 * that something changed.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    /// <summary>
    /// This is the only delegate here that returns a value. The bool answers whether the prince may
    /// use the recipe named by good key, sub-key and level.
    /// </summary>
    public delegate bool HasAccessToRecipe(string princeID, string goodKey, string goodSubKey, int goodLevel);

    public delegate void OnCancelGameInvite(string princeID, int invitedPlayerIndex);
    public delegate void OnCollectionChanged(CollectableObject triggerObj);
    public delegate void OnConsumeItem(string princeID, string type);
    public delegate void OnCreepUpdated();
    public delegate void OnCycleSync(int cycleIncrement, int requestByPlayerIndex);
    public delegate void OnDialogInfoEvent(bool enabled, DialogInfo dialogInfo, DialogEventType eventType);
    /// <summary>
    /// Receives a HashSet, so a resource name can appear at most once.
    /// </summary>
    public delegate void OnFillResourcesFromPrinceDesc(Player player, HashSet<string> resources);
    public delegate void OnGameInvite(string princeID, string invitedPrinceDisplayName, int invitedPlayerIndex);
    public delegate void OnGameInviteByEmail(string princeID, string email, int invitedPlayerIndex);
    public delegate void OnGameInviteCompleted(string inviteID);
    public delegate void OnGameLeft(string princeID);
    public delegate void OnGoalRewarded(string princeID, string[] playerRewards, int goldReward);
    public delegate void OnGoldenGoodDrop(string princeID, string goodKey, int dropIndex);
    public delegate void OnGoodAdded(Good good);
    public delegate void OnGoodRemoved(Good good);
    public delegate void OnHarvestDescChanged();
    public delegate void OnHarvestableChanged();
    public delegate void OnMapEditRequested(string playerDisplayName, string request);
    public delegate void OnMapTestToggled(bool testing);
    public delegate void OnMiniBossEvent(string princeID, string miniBoss, MiniBossEvent miniBossEvent);
    public delegate void OnNeedsModifierRecompute();
    public delegate void OnPlayerOnlineStatusChangedEvent(Player player);
    public delegate void OnPlayerResourceUpdateReceived(string princeId);
    public delegate void OnPrinceKicked(string princeID);
    public delegate void OnRewardXp(XPReward xpReward);
    public delegate void OnServerEditAckReceived(string ack);
    public delegate void OnSyncToPrince(string princeID);
    public delegate void OnTrampledChanged();
    public delegate void OnWorldObjectAdded(WorldObject wo);
    public delegate void OnWorldObjectRemoved(WorldObject wo);

    /// <summary>
    /// Takes the whole Game rather than a single changed object, unlike the event callbacks above.
    /// </summary>
    public delegate void ProcessingDelegate(Game game);
}
