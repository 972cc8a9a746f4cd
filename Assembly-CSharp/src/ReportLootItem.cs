/*
 * Builds a horizontal row of large loot icons from a list of keys, parenting them under this
 * object and recording the tallest icon's height. Set must run first: DoMakeTransparent then hides
 * every icon sprite, and DoAnimations scales and fades the icons in one after another, splitting
 * the total fade time evenly between them. If the animations throw, the loot keys are sent with
 * the error report before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using LanleVo.Simulation;
using Random = System.Random;
using UnityEngine;
using Simulation = LanleVo.Simulation;

public class ReportLootItem : MonoBehaviour
{
    public int XStart;
    public int XSpacing;

    /// <summary>
    /// Tallest icon height from the last Set; it stays 0 when no key resolves to an icon.
    /// </summary>
    private int _maxHeight;
    public int MaxHeight
    {
        get
        {
            return _maxHeight;
        }
    }

    /// <summary>
    /// Each icon's share of the total fade time, which also serves as the stagger between icons.
    /// </summary>
    private float _fadeinEachTime;

    private readonly List<IconInfo> _icons = new List<IconInfo>();

    /// <summary>
    /// Copy of the keys, read only to label error reports.
    /// </summary>
    private List<string> _lootKeys = new List<string>();

    public void Set(string[] lootKeys, float fadein)
    {
        _lootKeys = new List<string>(lootKeys);

        var prefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
        Assert.Test(prefabContainer != null);

        var gameInstance = Globals.GameInstance;
        Assert.Test(gameInstance != null, "gameInstance != null");

        var woDescMgr = gameInstance.Game.Config.WODescMgr;
        Assert.Test(woDescMgr != null, "woDescMgr != null");

        _icons.Clear();
        _maxHeight = 0;

        foreach (var lootKey in lootKeys)
        {
            var woDesc = woDescMgr.GetWODesc(lootKey, gameInstance.LocalPlayer.PlayerIndex);

            // Keys with no description produce no icon and take no space in the row.
            if (woDesc == null)
            {
                continue;
            }

            var goIcon = prefabContainer.GetWOIconGameObject(woDesc, WOPrefabIconStyle.Large);

            var iconInfo = goIcon.GetComponent<IconInfo>();

            Assert.Test(iconInfo != null, "iconInfo != null");
            _icons.Add(iconInfo);

            goIcon.transform.parent = transform;

            _maxHeight = Mathf.Max(_maxHeight, iconInfo.Height);
        }

        // Divides by the number of keys, including skipped ones: fadein 1.5 over 3 keys gives 0.5
        // per icon.
        _fadeinEachTime = fadein/lootKeys.Length;

        var pos = new Vector3(XStart, 0, -1);

        // Icons are laid out left to right and centred on their own widths: advance by half the
        // width, place, then advance by the other half plus XSpacing. With XStart 0, widths 40 and
        // 60 and spacing 10, the centres land at 20 and 80.
        foreach (var iconInfo in _icons)
        {
            pos += new Vector3(iconInfo.Width / 2, 0, 0);
            iconInfo.transform.localPosition = pos;
            pos += new Vector3(iconInfo.Width / 2 + XSpacing, 0, 0);
        }
    }

    public void DoMakeTransparent()
    {
        foreach (var icon in _icons)
        {
            // Inactive children are included as well, so hidden sub-sprites are cleared too.
            var spriteArray = icon.transform.GetComponentsInChildren(typeof(SpriteRoot), true);

            foreach (var sprite in spriteArray)
            {
                var root = sprite as SpriteRoot;

                if (root == null) { continue; }

                // Keeps the RGB and zeroes the alpha, so the icons stay invisible until
                // DoAnimations fades them back in.
                root.SetColor(new Color(root.color.r, root.color.g, root.color.b, 0));
            }
        }
    }

    public void DoAnimations()
    {
        // A zero share means no fade was asked for, so the icons are left as they are.
        if (_fadeinEachTime == 0) { return; }

        try
        {
            float delay = 0.0f;

            foreach (var icon in _icons)
            {
                var spriteArray = icon.transform.GetComponentsInChildren(typeof (SpriteRoot), true);

                // Each icon shrinks from double size to normal during its own slot, starting after
                // its delay.
                AnimateScale.Do(icon.gameObject, EZAnimation.ANIM_MODE.FromTo, new Vector3(2, 2, 1),
                                Vector3.one, new EZAnimation.Interpolator(EZAnimation.expIn),
                                _fadeinEachTime, delay);


                foreach (var sprite in spriteArray)
                {
                    var root = sprite as SpriteRoot;

                    if (root == null) { continue; }

                    FadeSpriteAlpha.Do(root, EZAnimation.ANIM_MODE.FromTo,
                                       new Color(root.color.r, root.color.g, root.color.b, 0),
                                       new Color(root.color.r, root.color.g, root.color.b, 1),
                                       new EZAnimation.Interpolator(EZAnimation.expIn),
                                       _fadeinEachTime, delay);
                }

                // Icon n starts at n × _fadeinEachTime, so the icons appear in sequence.
                delay += _fadeinEachTime;
            }
        }
        catch (Exception e)
        {
            // Keys are reported as Loot_0, Loot_1 and so on alongside the exception. The rethrow
            // keeps the failure visible to the caller.
            var keyValues = new Dictionary<string, string>();

            int index = 0;
            foreach (string s in _lootKeys)
            {
                keyValues["Loot_" + index] = s;
                index++;
            }

            Globals.ConnectionMgr.LogErrorOnServer(e.ToString(), string.Empty, e.StackTrace, keyValues);

            throw;
        }
    }
}
