/*
 * Creates and removes the edge markers. Every frame, Update makes sure each active player with a
 * base location has one NavPointer, built from a prefab and given the game instance, player,
 * location, confining rectangle and UI camera. It destroys markers whose player no longer
 * qualifies. Chat markers come and go with world-object events once SetupGameInstance registers
 * the handlers; Update only refreshes their rectangle. Awake finds the UI camera, and tutorial
 * games get no updates.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class NavPointerMgr : MonoBehaviour
{
    [UsedImplicitly]
    public GameInstance GameInstance;

    [UsedImplicitly]
    public GameObject NavPointerPrefab;

    [UsedImplicitly]
    public GameObject NavPointerChatPrefab;
        
    [UsedImplicitly]
    public int LeftInset = 105;

    [UsedImplicitly]
    public int RightInset = 5;

    [UsedImplicitly]
    public int TopInset = 68;

    [UsedImplicitly]
    public int BottomInset = 5;


    /// <summary>
    /// Player markers are rebuilt by Update; chat markers are tracked from world-object events.
    /// </summary>
    private readonly List<NavPointer> _navPointers = new List<NavPointer>();
    private readonly List<NavPointerChat> _chatNavPointers = new List<NavPointerChat>();

    public Camera RenderCamera { get; set; }
    
    [UsedImplicitly]
    public void Awake()
    {
        RenderCamera = GameObject.Find("UI/UICamera").GetComponent<Camera>();
    }

    private void OnWorldObjectAdded(WorldObject wo)
    {
        WOChat woChat = wo as WOChat;
        if (woChat == null)
        {
            return;
        }
        // Ghost chats get no marker.
        if (woChat.IsGhost)
        {
            return;
        }

        var obj = Instantiate(NavPointerChatPrefab) as GameObject;
        Assert.Test(obj != null);
        obj.transform.parent = transform;

        var navPointer = obj.GetComponent<NavPointerChat>();
        Assert.Test(navPointer != null);

        navPointer.SetGameInstance(GameInstance);
        navPointer.Setup(woChat);

        _chatNavPointers.Add(navPointer);
    }

    private void OnWorldObjectRemoved(WorldObject wo)
    {
        WOChat woChat = wo as WOChat;
        if (woChat == null)
        {
            return;
        }
        
        // Matches by chat instance; only the first match is destroyed and removed.
        var chatNavPointer = _chatNavPointers.Find(chat => chat.WOChat == woChat);
        if (chatNavPointer != null)
        {
            Destroy(chatNavPointer.gameObject);
            _chatNavPointers.Remove(chatNavPointer);
        }
    }

    public void SetupGameInstance()
    {
        GameInstance.Game.WorldObjectsMgr.AddWorldObjectAddedHandler(OnWorldObjectAdded);
        GameInstance.Game.WorldObjectsMgr.AddWorldObjectRemovedHandler(OnWorldObjectRemoved);
    }

    /// <summary>
    /// Linear search by player index; returns null when no marker exists for it.
    /// </summary>
    public NavPointer GetNavPointer(int playerIndex)
    {
        foreach (var navPointer in _navPointers)
        {
            if (navPointer.Player.PlayerIndex == playerIndex)
            {
                return navPointer;
            }
        }
        return null;
    }

    [UsedImplicitly]
    public void HandleResolutionChange()
    {
        foreach (var navPointer in _navPointers)
        {
            Destroy(navPointer.gameObject);
        }
        _navPointers.Clear();
    }

    [UsedImplicitly]
    public void Update()
    {
        if (Globals.GameInstance == null)
        {
            return;
        }

        Assert.Test(RenderCamera != null);
        Game game = Globals.GameInstance.Game;

        if (game.IsTutorial)
        {
            return;
        }

        // Mark-and-sweep: every marker starts unused, each qualifying player marks its marker, and
        // the unmarked ones are destroyed at the end.
        foreach (var navPointer in _navPointers)
        {
            navPointer.InUse = false;
        }

        var rect = GameInstance.CameraController.CenteringRect;

        foreach (var chat in _chatNavPointers)
        {
            chat.SetConfiningRect(rect);
        }

        foreach (Player player in game.Players)
        {
            if (!player.IsActive)
            {
                continue;
            }

            var playerLoc = player.GetBaseLoc(game);
            if (playerLoc == null)
            {
                continue;
            }

            NavPointer navPointer = null;
            foreach (var p in _navPointers)
            {
                // Existing markers are matched by player instance and get the current rectangle.
                if (p.Player != player)
                {
                    continue;
                }
                navPointer = p;
                navPointer.SetConfiningRect(rect);
                break;
            }

            if (navPointer == null)
            {
                var obj = Instantiate(NavPointerPrefab) as GameObject;
                Assert.Test(obj != null);
                navPointer = obj.GetComponent<NavPointer>();
                navPointer.SetGameInstance(GameInstance);
                _navPointers.Add(navPointer);
                navPointer.Player = player;
                navPointer.Loc = playerLoc;
                navPointer.SetConfiningRect(rect);
                
                obj.transform.parent = transform;
                // SetCamera reaches the root and its direct children only; deeper descendants get
                // no camera here.
                obj.SendMessage("SetCamera", RenderCamera);
                int childCount = obj.transform.GetChildCount();
                for (int i = 0; i < childCount; i++)
                {
                    obj.transform.GetChild(i).SendMessage("SetCamera", RenderCamera);
                }
            }

            navPointer.InUse = true;
        }

        // Iterates backward so RemoveAt does not shift unvisited entries.
        for (int i = _navPointers.Count - 1; i >= 0; i--)
        {
            if (!_navPointers[i].InUse)
            {
                Destroy(_navPointers[i].gameObject);
                _navPointers.RemoveAt(i);
                continue;
            }
        }
    }
}
