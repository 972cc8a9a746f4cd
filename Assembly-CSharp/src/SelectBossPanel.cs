/*
 * Builds the boss-selection sub-window: Setup stores the player, prince and game list, and OnShow
 * then fills the scroll list. Joinable and invited games come first, sorted in live mode, followed
 * by one row per boss map in the player's inventory. Row clicks come back through the two OnClick
 * overloads: one uses a map to create a game and the other answers invites. Both end in
 * LaunchGame, and any failure cancels creation on the main menu.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class SelectBossPanel : WindowWithOverlay
{
    [UsedImplicitly] public GameObject EntryPrototype;
    [UsedImplicitly] public GameObject InvitePrototype;
    [UsedImplicitly] public GameObject BossMapPrototype;
    [UsedImplicitly] public UIScrollList ScrollList;
    private MainMenu _mainMenu;
    private PlayerDescription _player;
    private PrinceDescription _prince;
    private GameDescription[] _gameDescs;

    public override void OnShow()
    {
        // Setup has to run before this, because ShowGames reads _gameDescs and _player.
        base.OnShow();
        ScrollList.ClearList(true);
        ShowGames();
    }

    public void Setup(MainMenu mainMenu, PlayerDescription playerDescription, PrinceDescription princeDescription, GameDescription[] gameDescriptions)
    {
        _mainMenu = mainMenu;
        _player = playerDescription;
        _prince = princeDescription;
        _gameDescs = gameDescriptions;
    }

    public void OnClick(string keyID)
    {
        Globals.WindowMgr.HideSubWindow("SelectBoss");
        Globals.ConnectionMgr.UseBossMap(_prince, keyID,
        delegate(GameDescription[] results, string error)
        {
            // Only the first returned game is launched.
            if (results != null && results.Length > 0)
            {
                LaunchGame(results[0].GameID, results[0].MapShortDesc.Key);
            }
            else
            {
                // The error box goes through ScheduleCallback with a -1 delay rather than being
                // shown straight from the connection callback.
                ScheduleCallback(delegate() { PopupManager.ShowMessageBox("map error", error, delegate() { }, PopupPriority.High); }, -1.0f);
                _mainMenu.CancelCreate();
            }
        }); 
    }

    public void OnClick(string gameID, string mapKey)
    {
        foreach (GameDescription g in _gameDescs)
        {
            // Every pending invite gets an answer: only the invite for the clicked game is
            // accepted, and all others are declined.
            if ( !string.IsNullOrEmpty(g.InviteID) )
            {
                Globals.ConnectionMgr.RespondToInvite(g.InviteID, gameID == g.GameID);
            }
        }

        LaunchGame(gameID, mapKey);
    }

    public void LaunchGame(string gameID, string mapKey)
    {
        Globals.WindowMgr.HideSubWindow("SelectBoss");

        Globals.ConnectionMgr.LaunchGame(_prince,
                                         Globals.DebugMgr.IsSet("Standalone") ? mapKey : gameID,
                                         delegate(Connection connection, JoinGameResult result, string error)
                                         {
                                             // An analytics event records success or failure
                                             // before any error handling, keyed by map and game
                                             // ID.
                                             KontagentApi.Instance.TrackCustomEvent(mapKey, new KontagentApi.CustomEventParams()
                                                                                                { subtype1 = "world", subtype2 = "started", subtype3 = (connection == null ? "fail" : "success")},
                                                                                                 gameID);

                                             // A non-null connection means success, and nothing
                                             // else is needed here.
                                             if (connection != null) return;
                                             _mainMenu.CancelCreate();
                                             PopupManager.ShowMessageBox( "game startup error", error, delegate() { }, PopupPriority.High );
                                         }); 
    }

    public void OnDoneButtonClicked()
    {
        Globals.WindowMgr.HideSubWindow("SelectBoss");
        _mainMenu.CancelCreate();
    }

    private void ShowGames()
    {

        if (Globals.ConnectionMgr.MapDescMode == MapDescMode.Live)
        {
            // Array.Sort reorders the array given to Setup in place, so the caller sees the new
            // order too.
            Array.Sort(
            _gameDescs,
            (a, b) =>
            {
                // When both games are invited or both are not, required maps come first and then
                // higher levels. For example, uninvited levels 3 and 7 with neither required sort
                // as 7 then 3.
                if((string.IsNullOrEmpty( a.InvitedBy ) && string.IsNullOrEmpty( b.InvitedBy )) 
                    || (!string.IsNullOrEmpty(a.InvitedBy ) && !string.IsNullOrEmpty( b.InvitedBy )))
                {
                    var aMapDesc = a.MapShortDesc;
                    var bMapDesc = b.MapShortDesc;

                    bool aRequired = Globals.ConnectionMgr.LibraryConfig.MapDescMgr.IsRequiredMap(null, aMapDesc.Key);
                    bool bRequired = Globals.ConnectionMgr.LibraryConfig.MapDescMgr.IsRequiredMap(null, bMapDesc.Key);

                    if (aRequired != bRequired)
                    {
                        return aRequired ? -1 : 1;
                    }

                    return bMapDesc.Level.CompareTo(aMapDesc.Level);
                }

                // This is reached only for one invited and one uninvited game. Comparing b's null
                // or empty name with a's name gives a negative result, so the invited game sorts
                // ahead.
                return String.Compare( b.InvitedBy, a.InvitedBy, StringComparison.Ordinal );
            }
            );
        }

        ScrollList.ClearList(true);

        int index = 0;
        // index carries on into the inventory loop, so odd-row styling alternates across both
        // groups.
        foreach(GameDescription gameDesc in _gameDescs)
        {
            IUIListObject item = ScrollList.CreateItem(String.IsNullOrEmpty( gameDesc.InvitedBy ) ? EntryPrototype : InvitePrototype);
            item.RenderCamera = ScrollList.renderCamera;

            SelectBossEntry entry = item.gameObject.GetComponent<SelectBossEntry>();
            entry.Init(gameDesc, this._prince, Globals.ConnectionMgr.LibraryConfig, index, this);
            index += 1;
        }

        foreach(InventoryItem invItem in _player.Inventory )
        {
            WODesc woDesc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(invItem.Key);
            if (woDesc == null)
            {
                continue;
            }

            // Only items whose description type is "wotype_bossmap" become rows; unknown keys are
            // skipped.
            if(woDesc.Type != "wotype_bossmap")
            {
                continue;
            }

            Assert.Test(invItem.Key.StartsWith("wo_"));
            // The three-character "wo_" prefix is removed, so an item key "wo_x" looks up map "x".
            LanleVo.Simulation.MapShortDesc shortDesc = Globals.ConnectionMgr.LibraryConfig.MapDescMgr.LookupMapDescShort(invItem.Key.Remove(0, 3), MapDescMode.Live);

            IUIListObject item = ScrollList.CreateItem(BossMapPrototype);
            item.RenderCamera = ScrollList.renderCamera;

            SelectBossEntry entry = item.gameObject.GetComponent<SelectBossEntry>();
            entry.Init(invItem.Key, shortDesc, this._prince, Globals.ConnectionMgr.LibraryConfig, index, this);
            index += 1;
        }
    }
}
