/*
 * Currency store window. OnShow fills a scroll list with one BuyGemsEntry per fixed bundle,
 * showing its amount, price and bonus label. A clicked entry calls BuyGemsPanel.OnClick with its
 * amount and price; guests are sent to registration, and everyone else gets a purchase URL from
 * the connection manager. Web and editor builds pass that URL to a page script and show a waiting
 * popup, which OnJavascriptPopupDismissed later closes; other builds confirm with a two-button box
 * and then open the URL. Popups started from the purchase callback go through ScheduleCallback.
 */
using System;
using UnityEngine;

using System.Collections.Generic;
using JetBrains.Annotations;
using Object = UnityEngine.Object;

public class BuyGemsEntry : MonoBehaviour
{
    public SpriteText NumGems;
    public SpriteText Discount;
    public SpriteText Price;
    public BTButton Background;
    public BTButton Button;

    private BuyGemsPanel _parent;
    /// <summary>
    /// The bundle's gem amount, which also serves as the key sent back to the panel on click.
    /// </summary>
    private int _key;

    /// <summary>
    /// Odd indices disable the child named Back, so row backgrounds alternate; the entry prefab
    /// must have that child.
    /// </summary>
    public void Init(int numGems, string price, string discount, int index, BuyGemsPanel parent)
    {
        if (index % 2 == 1)
        {
            GameObject back = transform.Find("Back").gameObject;
            back.GetComponent<BTButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        // E.g. 400 shows as "400 Crowns".
        NumGems.Text = "" + numGems + " Crowns";
        Price.Text = price;
        Discount.Text = discount;
        _key = numGems;

        _parent = parent;

        Button.scriptWithMethodToInvoke = this;
        Button.methodToInvoke = "OnClick";
    }

    private void OnClick()
    {
        // The displayed price text is passed on so the purchase popup can show it.
        _parent.OnClick(_key, Price.Text);
    }
}

public class BuyGemsPanel : WindowWithOverlay
{
	[UsedImplicitly]
    public GameObject EntryPrototype;
	
	[UsedImplicitly]
    public UIScrollList ScrollList;
    public GameObject CurrencyIcon;
    public SpriteText CurrentMoney;

    private GameObject _buyConfirmPopup = null;

    public override void OnShow()
    {
        base.OnShow();

        // Records a page view named "market" with the analytics service.
        KontagentApi.Instance.TrackPageRequest(new KontagentApi.PageRequestParams { pageAddress = "market" });

        // counteract ending destroy on current HUD instance, known issue
        gameObject.name = "BuyGemsPanel";

        // N0 adds group separators and no decimals, e.g. 4800 as "4,800" in an English culture.
        CurrentMoney.Text = string.Format("{0:N0}", Globals.ConnectionMgr.PlayerDescription.NumGems);
        CurrencyIcon.transform.position = CurrentMoney.transform.position;
        // Places the icon left of the amount text, offset by the text's width plus 5 units and 1
        // unit down.
        CurrencyIcon.transform.position -= new Vector3(CurrentMoney.GetWidth(CurrentMoney.Text) + 5, 1, 0);

        // Maps amount to price; GetDiscount supplies the bonus label for the same amount key.
        Dictionary<int, string> catalog = new Dictionary<int, string>();
        catalog.Add(4800, "$49.99");
        catalog.Add(1840, "$19.99");
        catalog.Add(880, "$9.99");
        catalog.Add(400, "$4.99");

        // The list is emptied on every show, so entries are rebuilt rather than appended.
        ScrollList.ClearList(true);
        int index = 0;
        foreach (KeyValuePair<int, string> entry in catalog)
        {
            IUIListObject obj = ScrollList.CreateItem(EntryPrototype);
            obj.RenderCamera = ScrollList.renderCamera;

            BuyGemsEntry entryScript = obj.gameObject.GetComponent<BuyGemsEntry>();
            entryScript.Init(entry.Key, entry.Value, GetDiscount(entry.Key), index, this);
            ++index;
        }
        ScrollList.IsDraggable = false;
    }

    /// <summary>
    /// Bonus label per bundle size; any other amount, such as 400, gets an empty label.
    /// </summary>
    private string GetDiscount(int quantity)
    {
        switch (quantity)
        {
            case 4800:
                return "20% more!";
            case 1840:
                return "15% more!";
            case 880:
                return "10% more!";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Receives the popup's button text. Any value other than "cancel" is treated as a finished
    /// purchase and leads to a refresh prompt; "cancel" just closes the store.
    /// </summary>
    public void OnJavascriptPopupDismissed(string buttonText)
    {
        if (_buyConfirmPopup != null)
        {
            _buyConfirmPopup.GetComponent<MessageBox>().Dismiss();
            _buyConfirmPopup = null;
        }

        if (buttonText != "cancel")
        {
            // The continue button hides the store and fetches the player description again, so the
            // new balance can appear.
            ScheduleCallback(() =>
            {
                PopupManager.ShowMessageBox("thanks!", "Click continue to refresh your account.",
                    () => {Globals.WindowMgr.HideSubWindow("AddGems"); Globals.ConnectionMgr.RefreshPlayerDescription(); },
                    PopupPriority.Normal, "continue");
            }, -1f);
        }
        else
        {
            Globals.WindowMgr.HideSubWindow("AddGems");
        }
    }

    public void OnClick(int numGems, string price)
    {
        // basic players cannot buy gems
        if (Globals.ConnectionMgr.PlayerDescription.IsGuest)
        {
            Globals.WindowMgr.HideSubWindow("AddGems");
            // The cast assumes the "Register" sub-window is a RegistrationPanel; the subtitle is
            // set after showing, and it overrides the one Reset sets.
            RegistrationPanel panel = Globals.WindowMgr.ShowSubWindow("Register") as RegistrationPanel;
            panel.Subtitle.Text = "to add crowns";
            return;
        }

        if (Globals.WindowMgr.IsFullscreen())
        {
            Globals.WindowMgr.ToggleFullscreen();
        }

        // The callback receives a success flag and the purchase URL.
        Globals.ConnectionMgr.PurchaseGems(numGems, (success, url) =>
            {
                if (success)
                {
                    // The event name is the amount as text, e.g. "880", under the market/purchase
                    // subtypes.
                    KontagentApi.Instance.TrackCustomEvent(numGems + "",
                        new KontagentApi.CustomEventParams
                        {
                            subtype1 = "market",
                            subtype2 = "purchase"
                        });
					
                    if (Application.isEditor || Application.isWebPlayer)
                    {
                        ScheduleCallback(delegate
                        {
                            _buyConfirmPopup = PopupManager.ShowJavascriptPopup();
                        }, -1f);
                    	
                        // The URL, price and label go to the page script's showPurchasePopup; the
                        // return skips the two-button confirmation that other builds use.
                        Application.ExternalCall("showPurchasePopup", url, 342, 270, price, "" + numGems + " Crowns");
                    	return;
                    }

                    ScheduleCallback(delegate
                    {
                        PopupManager.ShowTwoButtonMessageBox("purchase crowns?", "You will now be redirected to PayPal to complete the transaction", delegate()
                        {
                            if (!Application.isWebPlayer)
                            {
                                Application.OpenURL(url);
                            }
                        }, delegate()
                        {
                            // Cancel closes the store without opening the URL.
                            Globals.WindowMgr.HideSubWindow("AddGems");
                        }, PopupPriority.Max, "buy now", "cancel");
                    }, -1f);
                }
                else
                {
                    // On failure only an error box is shown, and the store stays open.
                    ScheduleCallback(delegate
                    {
                        PopupManager.ShowMessageBox(
                            "purchase error", 
                            "There was an error connecting to the purchasing server. Please try again later.", 
                            delegate() { }, PopupPriority.Normal, "ok");
                    }, -1f);
                }
            });
    }
	
	[UsedImplicitly]
	public void OnDoneButtonClicked()
	{
		Globals.WindowMgr.HideSubWindow("AddGems");
	}
}
