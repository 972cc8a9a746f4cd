/*
 * Shows a prince's end-of-game report: rows of earned goals, XP bonuses and loot, star icons, an
 * XP counter and an animated level bar. OnShow picks where the XP reward comes from and sets up
 * the buttons, then InternalSetup resets state and, unless the report is display-only, asks the
 * connection manager to grant loot and XP. The first Update after setup turns the reward into a
 * queue of timed ReportEvent steps. Every frame, ProcessReportEvents plays the head of that queue.
 * The Continue and chat buttons appear once the queue is empty and both grants have succeeded. The
 * button handlers then mark the pending player event in flight and run the one-shot completion
 * delegate after the server processes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LanleVo.Simulation;
using UnityEngine;
using JetBrains.Annotations;

public class RoyalReport : Window
{
    private const float MAX_TIME_BEFORE_BUTTON_SHOW = 2f;

    /// <summary>
    /// One step of the playback queue. When the step starts, each field that is set (non-null,
    /// non-empty, above zero, or a star index of zero or more) fires one effect. Timing is how many
    /// seconds the step stays at the head of the queue before the next one starts.
    /// </summary>
    private class ReportEvent
    {
        public string LeftSide;
        public string RightSide;
        public string[] LootKeys;
        public int Xp;
        public string StarAnim;
        public bool FlyXpToBar;
        /// <summary>
        /// An XP offset added to the prince's stored Xp when the bar is redrawn; MinOnBar and
        /// MaxOnBar are the level bounds the bar spans.
        /// </summary>
        public int XpOnBar;
        public int MinOnBar;
        public int MaxOnBar;
        public float Timing;
        /// <summary>
        /// Zero means the step has not started yet; ProcessReportEvents stamps Time.time here on
        /// the first frame it sees the step at the head.
        /// </summary>
        public float StartTime;
        /// <summary>
        /// -1 means no star; a value of zero or more is an index into StarSprites whose inner
        /// sprite is revealed and animated.
        /// </summary>
        public int StarToModify = -1;
    }

    public BTButton PostGameChatButton;
    public BTButton ContinueButton;
    public BTButton HideButton;
    public GameObject PrincePanel;
    public SpriteText PrinceName;
    public SpriteText PrinceLevel;

    public BTButton LevelBarSprite; // Not hooked up to an action.
    public PrinceLevelBar PrinceLevelBar;
    public int MaxBarSpriteWidth;
    public SpriteText LevelBarText;

    public SpriteText EarnedXpText;

    public SpriteText SubtitleText;
    public UIScrollList ScrollList;
    public UISlider Slider;

    public GameObject ListItemPrefab;
    public GameObject ListItemLootPrefab;

    /// <summary>
    /// Indexed by star position. Child 0 of each entry holds the inner PackedSprite that is hidden
    /// on layout and revealed when that star is awarded, so the list needs an entry for every star
    /// the reward can name.
    /// </summary>
    public List<UIButton> StarSprites = new List<UIButton>();
    /// <summary>
    /// Horizontal gap in local units between neighbouring star centres, used by
    /// SetVisibilityAndSpaceStars to centre the row.
    /// </summary>
    public int StarSpacing = 50;

    /// <summary>
    /// One-shot callback: CallCompleted clears it before invoking it, so it runs at most once per
    /// Setup call.
    /// </summary>
    private Action<NavPanelTabSelection> _completed;

    /// <summary>
    /// Ordered playback queue whose head is index 0; Update fills it once per setup and
    /// ProcessReportEvents drains it from the front.
    /// </summary>
    private readonly List<ReportEvent> _reportEvents = new List<ReportEvent>();
    /// <summary>
    /// False after InternalSetup, which makes the next Update build the event queue; Update sets it
    /// true right after building, so the build happens once per show.
    /// </summary>
    private bool _levelProgressSet;
    /// <summary>
    /// Ensures only one leading pause step is inserted per build; Update clears it just before
    /// building.
    /// </summary>
    private bool _pauseSet;
    /// <summary>
    /// Set by the grant callbacks (or directly in display-only mode); EvalButtonState needs both
    /// this and _lootGained to be true.
    /// </summary>
    private bool _xpGained;
    private bool _lootGained;
    /// <summary>
    /// True when no player event reward is pending. In that mode every step's Timing is 0, so the
    /// whole queue starts and finishes within a single ProcessReportEvents call.
    /// </summary>
    private bool _onlyDisplay;
    /// <summary>
    /// When true, Update skips the XP fly-to-bar step and the level-bar steps, even if XP was
    /// earned.
    /// </summary>
    private bool _noXpFlyover;

    private Game _game;
    private XPReward _xpReward;
    private List<string> _loot;
    private PrinceDescription _princeDesc;
    private PlayerDescription _playerDesc;

    private float _setupTime;

    /// <summary>
    /// The XP value the bar currently shows; 0 tells Update to derive the level label from the
    /// prince's stored Xp instead.
    /// </summary>
    private int _currXpBarDisplay;
    /// <summary>
    /// Starts at -1 so the first level computed in Update cannot trigger a pulse, since a pulse
    /// needs a previous level above 0.
    /// </summary>
    private int _lastLevel = -1;

    /// <summary>
    /// The pending reward event taken from the local player in OnShow; null when the next event is
    /// not an XP reward.
    /// </summary>
    private PlayerEventXpReward _playerEventXpReward;
    private bool _hasRequiredMap;

    /// <summary>
    /// Only stores the delegate; CallCompleted invokes it later with the tab the UI should move to.
    /// </summary>
    public void Setup(Action<NavPanelTabSelection> completed)
    {
        _completed = completed;
    }

    /// <summary>
    /// Resets per-show state and starts the server grants. It runs at the end of OnShow and must
    /// come before the next Update, which builds the queue from the fields set here.
    /// </summary>
    private void InternalSetup(Game game, XPReward xpReward, PrinceDescription princeDesc, bool onlyDisplay)
    {
        PrincePanel.SetActive(!onlyDisplay);

        // Clears the previous show's queue and rows so that a re-shown report starts empty.
        _reportEvents.Clear();
        ScrollList.ClearList(true);

        _onlyDisplay = onlyDisplay;
        _noXpFlyover = onlyDisplay;

        _game = game;
        _xpReward = xpReward;
        // This is the reward's own list, not a copy, so the clear below and the crown removals in
        // Update change the reward object itself.
        _loot = _xpReward.LootAwarded;

        // Zeroing every XP field makes each XP branch in Update skip. In non-display mode the
        // cleared loot list produces only the "No loot this time!" row.
        if ((int)game.GameDescription.Version < 679)
        {
            // Only incorporate process information from games played with the version of the game with the current xp calcs.
            // All other games are invalid.
            _loot.Clear();

            _xpReward.TotalXPRewarded = 0;
            _xpReward.XPPerStar = 0;
            _xpReward.XPForMiniBossDefeats = 0;
            _xpReward.XPForNumContributors = 0;
            _xpReward.XPForIncome = 0;
            _xpReward.XPForTrade = 0;
            _xpReward.XPForContribution = 0;
            _xpReward.CollectedXP = 0;
            _xpReward.XPForWinning = 0;
        }

        Assert.Test(_loot != null, "_loot != null");

        _princeDesc = princeDesc;
        _playerDesc = Globals.ConnectionMgr.PlayerDescription;

        _currXpBarDisplay = 0;

        _levelProgressSet = false;

        // Both grant requests are sent together and finish independently. Each callback stores its
        // success and re-checks the buttons, so a failed grant leaves its flag false and the
        // buttons stay hidden.
        if (!_onlyDisplay)
        {
            Globals.ConnectionMgr.GainLootForGame(_game.GameDescription.GameID, xpReward.RewardKey,
                (success, msg) =>
                {
                    _lootGained = success;
                    EvalButtonState();
                });

            Globals.ConnectionMgr.GainXpForGame(_princeDesc.PrinceID, xpReward.RewardKey,
                (success, msg) =>
                {
                    _xpGained = success;
                    EvalButtonState();
                });
        }
        else
        {
            // Display-only mode has nothing to grant, so both flags are set directly and the
            // buttons depend only on the queue emptying.
            _xpGained = true;
            _lootGained = true;
        }

        // If the prince's history already lists this game, the report switches to timed playback
        // with text rows, but the XP fly-to-bar and bar steps are suppressed. The grant requests
        // were already decided above and are not affected by this switch.
        if (_princeDesc.GameHistory.Find(details => details.GameId == _game.GameDescription.GameID) != null)
        {
            _onlyDisplay = false;
            _noXpFlyover = true;
        }

        _setupTime = Time.time;
    }

    /// <summary>
    /// Chooses the reward source. A pending player event that is not yet in flight supplies its own
    /// reward and enables Continue. Otherwise the reward is computed locally, only the Hide button
    /// is shown, and the report runs display-only.
    /// </summary>
    public override void OnShow()
    {
        base.OnShow();
        Assert.Test(GameInstance != null, "GameInstance != null");

        _playerEventXpReward = null;

        // Returns before any reward is chosen or InternalSetup runs, leaving the fields from any
        // earlier show in place.
        if (Globals.ConnectionMgr == null)
        {
            return;
        }

        Game game = GameInstance.Game;
        Player player = GameInstance.LocalPlayer;

        // List.Find returns null when no prince description matches the local player's PrinceID.
        PrinceDescription prince = Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions.Find(p => p.PrinceID == player.PrinceID);

        _hasRequiredMap = game.Config.MapDescMgr.HasRequiredMap(
            game.Config,
            prince,
            Globals.ConnectionMgr.GetPopSeg(),
            game.MapDesc.Key);

        // In any mode other than Live this forces the "Exit Game" or "OK" label below and skips
        // the required-map path in the Continue handler.
        if (Globals.ConnectionMgr.MapDescMode != MapDescMode.Live)
        {
            // We shouldn't be able to go to play these games.
            _hasRequiredMap = false;
        }

        // The as-cast yields null when the next player event is of another type, which selects the
        // locally computed reward.
        _playerEventXpReward = player.GetNextPlayerEvent() as PlayerEventXpReward;

        XPReward xpReward;
        if (_playerEventXpReward != null &&
            !_playerEventXpReward.InFlight)
        {
            // Player event xp reward
            xpReward = _playerEventXpReward.GetXpReward();

            // The chat button only applies when the game is over and more than one player is still
            // active.
            PostGameChatButton.gameObject.SetActive(game.GameIsOver && game.GetNumActivePlayers() > 1);

            ContinueButton.gameObject.SetActive(true);
            HideButton.gameObject.SetActive(false);

            // Blocks nav tab clicks while this result must be acknowledged; OnHide turns them back
            // on.
            if (_hasRequiredMap || !game.GameIsOver)
            {
                Globals.NavPanel.NavPanelTab.SetClicksEnabled(false);
            }
        }
        else
        {
            xpReward = game.GameDescription.CalcXpRewardForPrince(
                game,
                GameInstance.GameProcessing.ScoreUpdater.Game,
                player,
                false,
                null,
                null);

            PostGameChatButton.gameObject.SetActive(false);

            ContinueButton.gameObject.SetActive(false);
            HideButton.gameObject.SetActive(true);
        }

        // Label choice: with the required map it reads "Continue"; without it, "Exit Game" if the
        // game is over, else "OK".
        if (_hasRequiredMap)
        {
            ContinueButton.Text = "Continue";
        }
        else
        {
            if (game.GameIsOver)
            {
                ContinueButton.Text = "Exit Game";
            }
            else
            {
                ContinueButton.Text = "OK";
            }
        }

        // Both buttons start hidden; EvalButtonState reveals them once playback and the grants are
        // done.
        PostGameChatButton.Hide(true);
        ContinueButton.Hide(true);

        // Display scores that came in right before go-score message event.
        if (GameInstance.GameProcessing.ScoreUpdater.IsProcessing)
        {
            GameInstance.GameProcessing.ScoreUpdater.Process(false);
        }

        // onlyDisplay is false whenever a player event reward exists, including one already in
        // flight. That in-flight case uses the locally computed reward and still sends the grant
        // requests.
        InternalSetup(game, xpReward, prince, _playerEventXpReward == null);
    }

    /// <summary>
    /// If the window closes while the reward event is still pending, the event is marked processed,
    /// and once that is confirmed the game instance restarts on the currently selected tab. Nav
    /// clicks are re-enabled in every case.
    /// </summary>
    public override void OnHide()
    {
        if (_playerEventXpReward != null &&
            !_playerEventXpReward.InFlight)
        {
            // Setting InFlight first keeps the button handlers and a later OnHide from queuing the
            // same processed action again.
            _playerEventXpReward.InFlight = true;
            _playerEventXpReward.SetOnProcessed(delegate
            {
                if (Globals.GameInstance != null)
                {
                    Globals.GameInstance.RestartGameInstance(Globals.NavPanel.NavPanelTab.NavPanelTabSelection);
                }
            });

            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, _playerEventXpReward));
        }

        Globals.NavPanel.NavPanelTab.SetClicksEnabled(true);
    }

    /// <summary>
    /// Reveals the buttons only when no report steps remain and both grants have succeeded. It is
    /// called from the grant callbacks and after every playback pass, so whichever comes last
    /// triggers the reveal.
    /// </summary>
    private void EvalButtonState()
    {
        if (_reportEvents.Count == 0 && _xpGained && _lootGained)
        {
            ContinueButton.Hide(false);
            PostGameChatButton.Hide(false);
        }
    }

    /// <summary>
    /// Clears the delegate before invoking it, so a repeat or re-entrant call does nothing.
    /// </summary>
    private void CallCompleted(NavPanelTabSelection navPanelTabSelection)
    {
        if (_completed == null)
        {
            return;
        }

        var c = _completed;
        _completed = null;
        c(navPanelTabSelection);
    }

    /// <summary>
    /// The UsedImplicitly attribute marks this as invoked implicitly rather than from code in this
    /// class. It acts only while the reward event is pending, and InFlight makes repeat clicks do
    /// nothing.
    /// </summary>
    [UsedImplicitly]
    private void OnContinueClicked()
    {
        if (_playerEventXpReward != null &&
            !_playerEventXpReward.InFlight)
        {
            _playerEventXpReward.InFlight = true;
            // After the server processes the event, the completion delegate runs first. Then,
            // without the required map and with the game over, the player returns to the main
            // menu; in every other case a game-end-processed action is queued for the local
            // player.
            _playerEventXpReward.SetOnProcessed(delegate
            {
                CallCompleted(NavPanelTabSelection.None);
                if (!_hasRequiredMap)
                {
                    if (GameInstance.Game.GameIsOver)
                    {
                        Globals.GameInstance.ReturnToMainMenu(_ => { });
                    }
                    else
                    {
                        PlayerActionGameEndProcessed action = new PlayerActionGameEndProcessed(Globals.GameInstance.LocalPlayer);
                        Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                    }
                }
                else
                {
                    // Tell the world the message has been processed.
                    PlayerActionGameEndProcessed action = new PlayerActionGameEndProcessed(Globals.GameInstance.LocalPlayer);
                    Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
                }
            });

            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, _playerEventXpReward));
        }
    }

    /// <summary>
    /// Like Continue, but once the event is processed the game instance restarts on the Chat tab
    /// instead of choosing between exit and game-end actions.
    /// </summary>
    [UsedImplicitly]
    private void OnPostGameChatClicked()
    {
        if (_playerEventXpReward != null &&
            !_playerEventXpReward.InFlight)
        {
            _playerEventXpReward.InFlight = true;
            _playerEventXpReward.SetOnProcessed(delegate
            {
                CallCompleted(NavPanelTabSelection.None);
                if (Globals.GameInstance != null)
                {
                    Globals.GameInstance.RestartGameInstance(NavPanelTabSelection.Chat);
                }
            });

            Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer, _playerEventXpReward));
        }
    }

    /// <summary>
    /// The only exit in display-only mode, where Continue stays inactive; it completes without a
    /// tab change.
    /// </summary>
    [UsedImplicitly]
    private void OnHideClicked()
    {
        CallCompleted(NavPanelTabSelection.None);
    }

    /// <summary>
    /// Plays the queue from the front. A step not yet started gets its start time and fires its
    /// effects. The loop then stops if the step's Timing has not elapsed, otherwise it drops the
    /// step and moves on in the same frame. For example, a 1-second step started at t=10 holds the
    /// head on every frame until t reaches 11.
    /// </summary>
    private void ProcessReportEvents()
    {
        while (_reportEvents.Count != 0)
        {
            ReportEvent re = _reportEvents[0];

            // The tolerance test treats a StartTime of about zero as "not started", because a
            // fresh ReportEvent has StartTime 0.
            if (Math.Abs(re.StartTime) < 1e-05f)
            {
                re.StartTime = Time.time;

                if (re.LootKeys != null && re.LootKeys.Length > 0)
                {
                    AddLootItem(re.LootKeys, re.Timing);
                }

                if (!string.IsNullOrEmpty(re.LeftSide) || !string.IsNullOrEmpty(re.RightSide))
                {
                    // Null sides become empty strings, so a row with only one side still gets
                    // built.
                    AddItem(re.LeftSide ?? string.Empty, re.RightSide ?? string.Empty);
                }

                if (re.Xp > 0)
                {
                    // Xp holds the running total up to this step, so the counter reads
                    // cumulatively: +100, then +140, and so on.
                    SetNewXpText(re.Xp);
                }

                if (re.FlyXpToBar)
                {
                    FlyXpToBar(re.Timing);
                }

                if (re.XpOnBar > 0)
                {
                    // The bar target is the prince's stored Xp plus the step's offset, drawn
                    // inside that step's level bounds.
                    SetLevelProgress(_princeDesc.Xp + re.XpOnBar, re.MinOnBar, re.MaxOnBar, false);
                }

                if (re.StarToModify >= 0)
                {
                    // The inner sprite hidden by SetVisibilityAndSpaceStars is shown, grows from
                    // 2x to normal size over 0.5 s while fading in over 1 s, then gets the "new"
                    // or "earned" animation and is paused.
                    PackedSprite starSprite = StarSprites[re.StarToModify].transform.GetChild(0).GetComponent<PackedSprite>();
                    starSprite.Hide(false);
                    AnimateScale.Do(starSprite.gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(2, 2, 1), new Vector3(1, 1, 1), EZAnimation.expIn, 0.5f, onCompleted: a => { });
                    FadeSpriteAlpha.Do(starSprite, EZAnimation.ANIM_MODE.FromTo, new Color(1, 1, 1, 0), Color.white, EZAnimation.expIn, 1f);
                    starSprite.PlayAnim(re.StarAnim);
                    starSprite.PauseAnim();
                }

                // Only timed steps play the coin sound, so display-only playback, where every
                // Timing is 0, stays silent.
                if (re.Timing > 0)
                {
                    AudioController.Play("Coin");
                }
            }

            if (Time.time < re.StartTime + re.Timing)
            {
                break;
            }
            _reportEvents.RemoveAt(0);
        }

        EvalButtonState();
    }

    /// <summary>
    /// Clones the XP counter and places it just in front of the original at z -1. It then reparents
    /// the clone to the level bar; Unity keeps the world position on reparenting, so animating to
    /// local (0,0,-10) carries it onto the bar. The move takes 75% of the timing and the fade the
    /// last 25%, so a 1 s step gives a 0.75 s move and a 0.25 s fade, after which the clone is
    /// destroyed.
    /// </summary>
    private void FlyXpToBar(float timing)
    {
        // Fly the xp earned to the level bar.
        GameObject xpFader = Instantiate(EarnedXpText.gameObject) as GameObject;
        if (xpFader == null)
        {
            return;
        }
        xpFader.transform.parent = EarnedXpText.transform;
        xpFader.transform.localPosition = new Vector3(0, 0, -1);

        xpFader.transform.parent = PrinceLevelBar.transform;

        AnimatePosition.Do(xpFader, EZAnimation.ANIM_MODE.To, new Vector3(0, 0, -10), EZAnimation.expInOut, timing * .75f,
            onCompleted: a =>
                             {
                                 FadeTextAlpha.Do(xpFader.GetComponent<SpriteText>(), EZAnimation.ANIM_MODE.To, Color.clear, EZAnimation.expOut,
                                     timing * .25f, onCompleted: b =>
                                                               {
                                                                   Destroy(xpFader);
                                                               });
                             });
    }

    private void SetNewXpText(int amt)
    {
        EarnedXpText.Text = string.Format("+{0} XP", amt);
    }

    /// <summary>
    /// Equal bounds give an empty range, so the bar and _currXpBarDisplay are left unchanged in
    /// that case. Otherwise the stored value drives the level label in Update so that it follows
    /// the bar.
    /// </summary>
    private void SetLevelProgress(int curr, int min, int max, bool immediate)
    {
        if (min == max)
        {
            return;
        }

        _currXpBarDisplay = curr;
        PrinceLevelBar.SetInfo(curr, min, max, immediate);
    }

    private void AddItem(string leftSide, string rightSide)
    {
        GameObject go = Instantiate(ListItemPrefab) as GameObject;
        Assert.Test(go != null, "go != null");

        ScrollList.AddItem(go);
        go.GetComponent<ReportItem>().Set(leftSide ?? string.Empty, rightSide ?? string.Empty, 0.5f);

        // Scrolls to the new row only when the list content is taller than the viewport.
        if (ScrollList.UnviewableArea > 0)
        {
            ScrollList.ScrollToItem(go.GetComponent<UIListItemContainer>(), 0, 0.25f);
        }
    }

    /// <summary>
    /// Loot rows can be tall, so the list is laid out again and the row's edges recomputed before
    /// it is scrolled into view. The scroll offset is half the row's MaxHeight upward plus 30. The
    /// row starts transparent and its own animations begin 0.3 s later.
    /// </summary>
    private void AddLootItem(string[] lootKeys, float timing)
    {
        GameObject go = Instantiate(ListItemLootPrefab) as GameObject;
        Assert.Test(go != null, "go != null");

        ReportLootItem rli = go.GetComponent<ReportLootItem>();
        rli.Set(lootKeys, timing);

        ScrollList.AddItem(go);

        // Check if this item has been placed outside the scroll bounds (such as if it is very tall). If so, fix it.
        ScrollList.RepositionItems();
        go.GetComponent<UIListItemContainer>().FindOuterEdges();
        ScrollList.ScrollToItem(go.GetComponent<UIListItemContainer>(), -(rli.MaxHeight / 2) + 30, 0.25f);

        rli.DoMakeTransparent();
        ScheduleCallback(rli.DoAnimations, 0.3f);
    }

    /// <summary>
    /// Inserts one blank lead-in step before the first timed step of a build. It lasts 1.5 s, or 0
    /// in display-only mode. Zero-timing steps never trigger it. Steps added straight to
    /// _reportEvents bypass this method and cannot trigger it either.
    /// </summary>
    private void CheckInitialPause(float timing)
    {
        if (_pauseSet)
        {
            return;
        }

        if (Math.Abs(timing) < .0001f)
        {
            return;
        }

        _reportEvents.Add(new ReportEvent
        {
            StarToModify = -1,
            Timing = _onlyDisplay ? 0 : 1.5f,
        });

        _pauseSet = true;
    }

    private void AddEvent(ReportEvent evt)
    {
        CheckInitialPause(evt.Timing);
        _reportEvents.Add(evt);
    }

    /// <summary>
    /// Centres num stars around x = 0 and hides every inner sprite. With spacing 50 and num 3, the
    /// total width is 100 and the stars sit at -50, 0 and 50; stars past num are hidden but keep
    /// stepping right to 100, 150 and so on. Integer division applies, so num 2 gives -25 and 25.
    /// </summary>
    private void SetVisibilityAndSpaceStars(int num)
    {
        int totalWidth = (num - 1) * StarSpacing;
        int startX = -totalWidth / 2;
        for (int i = 0; i < StarSprites.Count; i++)
        {
            UIButton star = StarSprites[i];
            star.Hide(i >= num);
            star.transform.localPosition = new Vector3(startX, star.transform.localPosition.y, star.transform.localPosition.z);

            PackedSprite starInner = star.transform.GetChild(0).GetComponent<PackedSprite>();
            starInner.Hide(true);
            startX += StarSpacing;
        }
    }

    /// <summary>
    /// Clones the level label in front of the original, grows it to 2x while fading it out over 1
    /// s, and destroys the clone when the scale finishes, so it reads as a pop.
    /// </summary>
    public void PulseLevel()
    {
        // Create an object to fade to simulate popping.
        GameObject iconFader = Instantiate(PrinceLevel.gameObject) as GameObject;
        if (iconFader == null)
        {
            return;
        }

        iconFader.transform.parent = PrinceLevel.transform;
        iconFader.transform.localPosition = new Vector3(0, 0, -1);

        FadeTextAlpha.Do(iconFader.GetComponent<SpriteText>(), EZAnimation.ANIM_MODE.To, Color.clear, EZAnimation.expIn, 1f);
        AnimateScale.Do(iconFader, EZAnimation.ANIM_MODE.To, new Vector3(2, 2, 1), EZAnimation.expIn, 1f,
            onCompleted: a => Destroy(iconFader));
    }

    public override void Update()
    {
        base.Update();

        // Shows the level for the bar's current XP, or for the prince's stored Xp while the bar
        // value is still 0, and pulses whenever the level changes after a positive level has been
        // seen.
        int level = _game.Config.GetLevelFromXp(_currXpBarDisplay == 0 ? _princeDesc.Xp : _currXpBarDisplay);
        bool pulse = level != _lastLevel && _lastLevel > 0;

        _lastLevel = level;
        PrinceLevel.Text = string.Format("Level {0}", level);

        if (pulse)
        {
            PulseLevel();
        }

        if (!_levelProgressSet)
        {
            // Cleared so this build gets its own leading pause step.
            _pauseSet = false;

            PrinceName.Text = _princeDesc.GetDisplayName(_playerDesc);

            if (_xpReward != null)
            {
                int totalPossible = _xpReward.NumStarsPossible;
                SetVisibilityAndSpaceStars(totalPossible);

                EarnedXpText.Text = "+0 XP";

                if (_onlyDisplay)
                {
                    SubtitleText.Text = "How you and your fellow nobles are performing on this adventure";
                }
                else if (_game.GameIsOver)
                {
                    SubtitleText.Text = "How you and your fellow nobles performed on your latest adventure";
                }
                else
                {
                    SubtitleText.Text = "You have abandoned your fellow nobles to the cold";
                }

                // Store levels.
                int startLevel = _princeDesc.GetLevel(_game.Config);
                // The bar first jumps straight to the prince's stored Xp inside the current
                // level's bounds; the queued bar steps animate on from there.
                SetLevelProgress(_princeDesc.Xp, _game.Config.GetLevelRequirement(startLevel), _game.Config.GetLevelRequirement(startLevel + 1), true);

                // Rock 'em sock 'em story time!

                int xpAccumulated = 0;

                MapDesc mapDesc = _game.MapDesc;

                // Only the first Victory row names the map; later Victory goals get blank sides.
                bool hasDisplayedMap = false;

                // Counts the goals handled so far. It serves as the star index, and it is compared
                // with PrevStarsRewarded to tell stars already held from new ones.
                int starsAwarded = 0;
                foreach (GameDescription.Goal goal in _xpReward.GoalsAchieved)
                {
                    // Goals at positions below PrevStarsRewarded count as earned before and add no
                    // XP. With PrevStarsRewarded 2 and three goals achieved, the first two play
                    // "earned" for 0.5 s and the third plays "new" for 1 s and adds XPPerStar.
                    bool newTriggered = starsAwarded >= _xpReward.PrevStarsRewarded;

                    switch (goal.Type)
                    {
                        case GoalType.Victory:
                        {
                            MouseoverGoal mg = StarSprites[starsAwarded].GetComponent<MouseoverGoal>();
                            if (mg != null)
                            {
                                mg.SetGoal(goal);
                            }

                            xpAccumulated += newTriggered ? _xpReward.XPPerStar : 0;
                            if (!_onlyDisplay)
                            {
                                string mapString = mapDesc.DisplayName;
                                // The right side reads "Completed" when this map is a required one
                                // for the player's population segment, otherwise "Vanquished!".
                                string victoryString = _game.Config.MapDescMgr.IsRequiredMap(Globals.ConnectionMgr.GetPopSeg(), GameInstance.Game.MapDesc.Key) ?
                                    "Completed" : "Vanquished!";

                                if (hasDisplayedMap)
                                {
                                    mapString = victoryString = string.Empty;
                                }

                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",

                                    LeftSide = mapString,
                                    RightSide = victoryString,
                                    Xp = xpAccumulated,
                                    Timing = _onlyDisplay ? 0 : (newTriggered ? 1f : 0.5f)
                                });
                            }
                            else
                            {
                                // Display-only mode adds only the star reveal, with no text row
                                // and no XP.
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",
                                    Timing = _onlyDisplay ? 0 : 0.25f
                                });
                            }

                            hasDisplayedMap = true;
                        }
                            break;

                        case GoalType.GroupIncome:
                        case GoalType.GroupIncomePercentile:
                        {
                            MouseoverGoal mg = StarSprites[starsAwarded].GetComponent<MouseoverGoal>();
                            if (mg != null)
                            {
                                mg.SetGoal(goal);
                            }

                            xpAccumulated += newTriggered ? _xpReward.XPPerStar : 0;
                            if (!_onlyDisplay)
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",

                                    LeftSide = "Team Income Goal Met",
                                    RightSide = string.Format("{0} gold", HelperFunctions.BuildNumberString(goal.Value, false)),
                                    Xp = xpAccumulated,
                                    Timing = _onlyDisplay ? 0 : (newTriggered ? 1f : 0.5f)
                                });
                            }
                            else
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",
                                    Timing = _onlyDisplay ? 0 : 0.25f
                                });
                            }

                        }
                            break;

                        case GoalType.TimeBeatBoss:
                        case GoalType.TimeBeatBossPercentile:
                        {
                            MouseoverGoal mg = StarSprites[starsAwarded].GetComponent<MouseoverGoal>();
                            if (mg != null)
                            {
                                mg.SetGoal(goal);
                            }

                            xpAccumulated += newTriggered ? _xpReward.XPPerStar : 0;
                            if (!_onlyDisplay)
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",

                                    LeftSide = "Time to Victory Met",
                                    RightSide = HelperFunctions.ShowDuration(TimeSpan.FromMinutes(goal.Value), true),
                                    Xp = xpAccumulated,
                                    Timing = _onlyDisplay ? 0 : (newTriggered ? 1f : 0.5f)
                                });
                            }
                            else
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",
                                    Timing = _onlyDisplay ? 0 : 0.25f
                                });
                            }
                        }
                            break;

                        case GoalType.SatisfyTower:
                        {
                            MouseoverGoal mg = StarSprites[starsAwarded].GetComponent<MouseoverGoal>();
                            if (mg != null)
                            {
                                mg.SetGoal(goal);
                            }

                            xpAccumulated += newTriggered ? _xpReward.XPPerStar : 0;
                            if (!_onlyDisplay)
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",

                                    LeftSide = "Tower Good Delivered",
                                    Xp = xpAccumulated,
                                    Timing = _onlyDisplay ? 0 : (newTriggered ? 1f : 0.5f)
                                });
                            }
                            else
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",
                                    Timing = _onlyDisplay ? 0 : 0.25f
                                });
                            }
                        }
                            break;

                        case GoalType.DefeatMiniboss:
                        {
                            MouseoverGoal mg = StarSprites[starsAwarded].GetComponent<MouseoverGoal>();
                            if (mg != null)
                            {
                                mg.SetGoal(goal);
                            }

                            xpAccumulated += newTriggered ? _xpReward.XPPerStar : 0;
                            if (!_onlyDisplay)
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",

                                    LeftSide = "Ghost defeated",
                                    Xp = xpAccumulated,
                                    Timing = _onlyDisplay ? 0 : (newTriggered ? 1f : 0.5f)
                                });
                            }
                            else
                            {
                                AddEvent(new ReportEvent
                                {
                                    StarToModify = starsAwarded,
                                    StarAnim = newTriggered ? "new" : "earned",
                                    Timing = _onlyDisplay ? 0 : 0.25f
                                });
                            }
                        }
                            break;

                        // This goal type adds no step, but starsAwarded still advances below, so
                        // its star stays unlit while later goals shift to later stars.
                        case GoalType.GroupDailyGoal:
                            break;

                        default:
                            // Any goal type without a case here stops the build by throwing.
                            throw new ArgumentOutOfRangeException();
                    }

                    starsAwarded++;
                }

                // Stars not achieved still get their hover tooltip, from the game's goal at the
                // same index, as long as that index exists in the goal list.
                for (int i = starsAwarded; i < totalPossible; i++)
                {
                    if (i < _game.GameDescription.Goals.Count)
                    {
                        MouseoverGoal mg = StarSprites[i].GetComponent<MouseoverGoal>();
                        if (mg != null)
                        {
                            mg.SetGoal(_game.GameDescription.Goals[i]);
                        }
                    }
                }

                // Each bonus adds to the running total and shows a count or amount on the right;
                // only the Victory row shows its XP value. With 100 for winning and 40 for income,
                // the counter shows +100 and then +140.
                if (_xpReward.XPForWinning > 0)
                {
                    xpAccumulated += _xpReward.XPForWinning;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Victory!",
                        RightSide = _xpReward.XPForWinning.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                if (_xpReward.XPForNumContributors > 0)
                {
                    xpAccumulated += _xpReward.XPForNumContributors;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Players that contributed to victory",
                        RightSide = _xpReward.NumContributors.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                if (_xpReward.XPForMiniBossDefeats > 0)
                {
                    xpAccumulated += _xpReward.XPForMiniBossDefeats;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Mini-bosses defeated",
                        RightSide = _xpReward.NumMiniBossesDefeated.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                if (_xpReward.CollectedXP > 0)
                {
                    xpAccumulated += _xpReward.CollectedXP;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Stars Collected",
                        RightSide = _xpReward.CollectedXP.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                if (_xpReward.XPForIncome > 0)
                {
                    xpAccumulated += _xpReward.XPForIncome;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Individual Income",
                        RightSide = _xpReward.AdjustedIncome.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                if (_xpReward.XPForTrade > 0)
                {
                    xpAccumulated += _xpReward.XPForTrade;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Trade Income",
                        RightSide = _xpReward.AdjustedTradeIncome.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                if (_xpReward.XPForContribution > 0)
                {
                    xpAccumulated += _xpReward.XPForContribution;
                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = "Boss Contribution",
                        RightSide = _xpReward.AdjustedContributionIncome.ToString(CultureInfo.InvariantCulture),
                        Xp = xpAccumulated,
                        Timing = _onlyDisplay ? 0 : 1f
                    });
                }

                // Loot rows appear only outside display-only mode; an empty loot list still gets
                // an explicit "No loot" row.
                if (!_onlyDisplay)
                {
                    if (_loot.Count == 0)
                    {
                        AddEvent(new ReportEvent
                        {
                            StarToModify = -1,
                            LeftSide = "No loot this time!",
                            RightSide = string.Empty,
                            Timing = _onlyDisplay ? 0 : 1f
                        });
                    }
                    else
                    {
                        // Walks backward so that RemoveAt does not skip the entry after a removed
                        // one.
                        for (int i = _loot.Count - 1; i >= 0; i--)
                        {
                            if (_loot[i].StartsWith("AddCrowns "))
                            {
                                // The text after the "AddCrowns " prefix must be an integer,
                                // because int.Parse throws otherwise. The amount is sent as an
                                // analytics custom event and shown as its own row, then the entry
                                // is dropped from the loot list. For example, ["AddCrowns 50",
                                // "a", "b"] gives a "Crowns Granted 50" row and leaves a and b.
                                int crownsValue = int.Parse(_loot[i].Substring("AddCrowns ".Length));
                                KontagentApi.Instance.TrackCustomEvent(_game.GameDescription.MapShortDesc.Key, new KontagentApi.CustomEventParams
                                {
                                    subtype1 = "resource",
                                    subtype2 = "loot",
                                    subtype3 = "crowns",
                                    value = crownsValue,
                                }, string.Empty);

                                AddEvent(new ReportEvent
                                {
                                    StarToModify = -1,
                                    LeftSide = "Crowns Granted",
                                    RightSide = _loot[i].Substring("AddCrowns ".Length),
                                    Timing = _onlyDisplay ? 0 : 1f
                                });
                                _loot.RemoveAt(i);
                            }
                        }

                        if (_loot.Count > 0)
                        {
                            AddEvent(new ReportEvent
                            {
                                StarToModify = -1,
                                LeftSide = "Loot earned...",
                                RightSide = string.Empty,
                                Timing = _onlyDisplay ? 0 : 1f
                            });

                            // The remaining loot is shown in rows of up to 4 keys. Each row's
                            // timing uses the full remaining loot count, not the row size: 6 keys
                            // give rows of 4 and 2, each held 1.5 s.
                            List<string> moreLoot = new List<string>(_loot);
                            while (moreLoot.Count > 0)
                            {
                                List<string> newLoot = moreLoot.GetRange(0, Math.Min(4, moreLoot.Count));
                                moreLoot.RemoveRange(0, newLoot.Count);

                                AddEvent(new ReportEvent
                                {
                                    StarToModify = -1,
                                    LeftSide = string.Empty,
                                    RightSide = string.Empty,
                                    LootKeys = newLoot.ToArray(),
                                    Timing = _onlyDisplay ? 0 : 0.25f * _loot.Count
                                });
                            }
                        }
                    }
                }

                // The XP flyover starts with a blank 1 s beat and then the fly-to-bar step. After
                // that come the bar steps, which split the total at each level boundary.
                if (xpAccumulated > 0 && !_noXpFlyover)
                {
                    AddEvent(new ReportEvent
                    {
                        Timing = _onlyDisplay ? 0 : 1f,
                    });

                    AddEvent(new ReportEvent
                    {
                        StarToModify = -1,
                        LeftSide = string.Empty,
                        RightSide = string.Empty,
                        Timing = _onlyDisplay ? 0 : 1f,
                        FlyXpToBar = true
                    });

                    // Bar of fun!
                    int xpRemaining = xpAccumulated;
                    // XP already placed on the bar beyond the prince's stored Xp during this
                    // preview.
                    int previewLevelledXp = 0;

                    while (xpRemaining > 0)
                    {
                        int currLevel = _princeDesc.GetLevel(_game.Config, previewLevelledXp);
                        int currLevelReq = _game.Config.GetLevelRequirement(currLevel);
                        int nextLevelReq = _game.Config.GetLevelRequirement(currLevel + 1);

                        // Clamp incoming xpAmt to the next level bounds.
                        int xpBatch = xpRemaining;
                        // When the stored Xp already reaches the next requirement, one bar step is
                        // queued and the loop ends.
                        if (_princeDesc.Xp >= nextLevelReq)
                        {
                            previewLevelledXp += xpBatch;
                            _reportEvents.Add(new ReportEvent
                            {
                                XpOnBar = previewLevelledXp + xpBatch,
                                MinOnBar = currLevelReq,
                                MaxOnBar = nextLevelReq,
                                Timing = _onlyDisplay ? 0 : 1f
                            });
                            break;
                        }
                        else if (_princeDesc.Xp + previewLevelledXp + xpBatch >= nextLevelReq)
                        {
                            // Only the XP needed to reach the boundary is placed in this pass.
                            // With bounds 50–100, stored Xp 80 and 50 to add, this pass places 20
                            // and announces the new level. The next pass takes its bounds from
                            // GetLevel again and places the remaining 30.
                            xpBatch = nextLevelReq - (_princeDesc.Xp + previewLevelledXp);
                            string leftPart = string.Format("Gained Level {0}!", currLevel + 1);

                            // Check if we need to report extra skill points.
                            string rightPart = string.Empty;
                            // The skill points already counted are the larger of the prince's
                            // granted points and the points implied by the current level's
                            // requirement. Only points beyond that are announced, with a plural
                            // "s" when there is more than one, as in "+2 Skill Points".
                            int oldSkillPoints = Math.Max(_princeDesc.SkillPointsGranted, _game.Config.GetSkillPointsFromXp(currLevelReq));
                            int newSkillPoints = _game.Config.GetSkillPointsFromXp(nextLevelReq);
                            if (newSkillPoints > oldSkillPoints)
                            {
                                int diff = newSkillPoints - oldSkillPoints;
                                rightPart = string.Format("+{0} Skill Point", diff);
                                if (diff > 1)
                                {
                                    rightPart += "s";
                                }
                            }

                            // Level-up text is added straight to the queue with a short 0.1 s
                            // hold, so it flashes just before the bar step that reaches the
                            // boundary.
                            _reportEvents.Add(new ReportEvent
                            {
                                StarToModify = -1,
                                LeftSide = leftPart,
                                RightSide = rightPart,
                                Timing = _onlyDisplay ? 0 : 0.1f
                            });
                        }
                        previewLevelledXp += xpBatch;
                        xpRemaining -= xpBatch;
                        _reportEvents.Add(new ReportEvent
                        {
                            XpOnBar = previewLevelledXp,
                            MinOnBar = currLevelReq,
                            MaxOnBar = nextLevelReq,
                            Timing = _onlyDisplay ? 0 : 1f
                        });
                    }
                }
            }
            // Set even when there is no reward, so the build is never attempted again until the
            // next InternalSetup.
            _levelProgressSet = true;
        }

        // Runs every frame, after the build, so steps can start in the same frame they are queued.
        ProcessReportEvents();
    }
}
