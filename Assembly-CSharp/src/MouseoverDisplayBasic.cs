/*
 * Shows a plain mouseover: the mouseover's text goes into SpriteText and its caption into
 * CaptionText when both exist, and MouseoverBack is sized around whichever labels are shown. Width
 * and Height report the background button's on-screen size.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverDisplayBasic : MouseoverDisplay
{
    [UsedImplicitly]
    public MouseoverBack MouseoverBack;
    [UsedImplicitly]
    public SpriteText CaptionText;
    [UsedImplicitly]
    public SpriteText SpriteText;
    [UsedImplicitly]
    public BTButton Back;

    [UsedImplicitly]
    private void Start()
    {
        // Starts inactive.
        gameObject.SetActive(false);
    }

    protected override int Width()
    {
        return (int) Back.sizeOnScreen.x;
    }

    protected override int Height()
    {
        return (int) Back.sizeOnScreen.y;
    }

    protected override bool Setup(Mouseover mouseover)
    {
        Assert.Test(mouseover != null);
        string caption;
        string text = mouseover.GetText(out caption);

        SpriteText.Text = text;

        // With no caption, or no caption label, the caption label is hidden and the background
        // fits the text alone.
        if (caption == null || CaptionText == null)
        {
            if (CaptionText != null)
            {
                CaptionText.gameObject.SetActive(false);
            }
            MouseoverBack.SetupForShow(SpriteText);
        }
        else
        {
            CaptionText.gameObject.SetActive(true);
            CaptionText.Text = caption;
            MouseoverBack.SetupForShow(new List<SpriteText>{ CaptionText, SpriteText });
        }

        // Every non-null mouseover is accepted, so this always reports success.
        return true;
    }
}
