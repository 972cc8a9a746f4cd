/*
 * Shows an existing prince as a mentor entry in the prince panel list. Init builds a "Mentor"
 * title from the display name and positions the spinner. Activate swaps in loading text with the
 * spinner, and Deactivate restores the cached title.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class PrinceMentoringPanel : PrincePanel
{
    [UsedImplicitly]
    public SpriteText Name;

    [UsedImplicitly]
    public SpriteText GameDescription;

    [UsedImplicitly]
    public PackedSprite Spinner;
    private string _cachedName;

    public PrinceMentoringPanel()
    {
        PanelType = PrincePanelType.EXISTING_PRINCE;
    }
    protected override void Update()
    {
        base.Update();
        if (Globals.ConnectionMgr.LibraryConfig != null)
        {
            UpdateDisplay();
        }
    }
    public override void Init(PrincePanelMgr manager, int index, bool isActive, PrinceDescription prince, PlayerDescription playerDescription)
    {
        base.Init(manager, index, isActive, prince, playerDescription);
        string nameText = prince.GetDisplayName(playerDescription);
        // The name is split on the first space only. "Heir of Stone" becomes "Mentor of Stone",
        // while a one-word name is shown unchanged.
        string[] nameSplit = nameText.Split(new char[]{' '}, 2);
        if (nameSplit.Length < 2)
        {
            Name.Text = nameText;
        }
        else
        {
            Name.Text = string.Format("Mentor {0}", nameSplit[1]);
        }

        GameDescription.Text = string.Empty;
        // The spinner is moved right by the width of the loading text plus 10 units, so it sits
        // just after the text Activate will show.
        Spinner.transform.position += new Vector3(Name.GetScreenWidth("Loading World...") + 10f, 0, 0);
        // The title is cached after the mentor rewrite so Deactivate can restore it.
        _cachedName = Name.Text;
    }

    private void UpdateDisplay()
    { }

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
}
