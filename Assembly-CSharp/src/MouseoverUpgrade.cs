/*
 * Mouseover for an upgrade that keeps the good's package as Recipe, set through Init; its text and
 * caption are both empty strings.
 */
using LanleVo.Simulation;

public class MouseoverUpgrade : Mouseover
{
    public GoodDescPackage Recipe { get; private set; }

    public void Init(GoodDesc goodDesc)
    {
        Recipe = goodDesc.GetPackage();
    }

    public override string GetText(out string caption)
    {
        caption = string.Empty;
        return caption;
    }

    public override string GetDisplayType()
    {
        return "upgrade";
    }
}
