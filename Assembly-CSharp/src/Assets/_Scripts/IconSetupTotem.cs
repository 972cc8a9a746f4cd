/*
 * Builds a static, grayed-out totem icon from three stacked sprites whose art is picked by the
 * totem description, and shrinks it to fit a maximum size. SetupForIconUse poses each sprite and
 * computes one uniform scale. It then moves the sprites under a new root object, destroys this
 * object, and returns the root with its scaled size recorded in an IconInfo. FindBounds separately
 * measures the union of a set of sprites' unclipped edges.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using System.Collections.Generic;
using UnityEngine;

public class IconSetupTotem : IconSetup
{
    [UsedImplicitly]
    public PackedSprite BaseSprite;
    [UsedImplicitly]
    public PackedSprite MiddleSprite;
    [UsedImplicitly]
    public PackedSprite TopSprite;
    [UsedImplicitly]
    public Vector3 CenterOffset;


    /// <summary>
    /// Returns the smallest rectangle covering every sprite's unclipped corners. Each sprite is
    /// started and its edges are recalculated first, so the corners are current. An empty list
    /// yields a rectangle built from float.MaxValue and float.MinValue rather than an empty one.
    /// </summary>
    public Rect FindBounds(List<PackedSprite> sprites)
    {
        var leftX = float.MaxValue;
        var topY = float.MaxValue;
        var rightX = float.MinValue;
        var bottomY = float.MinValue;

        foreach (var sprite in sprites)
        {
            sprite.Start();
            sprite.CalcEdges();

            leftX = Mathf.Min(leftX, sprite.UnclippedTopLeft.x);
            topY = Mathf.Min(topY, sprite.UnclippedTopLeft.y);
            rightX = Mathf.Max(rightX, sprite.UnclippedBottomRight.x);
            bottomY = Mathf.Max(bottomY, sprite.UnclippedBottomRight.y);
        }

        return new Rect(leftX, topY, rightX - leftX, bottomY - topY);
    }

    public override GameObject SetupForIconUse(WODesc desc, int maxWidth, int maxHeight, bool includeMouseover)
    {
        TotemDesc totemDesc = desc.TotemDesc;
        // The names of the enum values select the animation shown on each layer.
        BaseSprite.PlayAnim(totemDesc.TotemArtScope.ToString());
        MiddleSprite.PlayAnim(totemDesc.TotemArtBoostSize.ToString());
        TopSprite.PlayAnim(totemDesc.TotemArtBoostProperty.ToString());

        BaseSprite.PauseAnim();
        MiddleSprite.PauseAnim();
        TopSprite.PauseAnim();

        BaseSprite.SetColor(Color.gray);
        MiddleSprite.SetColor(Color.gray);
        TopSprite.SetColor(Color.gray);

        var scale = 1.0f;
        // The scale only ever shrinks: height is fitted first, then width is checked against the
        // already reduced size. For an 80 by 200 icon in 30 by 100, height gives 0.5; the width is
        // then 40, which exceeds 30, so the scale becomes 0.375 and the icon is 30 by 75.
        if (scale * Height > maxHeight)
        {
            scale = scale * maxHeight / (scale * Height);
        }
        if (scale * Width > maxWidth)
        {
            scale = scale * maxWidth / (scale * Width);
        }

        Vector3 scaleVec = new Vector3(scale, scale, 1);

        // Width and Height are overwritten with the scaled size here, so the collider and IconInfo
        // below use it, and a second call would scale from the reduced values.
        Width = (int)(Width * scale);
        Height = (int)(Height * scale);

        GameObject go = new GameObject(gameObject.name);

        if (includeMouseover)
        {
            var mouseover = go.AddComponent<MouseoverResource>();
            mouseover.woDesc = desc;
            var collider = go.AddComponent<BoxCollider>();
            collider.size = new Vector3(Width, Height, 0);

            go.AddComponent<UIButton>();
        }

        // Assigning transform.parent keeps each sprite's world position. Placing the root at this
        // object's position first therefore makes the sprites' local positions their offsets from
        // this object, and zeroing the root then carries them to those offsets about the origin.
        go.transform.position = transform.position;
        BaseSprite.transform.parent = go.transform;
        MiddleSprite.transform.parent = go.transform;
        TopSprite.transform.parent = go.transform;

        go.transform.localPosition = Vector3.zero;
        
        // The sprites are reparented before this call, so they are not destroyed along with this
        // object's hierarchy.
        Destroy(gameObject);

        MoveToLayer(go.transform, LayerMask.NameToLayer("GameUI"));

        BaseSprite.transform.localPosition += CenterOffset;
        MiddleSprite.transform.localPosition += CenterOffset;
        TopSprite.transform.localPosition += CenterOffset;

        BaseSprite.transform.localScale = scaleVec;
        MiddleSprite.transform.localScale = scaleVec;
        TopSprite.transform.localScale = scaleVec;

        IconInfo iconInfo = go.AddComponent<IconInfo>();
        iconInfo.Width = Width;
        iconInfo.Height = Height;

        return go;
    }
}
