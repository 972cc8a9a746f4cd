/*
 * Shows the shared in-game chat log as a scroll list and sends the local player's typed messages
 * as queued chat actions. Each frame Update clears the player's unseen-chat flag, reserves camera
 * space for the panel and picks up the game's chat manager. It then calls SetupDisplay only when
 * the manager holds a different number of entries than have been drawn. SetupDisplay appends only
 * the entries not yet shown, adding date headings, sender name rows and message or location rows.
 * Tapping a name or location row moves the camera there and spawns a ping marker.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class ChatGlobalWindow : MonoBehaviour {
	const float ForceRefreshTiming = 600;

	[UsedImplicitly] public SpriteText Title;

	[UsedImplicitly] public GameObject ChatHeadingPrototype;
	[UsedImplicitly] public GameObject ChatTextPrototype;
	[UsedImplicitly] public GameObject ChatNamePrototype;
	[UsedImplicitly] public GameObject ChatLocationPrototype;
	[UsedImplicitly] public GameObject ChatBulletPrototype;

	[UsedImplicitly] public UIScrollList ScrollList;
	[UsedImplicitly] public UISlider Slider;
	[UsedImplicitly] public BTButton Back;

	[UsedImplicitly] public GameObject PingIndicatorPrefab;

	GlobalChatMgr _globalChatMgr;
	/// <summary>
	/// Player index of the last drawn row; -1 means the next entry must start with a name row.
	/// </summary>
	int _lastPlayerIndex = -1;
	/// <summary>
	/// Number of chat entries already drawn, which is also the index of the next entry to draw.
	/// </summary>
	int _updateLength = 0;
	/// <summary>
	/// Trimmed text of the last date heading; null until a heading has been drawn.
	/// </summary>
	string _lastDateString;
	float _lastRefreshTime;

	/// <summary>
	/// Update replaces this value from the running game every frame while a game instance exists.
	/// </summary>
	public void SetGlobalChatMgr(GlobalChatMgr globalChatMgr) {
		_globalChatMgr = globalChatMgr;
	}

	/// <summary>
	/// Leading and trailing whitespace is trimmed, and blank messages are dropped. A sent message
	/// carries no location (null), unlike pings, which send an empty message with a location.
	/// </summary>
	void Send(string message)
	{
		if (Globals.GameInstance == null) return;

		message = message.Trim();
		if (message.Length > 0)
		{
			Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
				new PlayerActionChat(Globals.GameInstance.LocalPlayer, message, false, null));			
		}
	}

	[UsedImplicitly]
	public void ExitClicked()
	{
	}

	public void OnTextEntered(string text)
	{
		Send(text);
	}

	public void Setup(WOChat woChat, bool forceRefresh)
	{
	}

	/// <summary>
	/// Empties the list and rewinds all counters, so the next SetupDisplay redraws every entry from
	/// index 0 as if none had been shown.
	/// </summary>
	void DoReset()
	{
		ScrollList.ClearList(true);
		_updateLength = 0;
		_lastPlayerIndex = -1;
		_lastDateString = null;
	}

	[UsedImplicitly]
	public void OnDisable()
	{
		// Removes the right camera offset that Update adds on every frame.
		if (Globals.GameInstance!=null)
			Globals.GameInstance.CameraController.RemoveOffsets(this);
	}
				
	[UsedImplicitly]
	public void Update()
	{
		// The flag is cleared through the action queue rather than set directly; observers are
		// skipped.
		if(Globals.GameInstance!=null && Globals.GameInstance.LocalPlayer!=null && Globals.GameInstance.LocalPlayer.HasUnseenChat && !Globals.GameInstance.IsObserver)
		{
			Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(
				new PlayerActionClearHasUnseenChat(Globals.GameInstance.LocalPlayer));
		}
		
		// On the frame Escape is pressed, the offset and the refresh are skipped.
		if (Input.GetKeyDown(KeyCode.Escape)) return;
		
		// MAGIC-NUMBER: Sidewindow main chat background is already sensing these things, but the sizeOnScreen field
		// doesn't appear to always be updated on start.
		
		if(Globals.GameInstance!=null)
		{
			// The offset is reapplied every frame because the panel width can change after start,
			// as the note above explains.
			Globals.GameInstance.CameraController.AddRightOffset(this, (int)Back.sizeOnScreen.x);
			_globalChatMgr = Globals.GameInstance.Game.GlobalChatMgr;
		}
		
		if (_globalChatMgr == null)
			return;

		// Fewer entries than already shown means the log was reset, so rebuild it
		if (_globalChatMgr.ChatEntries.Count < _updateLength)
		{
			DoReset();
		}
		
		if(_globalChatMgr.ChatEntries.Count == 0)
		{
			// An empty log hides the slider; SetupDisplay is not reached in that case unless
			// entries were reset.
			Slider.Hide(true);
		}

		if (_globalChatMgr.ChatEntries.Count == _updateLength)
			return;
		
		SetupDisplay();
	}
		
	void LocationButtonInputDelegate(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if( ptr.targetObj != null && ptr.targetObj.transform != null && ptr.targetObj.transform.parent != null)
			{
				ChatItem chatItem = ptr.targetObj.transform.parent.GetComponent<ChatItem>();
				if(chatItem != null && chatItem.Loc != null && Globals.GameInstance != null)
				{
					Globals.GameInstance.CameraController.FocusOnWorldLoc(chatItem.Loc, true, delegate {});
					PlacePing(chatItem.Loc);
				}
			}
		}
	}

	public void PlacePing(WorldLoc loc) {
		GameObject ping = Instantiate(PingIndicatorPrefab) as GameObject;
		if (ping != null) {
			ping.transform.position = CameraController.WorldToGlobalScreen(loc);
		}
	}

	/// <summary>
	/// Appends rows for entries [_updateLength, Count) and advances _updateLength once per entry,
	/// so repeated calls never duplicate rows.
	/// </summary>
	void SetupDisplay()
	{
		var gameObject = Globals.GameInstance;
		if (gameObject == null)
			return;

		var game = gameObject.Game;
		if (game == null) 
			return;
		
		_lastRefreshTime = Time.time;
		
		// Only heading rows advance this starting height; name and message rows are created at its
		// current value.
		float updatePosY = 96;
		
		// Sampled before anything is added, so the list auto-scrolls only if the reader was
		// already at the bottom or all content fitted.
		bool wasAtEnd = ScrollList.ScrollPosition >= 1.0f;

		if (ScrollList.UnviewableArea <= 0)
		{
			wasAtEnd = true;
		}

		while (_updateLength < _globalChatMgr.ChatEntries.Count)
		{
			var chatEntry = _globalChatMgr.ChatEntries[_updateLength];
			
			bool isCurrentDay;
			var timeDescription = chatEntry.GetTimeDescription(out isCurrentDay);

			// Today's entries get no heading until some heading exists. Once a heading has been
			// drawn, or an entry is from another day, a heading is added whenever the description
			// changes. Example: an old entry adds heading A, then today's entry adds a blank
			// spacer plus heading B.
			if (_lastDateString != null || !isCurrentDay)
			{
				//trim the string down to the minimum format
				if (_lastDateString != timeDescription)
				{
					timeDescription = timeDescription.Trim('\n', '\r', ' ');
					if (_lastDateString != null)
					{
						// Blank heading used as a spacer between date groups; its text is never
						// set.
						var go = (GameObject)Instantiate(ChatHeadingPrototype, new Vector3(-220, updatePosY, -2), Quaternion.identity);
						go.transform.parent = transform;

						var text = (SpriteText) go.GetComponentInChildren(typeof (SpriteText));
						updatePosY += text.BottomRight.y - text.TopLeft.y;

						ScrollList.AddItem((IUIListObject) go.GetComponent(typeof (UIListItemContainer)));
					}
						
					var go1 = (GameObject)Instantiate(ChatHeadingPrototype, new Vector3(-220, updatePosY, -2), Quaternion.identity);
					go1.transform.parent = transform;

					var text1 = (SpriteText) go1.GetComponentInChildren(typeof (SpriteText));
					text1.Text = timeDescription;
					
					updatePosY += text1.BottomRight.y - text1.TopLeft.y;
						
					ScrollList.AddItem((IUIListObject) go1.GetComponent(typeof (UIListItemContainer)));
					_lastDateString = timeDescription;
					// Forces a name row for the first entry under a new heading, even if the
					// sender is unchanged.
					_lastPlayerIndex = -1;
				}
			}

			Player player = null;
			if (chatEntry.PlayerIndex >= 0) {
				player = game.GetPlayerByIndex(chatEntry.PlayerIndex);
			}

			//update the player if it has changed
			if (chatEntry.PlayerIndex != _lastPlayerIndex || chatEntry.PlayerIndex < 0)
			{
				var go = (GameObject)Instantiate(ChatNamePrototype, new Vector3(-204, updatePosY, -2), Quaternion.identity);
				go.transform.parent = transform;
				
				var item = go.GetComponent<ChatItem>();
				
				var playerName = "LanleVo";
				
				if (player != null)
				{
					playerName = GameUiUtil.ExtractNameFromPlayerDisplayName(player.DisplayName);
					if (!player.IsHuman)
					{
						// Any non-human sender is shown under the primary boss's display name.
						playerName = game.GetPrimaryBoss().BossDesc.DisplayName;
					}
				}
				
				item.Text.Text = playerName + ":";
				_lastPlayerIndex = chatEntry.PlayerIndex;
				
				item.LocationButton.AddInputDelegate(LocationButtonInputDelegate);
				if (player != null)
				{
					// Tapping the name row focuses the sender's base location.
					item.SetLoc(player.GetBaseLoc(game));
				}

				ScrollList.AddItem((IUIListObject) go.GetComponent(typeof (UIListItemContainer)));

			}

			// An entry with a location shows a location link instead of its message text. The
			// coordinates are truncated to ints, and the terrain object's name is included when
			// one exists there.
			if (chatEntry.Loc != null)
			{
				var go = (GameObject)Instantiate(ChatLocationPrototype, new Vector3(-204, updatePosY, -2), Quaternion.identity);
				go.transform.parent = transform;
				
				var item = go.GetComponent<ChatItem>();

				var terrainObj = gameObject.Game.World.GetTerrainObject(chatEntry.Loc);
				if(terrainObj != null)
				{
					item.Text.Text = string.Format("[Go to {2} at {0}, {1}]", (int)chatEntry.Loc.X, (int)chatEntry.Loc.Y, terrainObj.WODesc.DisplayName);
				}
				else
				{
					item.Text.Text = string.Format("[Go to location at {0}, {1}]", (int)chatEntry.Loc.X, (int)chatEntry.Loc.Y);
				}
				item.LocationButton.AddInputDelegate(LocationButtonInputDelegate);
				item.SetLoc(chatEntry.Loc);
				_lastPlayerIndex = chatEntry.PlayerIndex;

				ScrollList.AddItem((IUIListObject) go.GetComponent(typeof (UIListItemContainer)));
			}
			else
			{
				var go = (GameObject)Instantiate(ChatTextPrototype, new Vector3(-204, updatePosY, -2), Quaternion.identity);
				go.transform.parent = transform;

				var item = go.GetComponent<ChatItem>();
				// In this branch chatEntry.Loc is null, so the row carries no location.
				item.SetLoc(chatEntry.Loc);
				item.Name.Text = string.Empty;
				_lastPlayerIndex = chatEntry.PlayerIndex;
					
				item.Text.Text = chatEntry.Message.Trim();

				ScrollList.AddItem((IUIListObject) go.GetComponent(typeof (UIListItemContainer)));
			}
				
			// The slider is shown only while content overflows the viewable area.
			Slider.Hide(ScrollList.UnviewableArea <= 0);
						
			if (wasAtEnd)
			{
				ScrollList.ScrollListTo(1.0f);
			}
			
			_updateLength++;
		}
	}
}
