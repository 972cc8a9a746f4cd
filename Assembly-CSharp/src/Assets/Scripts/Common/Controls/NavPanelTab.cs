/*
 * Keeps one selected tab for a navigation panel of five toggle buttons and redraws each button
 * every frame, down when it is the selection and up otherwise. Click handlers switch a tab on or
 * off, SetSelection sets it from outside, and Update can also open Chat when the chat manager asks
 * for it, or Chart when the local player's next event is an XP reward.
 * ActivateButtonsBasedOnGameState shows or hides buttons from the game state, moves the visible
 * ones into the positions saved in Awake, and picks the matching background. Awake must therefore
 * run before it.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class NavPanelTab : AsyncComponent
{
    public LayoutInfo LayoutInfo;
    public BTButton[] TabGroupBackButtons;
    public UIStateToggleBtn Chat;
    public UIStateToggleBtn Home;
    public UIStateToggleBtn Chart;
    public UIStateToggleBtn Help;
    public UIStateToggleBtn Options;

    /// <summary>
    /// Indexed by the order Awake adds them: 0 Home, 1 Chart, 2 Chat, 3 Help, 4 Options.
    /// SetClicksEnabled, Update and SetSelection all rely on these indices.
    /// </summary>
    private readonly System.Collections.Generic.List<UIStateToggleBtn> _tabButtons = new System.Collections.Generic.List<UIStateToggleBtn>();
    /// <summary>
    /// Local positions of the buttons in _buttonGameObjects order, as laid out before any are
    /// hidden. They are the slots that visible buttons are moved into.
    /// </summary>
    private Vector3[] _buttonLocalPositions;
    private GameObject[] _buttonGameObjects;

    public NavPanelTabSelection NavPanelTabSelection { get; private set; }

    [UsedImplicitly]
    private void Awake()
    {
        NavPanelTabSelection = NavPanelTabSelection.None;

        _tabButtons.Add(Home);
        _tabButtons.Add(Chart);
        _tabButtons.Add(Chat);
        _tabButtons.Add(Help);
        _tabButtons.Add(Options);

        // This array uses a different order from _tabButtons (Help, Home, Chat, Chart, Options),
        // and that order decides which visible button takes which saved slot.
        _buttonGameObjects = new GameObject[5];
        _buttonGameObjects[0] = Help.gameObject;
        _buttonGameObjects[1] = Home.gameObject;
        _buttonGameObjects[2] = Chat.gameObject;
        _buttonGameObjects[3] = Chart.gameObject;
        _buttonGameObjects[4] = Options.gameObject;

        var count = _buttonGameObjects.Length;
        _buttonLocalPositions = new Vector3[count];
        for (var i = 0; i < _buttonLocalPositions.Length; i++)
        {
            _buttonLocalPositions[i] = _buttonGameObjects[i].transform.localPosition;
        }
    }

    public void SetClicksEnabled(bool onoff)
    {
        _tabButtons[2].controlIsEnabled = onoff;
        _tabButtons[0].controlIsEnabled = onoff;
        _tabButtons[1].controlIsEnabled = onoff;
        _tabButtons[3].controlIsEnabled = onoff;
        _tabButtons[4].controlIsEnabled = onoff;
    }

    public void ClearSelection()
    {
        NavPanelTabSelection = NavPanelTabSelection.None;
    }

    [UsedImplicitly]
    public override void Update()
    {
        base.Update();

        // A button goes Down only when it matches the current selection, so at most one is Down,
        // and None leaves all five Up.
        SetToggleState(_tabButtons[2], NavPanelTabSelection == NavPanelTabSelection.Chat ? "Down" : "Up");
        SetToggleState(_tabButtons[0], NavPanelTabSelection == NavPanelTabSelection.Home ? "Down" : "Up");
        SetToggleState(_tabButtons[1], NavPanelTabSelection == NavPanelTabSelection.Chart ? "Down" : "Up");
        SetToggleState(_tabButtons[3], NavPanelTabSelection == NavPanelTabSelection.Help ? "Down" : "Up");
        SetToggleState(_tabButtons[4], NavPanelTabSelection == NavPanelTabSelection.Options ? "Down" : "Up");

        if (Globals.GameInstance != null && Globals.GameInstance.Game != null)
        {
            // Forced chat opens only when nothing is selected. From None, OnChatClicked selects
            // Chat, and the flag is then cleared so this fires once per request.
            if (NavPanelTabSelection == NavPanelTabSelection.None && Globals.GameInstance != null && Globals.GameInstance.Game.GlobalChatMgr.ForceShow)
            {
                OnChatClicked();
                Globals.GameInstance.Game.GlobalChatMgr.SetForceShow(false);
            }

            // While Chart is not selected, a pending XP reward that is not in flight selects
            // Chart. Since Chart is not the selection here, OnChartClicked switches it on rather
            // than off.
            if (NavPanelTabSelection != NavPanelTabSelection.Chart)
            {
                var player = Globals.GameInstance.LocalPlayer;
                if (player != null && Globals.GameInstance.IntroCompleted && !Globals.GameInstance.IsObserver)
                {
                    var xpReward = player.GetNextPlayerEvent() as PlayerEventXpReward;
                    if (xpReward != null)
                    {
                        if (!xpReward.InFlight)
                        {
                            OnChartClicked();
                        }
                    }
                }
            }
        }
    }

    public void SetSelection(NavPanelTabSelection selection)
    {
        // The enum's integer value is used directly as an index into _tabButtons, and the
        // disabled-button check applies only to values from 0 to Count-1.
        var tabIndex = (int) selection;
        // Chart skips the enabled check, so it can be selected even while clicks are disabled. Any
        // other tab whose button is disabled leaves the selection unchanged.
        if (selection != NavPanelTabSelection.Chart && tabIndex >= 0 && tabIndex < _tabButtons.Count && !_tabButtons[tabIndex].controlIsEnabled)
        {
            return;
        }
        
        NavPanelTabSelection = selection;
    }

    public void ActivateButtonsBasedOnGameState()
    {
        var hasGame = Globals.GameInstance != null && Globals.GameInstance.Game != null;
        var isObserver = Globals.GameInstance != null && Globals.GameInstance.IsObserver;
        // Observers get only Chat. Options keeps whatever active state it already has.
        Home.gameObject.SetActive(hasGame && !isObserver);
        Chat.gameObject.SetActive(hasGame);
        Chart.gameObject.SetActive(hasGame && !isObserver);
        Help.gameObject.SetActive(hasGame && !isObserver);

        // Tutorial games hide Chat and Chart after the rules above may have shown them.
        if (hasGame && Globals.GameInstance.Game.IsTutorial)
        {
            Chat.gameObject.SetActive(false);
            Chart.gameObject.SetActive(false);
        }
        
        var index = 0;
        var count = _buttonGameObjects.Length;

        Assert.Test(count == _buttonLocalPositions.Length);
        // Visible buttons take the saved slots in turn and hidden ones are skipped, so gaps close.
        // Example: in a tutorial for a non-observer, Help goes to slot 0, Home to slot 1, and
        // Options, if active, to slot 2.
        for (var i = 0; i < count; i++)
        {
            if (_buttonGameObjects[i].activeSelf)
            {
                _buttonGameObjects[i].transform.localPosition = _buttonLocalPositions[index];
                ++index;
            }
        }

        var activeButtons = index;
        // The background at index activeButtons-1 matches the number of visible tabs and gives the
        // panel its layout size; with three visible tabs, TabGroupBackButtons[2] is shown. With no
        // visible tab, or more visible tabs than backgrounds, all backgrounds are hidden and the
        // size is zero.
        if (activeButtons > 0 && activeButtons <= TabGroupBackButtons.Length)
        {
            var activeIndex = activeButtons - 1;
            for (var i = 0; i < TabGroupBackButtons.Length; i++)
            {
                var active = (i == activeIndex);
                TabGroupBackButtons[i].gameObject.SetActive(active);
            }
            LayoutInfo.Width = (int) TabGroupBackButtons[activeIndex].sizeOnScreen.x;
            LayoutInfo.Height = (int) TabGroupBackButtons[activeIndex].sizeOnScreen.y;
        }
        else
        {
            foreach (var button in TabGroupBackButtons)
            {
                button.gameObject.SetActive(false);
            }
            LayoutInfo.Width = 0;
            LayoutInfo.Height = 0;
        }
    }

    private static void SetToggleState(UIStateToggleBtn btn, string state)
    {
        // Skips the change when the button already shows the wanted state, since Update calls this
        // for all five buttons every frame.
        var stateIndex = btn.GetStateIndex(state);

        if (btn.StateNum == stateIndex)
        {
            return;
        }

        btn.SetToggleState(state, true);
    }

    [UsedImplicitly]
    public void OnHomeClicked()
    {
        // Clicking the selected tab again clears the selection to None, and clicking another tab
        // selects it. The other click handlers follow the same rule.
        NavPanelTabSelection = NavPanelTabSelection == NavPanelTabSelection.Home ? NavPanelTabSelection.None : NavPanelTabSelection.Home;
    }

    [UsedImplicitly]
    public void OnOptionsClicked()
    {
        NavPanelTabSelection = NavPanelTabSelection == NavPanelTabSelection.Options ? NavPanelTabSelection.None : NavPanelTabSelection.Options;
    }

    [UsedImplicitly]
    public void OnChatClicked()
    {
        NavPanelTabSelection = NavPanelTabSelection == NavPanelTabSelection.Chat ? NavPanelTabSelection.None : NavPanelTabSelection.Chat;
    }

    [UsedImplicitly]
    public void OnChartClicked()
    {
        NavPanelTabSelection = NavPanelTabSelection == NavPanelTabSelection.Chart ? NavPanelTabSelection.None : NavPanelTabSelection.Chart;
    }

    [UsedImplicitly]
    public void OnHelpClicked()
    {
        NavPanelTabSelection = NavPanelTabSelection == NavPanelTabSelection.Help ? NavPanelTabSelection.None : NavPanelTabSelection.Help;
    }
}
