/*
 * Market window that shows the player's crown balance next to a currency icon and sets up the
 * stock panel each time it is shown. Update watches the connection manager's player description
 * and re-runs OnShow when that object is replaced, refreshing the balance. The done button closes
 * the market and reopens the sub-window recorded in PreviousSubWindow, if one was set.
 */
using UnityEngine;

public class MarketStock : WindowWithOverlay
{
    public LibraryStoragePanel Stock;

    public GameObject CurrencyIcon;

    public SpriteText CurrentMoney;

    private bool _inited;

    private PlayerDescription _currentDescription;

    public string PreviousSubWindow { private get; set; }

    public override void OnShow()
    {
        base.OnShow();

        // initialize money display
        CurrentMoney.Text = $"{Globals.ConnectionMgr.PlayerDescription.NumGems:N0}";

        CurrencyIcon.transform.position = CurrentMoney.transform.position;
        // Puts the icon left of the balance: the text width plus 5 units to the left, and 1 unit
        // down.
        CurrencyIcon.transform.position -= new Vector3(CurrentMoney.GetWidth(CurrentMoney.Text) + 5, 1, 0);
        Stock.Setup();
        _currentDescription = Globals.ConnectionMgr.PlayerDescription;
        _inited = true;
    }

    public void OnDoneButtonClicked()
    {
        Globals.WindowMgr.HideSubWindow("Market");

        if (!string.IsNullOrEmpty(PreviousSubWindow))
        {
            Globals.WindowMgr.ShowSubWindow(PreviousSubWindow);
            // Cleared so the next close doesn't reopen the same window unless it is set again.
            PreviousSubWindow = null;
        }
    }

    public override void Update()
    {
        base.Update();

        if (!_inited)
        {
            return;
        }

        // Compares the current description with the one seen at the last OnShow. A replaced
        // description triggers a full OnShow again, including Stock.Setup.
        if (_currentDescription != Globals.ConnectionMgr.PlayerDescription)
        {
            OnShow();
        }
    }
}
