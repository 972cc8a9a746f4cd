using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// The main menu's row of panels: the news, the tutorial, a panel for each of the player's princes (its
/// world, or a new one) and the next prince slot to buy. One panel is active (the one in front); the one
/// launching shows it until the game is up. The row can be dragged sideways with the mouse.
/// </summary>
public class PrincePanelMgr : MonoBehaviour
{
    [UsedImplicitly] public NewsPanel NewsPanelPrefab;
    [UsedImplicitly] public TutorialPanel TutorialPanelPrefab;
    [UsedImplicitly] public PrinceInGamePanel InGamePanelPrefab;
    [UsedImplicitly] public PrinceNewGamePanel NewGamePanelPrefab;
    [UsedImplicitly] public PrinceMentoringPanel MentoringPanelPrefab;
    [UsedImplicitly] public PrinceNewSlotPanel NewSlotPanelPrefab;
    [UsedImplicitly] public float PanelSpacing = 320f;

    private const float FadeDuration = 0.25f;

    private readonly List<PrincePanel> _panels = new List<PrincePanel>();
    private readonly List<PrinceDescription> _princes = new List<PrinceDescription>();
    private int _activeIndex;
    private int _launchingIndex = -1;
    private float _lastMouseX;

    public PrincePanelMgr()
    {
        DragEnabled = true;
    }

    /// Whether a mouse drag moves the row (off while a panel's own slider is dragged).
    public bool DragEnabled { get; set; }

    [UsedImplicitly]
    private void Update()
    {
        float mouseX = Input.mousePosition.x;
        if (DragEnabled && Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
        {
            transform.localPosition += new Vector3(mouseX - _lastMouseX, 0f, 0f);
        }
        _lastMouseX = mouseX;
    }

    public void LoadPanels()
    {
        foreach (PrincePanel panel in _panels)
        {
            Destroy(panel.gameObject);
        }
        _panels.Clear();
        _princes.Clear();
        _launchingIndex = -1;

        PlayerDescription player = Globals.ConnectionMgr.PlayerDescription;
        AddPanel(NewsPanelPrefab, null, player);
        if (player.PrinceDescriptions.Count > 0)
        {
            AddPanel(TutorialPanelPrefab, player.PrinceDescriptions[0], player);
        }

        for (int i = 0; i < player.PrinceDescriptions.Count; i++)
        {
            PrinceDescription prince = player.PrinceDescriptions[i];
            if (i >= player.NumSlots)
            {
                PrinceNewSlotPanel slotPanel = (PrinceNewSlotPanel)CreatePanel(NewSlotPanelPrefab, null);
                slotPanel.Init(this, _panels.Count - 1, player.NextPrinceCost, player.NextPrinceDiscount, false);
                break;
            }

            if (prince.IsMentorPrince)
            {
                AddPanel(MentoringPanelPrefab, prince, player);
            }
            else if (!string.IsNullOrEmpty(prince.GameID))
            {
                AddPanel(InGamePanelPrefab, prince, player);
            }
            else
            {
                AddPanel(NewGamePanelPrefab, prince, player);
            }
        }

        _activeIndex = 0;
        _panels[0].SetActive(true);
        _panels[0].FadeIn(FadeDuration);
    }

    public void MakeActive(int index)
    {
        if (_activeIndex < _panels.Count)
        {
            _panels[_activeIndex].SetActive(false);
            _panels[_activeIndex].FadeOut(FadeDuration);
        }

        _activeIndex = index;
        _panels[index].SetActive(true);
        _panels[index].FadeIn(FadeDuration);
    }

    /// The prince of the panel goes to its world; one without a world starts a new one.
    public void LaunchWorld(int index)
    {
        PrinceDescription prince = _princes[index];
        MainMenu mainMenu = Globals.WindowMgr.GetMainWindow() as MainMenu;
        if (_launchingIndex >= 0 || prince == null || mainMenu == null)
        {
            return;
        }

        if (_panels[index].PanelType == PrincePanel.PrincePanelType.TUTORIAL)
        {
            StartLaunch(index);
            mainMenu.LaunchTutorial(prince);
        }
        else if (string.IsNullOrEmpty(prince.GameID))
        {
            CreateGame(index);
        }
        else
        {
            StartLaunch(index);
            mainMenu.LaunchGame(prince, prince.GameID, delegate { });
        }
    }

    public void CreateGame(int index)
    {
        MainMenu mainMenu = Globals.WindowMgr.GetMainWindow() as MainMenu;
        if (_launchingIndex >= 0 || _princes[index] == null || mainMenu == null)
        {
            return;
        }

        StartLaunch(index);
        mainMenu.CreateGame(_princes[index]);
    }

    /// A new prince slot: guests register first, and crowns are bought when there are too few.
    public void PurchaseSlot(int index)
    {
        PlayerDescription player = Globals.ConnectionMgr.PlayerDescription;
        if (player.IsGuest)
        {
            Globals.WindowMgr.ShowSubWindow("Register");
        }
        else if (player.NumGems < player.NextPrinceCost)
        {
            Globals.WindowMgr.ShowSubWindow("AddGems");
        }
        else
        {
            player.AddSlots(1);
            LoadPanels();
        }
    }

    public void CancelLaunch()
    {
        if (_launchingIndex >= 0 && _launchingIndex < _panels.Count)
        {
            _panels[_launchingIndex].Deactivate();
        }
        _launchingIndex = -1;
    }

    /// The game that was launching is up (the menu shows again): its panel shows so until the panels reload.
    public void GameLaunched()
    {
        if (_launchingIndex >= 0 && _launchingIndex < _panels.Count)
        {
            _panels[_launchingIndex].Launched();
        }
        _launchingIndex = -1;
    }

    private void StartLaunch(int index)
    {
        _launchingIndex = index;
        _panels[index].Activate();
    }

    private void AddPanel(PrincePanel prefab, PrinceDescription prince, PlayerDescription player)
    {
        PrincePanel panel = CreatePanel(prefab, prince);
        panel.Init(this, _panels.Count - 1, false, prince, player);
    }

    private PrincePanel CreatePanel(PrincePanel prefab, PrinceDescription prince)
    {
        PrincePanel panel = (PrincePanel)Instantiate(prefab);
        panel.transform.parent = transform;
        panel.transform.localPosition = new Vector3(_panels.Count * PanelSpacing, 0f, 0f);
        panel.gameObject.SetActive(true);
        _panels.Add(panel);
        _princes.Add(prince);
        return panel;
    }
}
