/*
 * Mouseover for goods that carries a GoodProxy and a BoxCollider and reports display type "good";
 * its text is a single space and it has no caption.
 */
using JetBrains.Annotations;
using UnityEngine;

public class MouseoverGood : Mouseover
{
    [UsedImplicitly]
    public GoodProxy GoodProxy;
    [UsedImplicitly]
    public BoxCollider BoxCollider;

    public override string GetText(out string caption)
    {
        caption = null;
        return " ";
    }

    public override string GetDisplayType()
    {
        return "good";
    }
}
