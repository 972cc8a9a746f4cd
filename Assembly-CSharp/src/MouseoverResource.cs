/*
 * Mouseover for a resource whose text is the description's display name, or "Key Not Set" when no
 * description is assigned; it never has a caption.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;

public class MouseoverResource : Mouseover
{
    [UsedImplicitly]
    public WODesc woDesc;

    public override string GetText(out string caption)
    {
        caption = null;
        return woDesc != null ? woDesc.DisplayName : "Key Not Set";
    }

    public override string GetDisplayType()
    {
        return "resource";
    }
}
