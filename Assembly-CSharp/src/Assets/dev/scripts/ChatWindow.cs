/*
 * Shows the chat history of a world chat object and sends new messages through the local player's
 * action queue. Setup binds the window to a WOChat and resets it. Each Update then appends only
 * the entries past _updateLength, adding time headings and hiding repeated sender names. The list
 * is rebuilt when entries shrink or every ten minutes. Showing and hiding report the seen entry
 * count, and clearing needs confirmation before the clearing chat action is sent.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

#pragma warning disable 649

public class ChatWindow : Window {
    /// <summary>
    /// Ten minutes in seconds. Update forces a full rebuild once Time.time is past the last build
    /// time by this much.
    /// </summary>
    private const float FORCE_REFRESH_TIMING = 10f * 60f;

    [UsedImplicitly]
    public UITextField TextField;

    [UsedImplicitly]
    public SpriteText Title;

    [UsedImplicitly]
    public GameObject ChatHeadingPrototype;

    [UsedImplicitly]
    public GameObject ChatTextPrototype;

    [UsedImplicitly]
    public GameObject ChatBulletPrototype;

    [UsedImplicitly]
    public UIScrollList ScrollList;

    [UsedImplicitly]
    public UISlider Slider;

    [UsedImplicitly]
    public BTButton Back;

    [UsedImplicitly]
    public BTButton ClearButton;

    [UsedImplicitly]
    public UIInteractivePanel InteractivePanel;

    private WOChat _woChat;
    /// <summary>
    /// Number of chat entries already added to the list. SetupDisplay resumes from this index, and
    /// DoReset sets it back to 0.
    /// </summary>
    private int _updateLength = -1;
    /// <summary>
    /// Time heading of the last rendered group. It is null until the first heading, which also
    /// means no spacer goes before that heading.
    /// </summary>
    private string _lastDateString;
    /// <summary>
    /// Sender of the previous rendered message. It is -1 after a heading or reset, so the next
    /// message shows its sender name.
    /// </summary>
    private int _lastPlayerIndex = -1;
    /// <summary>
    /// True until the first display pass after a reset; it makes Update run SetupDisplay even when
    /// no entries were added.
    /// </summary>
    private bool _newObject = true;
    private float _lastRefreshTime;

    public override bool AllowInput {
        get { return true; }
    }

    [UsedImplicitly]
    void Start() {
        UIManager.instance.FocusObject = TextField;
        TextField.Text = string.Empty;
    }

    public override void OnShow() {
        base.OnShow();

        UIManager.instance.FocusObject = TextField;
        TextField.Text = String.Empty;

        NotifyHasSeen();

        // Observers, or a window without a game instance, can read the chat but not type.
        if (GameInstance == null || GameInstance.IsObserver) {
            TextField.controlIsEnabled = false;
        }
    }

    public override void OnHide() {
        base.OnHide();

        NotifyHasSeen();
    }

    /// <summary>
    /// Sends only text that is non-empty after trimming, tied to the chat's location. The field is
    /// cleared and refocused either way.
    /// </summary>
    private void Send() {
        if (Globals.GameInstance == null) {
            Release();
            return;
        }

        string text = TextField.Text;
        text = text.Trim();

        if (!String.IsNullOrEmpty(text)) {
            Globals.GameInstance.PlayerActionQueueMgr
                   .AddLocalPlayerAction(new PlayerActionChat(Globals.GameInstance.LocalPlayer, TextField.Text, false,
                                                              _woChat.Loc));
        }

        TextField.Text = String.Empty;

        UIManager.instance.FocusObject = TextField;
    }

    /// <summary>
    /// Observers record the seen count directly on the chat object. Players queue a
    /// PlayerActionChatSeen with the current entry count, only when HasSeenLatest is false.
    /// </summary>
    private void NotifyHasSeen() {
        if (Globals.GameInstance == null) {
            return;
        }

        Player player = Globals.GameInstance.LocalPlayer;
        if (Globals.GameInstance.IsObserver) {
            _woChat.SetPlayerSeenUpdateIncrement(player.PlayerIndex, _woChat.ChatEntries.Count);
        } else if (!_woChat.HasSeenLatest(player)) {
            Globals.GameInstance.PlayerActionQueueMgr
                   .AddLocalPlayerAction(new PlayerActionChatSeen(player, _woChat.Loc, _woChat.ChatEntries.Count));
        }
    }

    [UsedImplicitly]
    public void OKClicked() {
        Send();
    }

    [UsedImplicitly]
    public void ClearClicked() {
        // The confirm callback sends a chat action with empty text and the clear flag set, only if
        // the game, chat object and location still exist when it runs. Cancel does nothing.
        PopupManager.ShowTwoButtonMessageBox("Are you sure?", "This action will clear the chat history for this location!",
                                             () => {
                                                 if (GameInstance != null &&
                                                     _woChat != null &&
                                                     _woChat.Loc != null) {
                                                     GameInstance.PlayerActionQueueMgr
                                                                 .AddLocalPlayerAction(new PlayerActionChat(GameInstance.LocalPlayer,
                                                                                                            String.Empty,
                                                                                                            true,
                                                                                                            _woChat
                                                                                                                .Loc));
                                                 }
                                             },
                                             () => { }, PopupPriority.High, "ok", "cancel");
    }

    [UsedImplicitly]
    public void ExitClicked() {
        Release();
    }

    [UsedImplicitly]
    public void OnTextEntered() {
        Send();
    }

    public void Setup(WOChat woChat, bool forceRefresh) {
        // Rebinding to the same chat object keeps the built list unless forceRefresh is set.
        if (!ReferenceEquals(_woChat, woChat) || forceRefresh) {
            _woChat = woChat;
            DoReset();
        }
    }

    private void DoReset() {
        ScrollList.ClearList(true);
        _updateLength = 0;
        _lastPlayerIndex = -1;
        _lastDateString = null;

        TextField.Text = String.Empty;
        // Focus moves to the text field only when a display pass has run since the last reset.
        if (!_newObject) {
            UIManager.instance.FocusObject = TextField;
        }

        _newObject = true;
    }

    [UsedImplicitly]
    public override void Update() {
        base.Update();

        if (Input.GetKeyDown(KeyCode.Escape)) {
            Release();
            return;
        }

        // The window closes once its chat object is gone or is no longer alive.
        if (_woChat == null ||
            _woChat.WorldObjectState != WorldObjectState.Alive) {
            Release();
            return;
        }

    // Fewer entries than were already rendered means the history was cleared or replaced, so the
    // list is rebuilt from scratch.
    if (_woChat.ChatEntries.Count < _updateLength) {
      DoReset();
    }

        // Only the chat's owner can use the clear button.
        ClearButton.controlIsEnabled = _woChat.PlayerIndex == GameInstance.LocalPlayer.PlayerIndex;

        // Keeps the dragged window inside the screen. On a 1920-pixel-wide screen with a 400-pixel
        // back, x is limited to -760..760; z is left effectively free.
        InteractivePanel.dragBoundaryMin = new Vector3((int)(-Screen.width / 2f + Back.PixelSize.x / 2f),
                                                            (int)(-Screen.height / 2f + Back.PixelSize.y / 2f),
                                                            -10000);
        InteractivePanel.dragBoundaryMax = new Vector3((int)(Screen.width / 2f - Back.PixelSize.x / 2f),
                                                                (int)(Screen.height / 2f - Back.PixelSize.y / 2f),
                                                                10000);

        if (_woChat.ChatEntries.Count == 0) {
            Slider.Hide(true);
        }

        if (Time.time > _lastRefreshTime + FORCE_REFRESH_TIMING) {
            Setup(_woChat, true);
        }

        // Skips the pass when nothing new arrived and no reset is pending.
        if (_woChat.ChatEntries.Count == _updateLength && !_newObject) {
            return;
        }

        SetupDisplay(_woChat);
    _newObject = false;
    }

    private void SetupDisplay(WOChat woChat) {
        GameInstance gameInstance = Globals.GameInstance;
        if (gameInstance == null) {
            return;
        }

        Game game = gameInstance.Game;
        if (game == null) {
            return;
        }

        _lastRefreshTime = Time.time;

        Player player = game.GetPlayerByIndex(woChat.PlayerIndex);
        Title.Text = string.Format("Owner: {0}", player.DisplayName);

        const float MAX_CHAT_MESSAGE_SPACING =
            16f; // In world space. Fake so chat message spacing remains constant no matter the window size
        // yPos starts at 96 and grows by each heading's height; chat text rows take the current
        // yPos without advancing it.
        float yPos = MAX_CHAT_MESSAGE_SPACING * 6f; // Start off down a few lines
        // Auto-scroll stays on only if the list was already at the bottom or cannot scroll yet, so
        // reading older messages is not interrupted.
        bool isScrolledToBottom = ScrollList.ScrollPosition >= 1f;
        if (ScrollList.UnviewableArea <= 0f) {
            // Always scroll to bottom initially
            isScrolledToBottom = true;
        }
        while (_updateLength < woChat.ChatEntries.Count) {
            ChatEntry entry = woChat.ChatEntries[_updateLength];

            bool isMyMessage;
            string timeDesc = entry.GetTimeDescription(out isMyMessage);

            // A heading is added when the time description changes. The exception: while no
            // heading exists yet, entries flagged isMyMessage get none.
            if ((_lastDateString != null || !isMyMessage) &&
                timeDesc != _lastDateString) {
                timeDesc = timeDesc.Trim('\n', '\r', ' ');

                if (_lastDateString != null) {
                    // After the first heading, each new heading comes after an empty heading
                    // instance that acts as a gap.
                    GameObject spacer =
                            (GameObject)Instantiate(ChatHeadingPrototype, new Vector3(-220, yPos, -2.0f),
                                                    Quaternion.identity);
                    spacer.transform.parent = transform;
                    SpriteText spacerInfo =
                            (SpriteText)spacer.GetComponentInChildren(
                                    typeof(SpriteText));
                    yPos += spacerInfo.BottomRight.y - spacerInfo.TopLeft.y;
                    ScrollList.AddItem(
                                       (IUIListObject)spacer.GetComponent(
                                                                typeof(UIListItemContainer)));
                }

                GameObject chatHeading =
                        (GameObject)Instantiate(ChatHeadingPrototype, new Vector3(-220, yPos, -2.0f),
                                                Quaternion.identity);
                chatHeading.transform.parent = transform;
                SpriteText info =
                        (SpriteText)chatHeading.GetComponentInChildren(
                                typeof(SpriteText));
                info.Text = timeDesc;
                yPos += info.BottomRight.y - info.TopLeft.y;
                ScrollList.AddItem(
                                   (IUIListObject)chatHeading.GetComponent(
                                                            typeof(UIListItemContainer)));
                _lastDateString = timeDesc;
                // Reset so the first message under a new heading always shows its sender.
                _lastPlayerIndex = -1;
            }

            GameObject chatText =
                    (GameObject)Instantiate(ChatTextPrototype, new Vector3(-204, yPos, -2.0f),
                                            Quaternion.identity);

            chatText.transform.parent = transform;
            ChatItem chatItem = chatText.GetComponent<ChatItem>();
            Player owningPlayer = game.GetPlayerByIndex(entry.PlayerIndex);
            string playerName = GameUiUtil.ExtractNameFromPlayerDisplayName(owningPlayer.DisplayName);
            // Consecutive messages from one sender show the name only on the first. Senders 2, 2,
            // 3 give the names A, blank, B.
            chatItem.Name.Text = entry.PlayerIndex != _lastPlayerIndex ? playerName : string.Empty;

            _lastPlayerIndex = entry.PlayerIndex;
            chatItem.Text.Text = entry.Message.Trim();
            ScrollList.AddItem((IUIListObject)chatText.GetComponent(typeof(UIListItemContainer)));

            // The slider is shown only while part of the list lies outside the view.
            Slider.Hide(!(ScrollList.UnviewableArea > 0f));
            if (isScrolledToBottom) {
                ScrollList.ScrollListTo(1f);
            }

            _updateLength++;
        }
    }
}
