/*
 * Shows a goal mouseover as caption and body labels, with a background sized to both. Setup
 * accepts only MouseoverGoal instances and takes the strings from the goal description when one is
 * set, otherwise from the runtime goal.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class MouseoverDisplayGoal : MouseoverDisplay
{
    [UsedImplicitly]
    public MouseoverBack MouseoverBack;
    [UsedImplicitly]
    public BTButton Back;
    [UsedImplicitly]
    public SpriteText Caption;
    [UsedImplicitly]
    public SpriteText Body;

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
        MouseoverGoal goalMouseover = mouseover as MouseoverGoal;
        // Any other mouseover type is rejected with false.
        if (goalMouseover == null)
        {
            return false;
        }
        string caption;
        string body;
        // GoalDesc takes precedence over Goal; when neither is set, setup fails.
        if (goalMouseover.GoalDesc != null)
        {
            goalMouseover.GoalDesc.GetMouseoverStrings(false, out caption, out body);
        }
        else if (goalMouseover.Goal != null)
        {
            goalMouseover.Goal.GetMouseoverStrings(false, out caption, out body);
        }
        else
        {
            return false;
        }
        // Null strings become empty, so both labels always hold text before the background is
        // sized.
        Caption.Text = caption ?? String.Empty;
        Body.Text = body ?? String.Empty;
        MouseoverBack.SetupForShow(new List<SpriteText>{ Caption, Body });
        return true;
    }
}
