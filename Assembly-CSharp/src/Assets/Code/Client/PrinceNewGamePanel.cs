/*
 * Panel for an existing prince that starts a new world instead of launching one. Its DoAction asks
 * the manager to create a game at this panel's index. Level and XP need LibraryConfig: Init fills
 * them if the config is already loaded, otherwise Update keeps retrying until UpdateDisplay sets
 * _inited. Activate shows "Starting New World..." with the spinner, and Deactivate restores the
 * cached display name.
 */
using JetBrains.Annotations;
using UnityEngine;

public class PrinceNewGamePanel : PrincePanel
{
    [UsedImplicitly]
    public SpriteText Name;

    [UsedImplicitly]
    public PackedSprite Invite;

    [UsedImplicitly]
    public PackedSprite Spinner;

    [UsedImplicitly]
    public SpriteText LevelText;

    [UsedImplicitly]
    public SpriteText XPText;

    [UsedImplicitly]
    public PackedSprite XPBar;

    [UsedImplicitly]
    public PackedSprite XPBackground;

    /// <summary>
    /// Width handed to XpDisplayUtil when it sizes the XP bar.
    /// </summary>
    [UsedImplicitly]
    public int XpBarWidth = 300;

    private string _cachedName;
    private bool _inited;
    private PrinceDescription _prince;

    public PrinceNewGamePanel()
    {
        PanelType = PrincePanelType.EXISTING_PRINCE;
    }
    public override void Init(PrincePanelMgr manager, int index, bool isActive, PrinceDescription prince, PlayerDescription playerDescription)
    {
        base.Init(manager, index, isActive, prince, playerDescription);
        _cachedName = prince.GetDisplayName(playerDescription);
        _prince = prince;
        Name.Text = _cachedName;
        // The offset is the width of the activation text plus 10, so the spinner sits after
        // "Starting New World...".
        Spinner.transform.position += new Vector3(Name.GetScreenWidth("Starting New World...") + 10f, 0, 0);
        if (Globals.ConnectionMgr.LibraryConfig != null)
        {
            UpdateDisplay();
        }
    }

    public override void DisplayInvite()
    {
        Invite.Hide(false);
    }

    public override void DoAction()
    {
        _mgr.CreateGame(_index);
    }

    public override void Activate()
    {
        base.Activate();
        Name.Text = "Starting New World...";
        Spinner.Hide(false);
    }
    public override void Deactivate()
    {
        base.Deactivate();
        Spinner.Hide(true);
        Name.Text = _cachedName;
    }

    public override void Launched()
    {
        base.Launched();
        Spinner.Hide(false);
    }

    private void UpdateDisplay()
    {
        // Once _inited is set, Update stops calling this, so the level and XP are drawn once per
        // panel.
        LevelText.Text = string.Format("{0}", _prince.GetLevel(Globals.ConnectionMgr.LibraryConfig, 0));
        XpDisplayUtil.UpdateXPDisplay(_prince, Globals.ConnectionMgr.LibraryConfig, XPText, XPBar, XpBarWidth);
        _inited = true;
    }

    protected override void Update()
    {
        base.Update();
        if (!_inited && Globals.ConnectionMgr.LibraryConfig != null)
        {
            UpdateDisplay();
        }
    }
}
