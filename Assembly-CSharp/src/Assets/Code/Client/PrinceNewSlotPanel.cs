/*
 * Panel that offers a new prince slot. DoAction buys the slot through the manager. Init records
 * the spinner's base position and the original title. Activate can then place the spinner relative
 * to that base each time, and Deactivate can restore the title.
 */
using UnityEngine;

public class PrinceNewSlotPanel : PrincePanel
{
 #pragma warning disable 649
    public SpriteText Cost ;
    public SpriteText Discount;
    public SpriteText Title;
    public PackedSprite Spinner;
 #pragma warning restore
    private string _cached_title;
    private Vector3 _spinnerBase;

    public PrinceNewSlotPanel()
    {
        PanelType = PrincePanelType.NEW_PRINCE;
    }
    public void Init(PrincePanelMgr manager, int index, int cost, int discount, bool is_active)
    {
        // No prince is passed, so the base class leaves _princeID unset.
        base.Init(manager, index, is_active, null, null);
        _spinnerBase = Spinner.transform.position;
        _cached_title = Title.Text;
    }
    public override void DoAction()
    {
        _mgr.PurchaseSlot(_index);
    }

    public override void Activate()
    {
        base.Activate();
        Title.Text = "Creating New Royal Heir...";
        // The spinner is placed from the stored base, not moved by +=, so repeated activations
        // don't push it further right. A 200-unit-wide title puts it at base + 210.
        Spinner.transform.position = _spinnerBase + new Vector3(Title.GetScreenWidth(Title.Text) + 10f, 0, 0);
        Spinner.Hide(false);
    }
    public override void Deactivate()
    {
        base.Deactivate();
        Spinner.Hide(true);
        Title.Text = _cached_title;
    }
}
