/*
 * Shows the local prince's name, a level and title line, and an XP progress bar in the court
 * window. UpdateUi only sets a dirty flag, and Update redraws on the next frame once a game is
 * loaded. Show and Hide toggle the scroll list and its two back buttons. HookIntoWindowLayout
 * wires the scroll controls and turns the window filter off for this menu.
 */
using JetBrains.Annotations;
using UnityEngine;

public class StatusMenu : MonoBehaviour, ICourtMenu
{
    /// <summary>
    /// Pixels subtracted from the back plate's width to get the space the bar can fill.
    /// </summary>
    private const int PROGRESS_BAR_BACK_BORDER_WIDTH = 6;
    public UIScrollList ScrollList;
    public GameObject EntryPrefab;
    [UsedImplicitly] public BTButton ScrollBack;
    [UsedImplicitly] public BTButton StatusBack;
    public SpriteText PrinceNameLabel;
    public SpriteText LevelLabel;
    public SpriteText ProgressBarText;
    public BTButton ProgressBar;
    public BTButton ProgressBarBack;
    private bool _dirty = false;

    public void Show(Court.CourtState state)
    {
        ScrollList.gameObject.SetActive(true);
        ScrollBack.gameObject.SetActive(true);
        StatusBack.gameObject.SetActive(true);
    }

    public void Hide()
    {
        ScrollList.gameObject.SetActive(false);
        ScrollBack.gameObject.SetActive(false);
        StatusBack.gameObject.SetActive(false);
    }

    public void HookIntoWindowLayout(CourtWindowLayout layout)
    {
        if (layout == null)
        {
            return;
        }
        layout.HookUpMenu(ScrollBack, ScrollList, ScrollList.slider, null);
        layout.DisableFilter();
    }
    
    public void UpdateUi()
    {
        _dirty = true;
    }

    public void SetMode(Court.Mode mode)
    {
        // do nothing
    }

    public void Update()
    {
        if (Globals.GameInstance != null && Globals.GameInstance.Game != null)
        {
            if (!_dirty)
            {
                return;
            }
            _dirty = false;

            var player = Globals.GameInstance.LocalPlayer;
            var desc = Globals.GameInstance.PrinceDescription;
            var xp = desc.Xp;
            // The level is derived from total XP through the game config.
            var level = Globals.GameInstance.Game.Config.GetLevelFromXp(xp);
            PrinceNameLabel.Text = player.DisplayName;
            var title = GameUiUtil.ExtractPrinceTitleFromPlayerDisplayName(player.DisplayName);
            LevelLabel.Text = string.Format("Level {0} Flannish {1}", level, title);

            var xpData = XpDisplayUtil.CreateXpDisplayData(xp, Globals.GameInstance.Game.Config);
            ProgressBarText.Text = xpData.Text;
            // For example, a 206 px back plate leaves 200 px, and a Percentage of 0.25 gives a 50
            // px bar.
            var backWidthInPixels = ProgressBarBack.sizeOnScreen.x - PROGRESS_BAR_BACK_BORDER_WIDTH;
            var desiredWidthInPixels = backWidthInPixels * xpData.Percentage;
            ProgressBar.SetSizeOnScreen(desiredWidthInPixels, ProgressBar.sizeOnScreen.y);
            ProgressBar.Start();

            // Stat entries
            ScrollList.ClearList(true);
        }
    }

    private void AddStat(string statName, int statVal)
    {
        var entry = ScrollList.CreateItem(EntryPrefab);
        var asDesc = entry.gameObject.GetComponent<StatusEntry>();
        asDesc.SetStat(statName, statVal);
        Assert.Test(ScrollList.renderCamera != null, "ScrollList.renderCamera != null");
        entry.RenderCamera = ScrollList.renderCamera;

        Assert.Test(entry is UIListItemContainer, "entry is UIListItemContainer");
        (entry as UIListItemContainer).ScanChildren();
    }
}
