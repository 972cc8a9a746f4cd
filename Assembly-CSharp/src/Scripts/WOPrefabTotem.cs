/*
 * Places a totem on screen at its world location and each frame holds its three layered sprites on
 * the animations named by the totem description, the same choice IconSetupTotem makes for icons.
 * ParseText supplies mouseover text built from the description's display name and modifiers.
 */
using UnityEngine;
using JetBrains.Annotations;
using LanleVo.Simulation;

public class WOPrefabTotem : MonoBehaviour, GameTextParser
{
    [UsedImplicitly]
    public PackedSprite BaseSprite;
    [UsedImplicitly]
    public PackedSprite MiddleSprite;
    [UsedImplicitly]
    public PackedSprite TopSprite;
    [UsedImplicitly]
    public PackedSprite ShadowSprite;
    [UsedImplicitly]
    public WorldObjectProxy WorldObjectProxy;
    [UsedImplicitly]
    public MouseoverWO Mouseover;

    [UsedImplicitly]
    void Start()
    {
        Assert.Test(WorldObjectProxy != null);

        if (WorldObjectProxy.TerrainObject != null && WorldObjectProxy.TerrainObject.Loc != null)
        {
            gameObject.transform.position = CameraController.WorldToGlobalScreen(WorldObjectProxy.TerrainObject.Loc);
        }
    }

    /// <summary>
    /// Ignores orig, key and game, and sets no caption. With modifiers, the name is followed by a
    /// --- line and one description per modifier, with lines joined by CRLF; a name N with
    /// modifiers A and B gives N, ---, A and B on four lines. With no modifiers, only the name is
    /// returned.
    /// </summary>
    public string ParseText(string orig, string key, Game game, out string caption)
    {
        caption = null;
        Assert.Test(WorldObjectProxy.WODesc != null);
        WODesc woDesc = WorldObjectProxy.WODesc;
        Assert.Test(woDesc.Type == "wotype_totem");

        if (woDesc.Modifiers.Count == 0)
        {
            return woDesc.DisplayName;
        }

        string text = woDesc.DisplayName;
        text += "\r\n---";
        foreach (Modifier modifier in woDesc.Modifiers)
        {
            text += "\r\n";
            text += modifier.GetDescription();
        }

        return text;
    }

    [UsedImplicitly]
    void Update()
    {
        Assert.Test(WorldObjectProxy.WODesc != null);
        WODesc woDesc = WorldObjectProxy.WODesc;
        Assert.Test(woDesc.Type == "wotype_totem");

        TotemDesc totemDesc = woDesc.TotemDesc;
        // Replayed every frame, so a change in the description's art appears on the next frame.
        BaseSprite.PlayAnim(totemDesc.TotemArtScope.ToString());
        MiddleSprite.PlayAnim(totemDesc.TotemArtBoostSize.ToString());
        TopSprite.PlayAnim(totemDesc.TotemArtBoostProperty.ToString());

        BaseSprite.PauseAnim();
        MiddleSprite.PauseAnim();
        TopSprite.PauseAnim();

        // Repositioned every frame, as well as once in Start.
        if (WorldObjectProxy.TerrainObject != null && WorldObjectProxy.TerrainObject.Loc != null)
        {
            gameObject.transform.position = CameraController.WorldToGlobalScreen(WorldObjectProxy.TerrainObject.Loc);
        }
    }
}
