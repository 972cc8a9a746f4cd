/*
 * Shows one existing prince as a panel entry: its name, level, XP bar and a line giving how long
 * ago it joined its game and which map that game is on. Most of the display depends on the library
 * config from the connection manager. If the config is ready at Init, the display is filled then;
 * otherwise Update polls until it appears, and the _inited flag keeps this to a single fill.
 * Activate, Deactivate and Launched switch the name between a loading message with a spinner and
 * the cached display name.
 */
using System;

using JetBrains.Annotations;

using LanleVo.Simulation;

using UnityEngine;

public class PrinceInGamePanel : PrincePanel
{
    [UsedImplicitly]
    public SpriteText Name;

    [UsedImplicitly]
    public SpriteText GameDescription;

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

    [UsedImplicitly]
    public int XpBarWidth = 300;

    /// <summary>
    /// Holds the display name set in Init, so Deactivate can restore it after Activate has replaced
    /// it with the loading text.
    /// </summary>
    private string _cachedName;
    /// <summary>
    /// Set inside UpdateDisplay before the game description request goes out, so the Update polling
    /// stops after the first fill.
    /// </summary>
    private bool _inited;

    private PrinceDescription _prince;

    public PrinceInGamePanel()
    {
        PanelType = PrincePanel.PrincePanelType.EXISTING_PRINCE;
    }

    protected override void Update()
    {
        base.Update();

        if (!_inited && Globals.ConnectionMgr.LibraryConfig != null)
        {
            UpdateDisplay();
        }
    }

    public override void Init(PrincePanelMgr manager, int index, bool isActive, PrinceDescription prince, PlayerDescription playerDescription)
    {
        base.Init(manager, index, isActive, prince, playerDescription);

        Name.Text = prince.GetDisplayName(playerDescription);
        // Moves the spinner right by the rendered width of the loading text plus 10 units, so it
        // sits just after the "Loading World..." text that Activate puts in the name field.
        Spinner.transform.position += new Vector3(Name.GetScreenWidth("Loading World...") + 10, 0, 0);

        _cachedName = Name.Text;

        _prince = prince;

        if (Globals.ConnectionMgr.LibraryConfig != null)
        {
            UpdateDisplay();
        }
    }

    private void UpdateDisplay()
    {
        LevelText.Text = string.Format("{0}", _prince.GetLevel(Globals.ConnectionMgr.LibraryConfig));

        XpDisplayUtil.UpdateXPDisplay(_prince, Globals.ConnectionMgr.LibraryConfig, XPText, XPBar, XpBarWidth);

        // Cleared first because the description is filled asynchronously; if the request fails,
        // the field stays empty.
        GameDescription.Text = string.Empty;
        _inited = true;

        Globals.ConnectionMgr.GetGameDescription(_prince.GameID, (success, result, game) =>
        {
            if (success)
            {
                // Reads LibraryConfig again inside the callback rather than a copy taken earlier,
                // so it relies on the config still being set when the response arrives.
                GameDescription.Text = ShowDuration(_prince.JoinedGame) + " vs. The " + Globals.ConnectionMgr.LibraryConfig.MapDescMgr.LookupMapDescShort(game.MapShortDesc.Key, MapDescMode.Live).DisplayName;
            }
        });
    }

    public override void Activate()
    {
        base.Activate();

        Name.Text = "Loading World...";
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

    private static string ShowDuration(DateTime when)
    {
        // JoinedGame is subtracted from UtcNow, so it must be in UTC for the elapsed time to be
        // right.
        TimeSpan elapsed = DateTime.UtcNow - when;
        return HelperFunctions.ShowDuration(elapsed, false);
    }
}
