/*
 * Holds the hover state shared by mouse-over targets, plus a small helper for fading UI elements.
 * Mouseover is an abstract component whose IsActive setter acts only on real transitions. On each
 * transition it records when the object became active, widens or restores its box collider, and
 * then raises the change event to handlers added through AddActiveStateChangeHandler. ColorAdjust
 * captures one element's colour when it is constructed and later blends that colour toward a fully
 * transparent copy of itself.
 */
using System;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public abstract class Mouseover : MonoBehaviour {

    /// <summary>
    /// Raised only from the IsActive setter, with the new state, after the collider has been
    /// adjusted. Handlers are attached and detached through the two public methods below.
    /// </summary>
    private event Action<bool> OnActiveStateChanged;

    public abstract string GetText(out string caption);

    public virtual string GetCaption()
    {
        return null;
    }

    /// <summary>
    /// Set to Time.time when IsActive turns true and reset to 0 when it turns false, so it reads 0
    /// whenever the mouseover is inactive.
    /// </summary>
    public float TimeBecameActive { get; private set; }

    public static float FadeinDelay
    {
        get
        {
            return 0.25f;
        }
    }

    public static float FadeinTime
    {
        get
        {
            return 0.2f;
        }
    }

	[UsedImplicitly]
	public bool HighLightOnActive = true;
	/// <summary>
	/// Percentage by which the box collider's x and y extents grow while active. A value of 0 or
	/// less turns expansion off, because Start then captures no collider.
	/// </summary>
	[UsedImplicitly]
	public float ColliderExpansionPercent;

    public Mouseover MouseoverRedirect { get; private set; }
    public void SetMouseoverRedirect (Mouseover mouseover)
    {
        this.MouseoverRedirect = mouseover;
    }

    public GameInputMgr.ActionOnClick ActionOnClick { get; set; }
    [UsedImplicitly]
    public WorldObjectProxy WorldObjectProxy;
    /// <summary>
    /// Captured in Start only. It stays null when expansion is off or no BoxCollider is attached,
    /// which makes AdjustCollider do nothing.
    /// </summary>
    private BoxCollider _colliderToExpand;
    private float _origColliderXS;
    private float _origColliderYS;

    public void AddActiveStateChangeHandler(Action<bool> handler)
    {
        this.OnActiveStateChanged += handler;
    }

    public void RemoveActiveStateChangeHandler(Action<bool> handler)
    {
        this.OnActiveStateChanged -= handler;
    }

    [UsedImplicitly]
    private void Start()
    {
        if (this.ColliderExpansionPercent > 0)
        {
            this._colliderToExpand = this.GetComponent<BoxCollider>();
            if (this._colliderToExpand != null)
            {
                // The original extents are read once here, so every later adjustment scales from
                // these values instead of compounding on an already expanded collider.
                this._origColliderXS = this._colliderToExpand.extents.x;
                this._origColliderYS = this._colliderToExpand.extents.y;
            }
        }
    }

    private void AdjustCollider(bool mouseoverActive)
    {
        if (this._colliderToExpand == null)
        {
            return;
        }
        if (! mouseoverActive)
        {
            this._colliderToExpand.extents = new Vector3(this._origColliderXS, this._origColliderYS, this._colliderToExpand.extents.z);
        } else
        {
            // With an original x extent of 2 and ColliderExpansionPercent 50, the active x extent
            // is 2 * 150 / 100 = 3. The z extent is left at its current value in both branches.
            this._colliderToExpand.extents = new Vector3(this._origColliderXS * (100 + this.ColliderExpansionPercent) / 100,
                this._origColliderYS * (100 + this.ColliderExpansionPercent) / 100, this._colliderToExpand.extents.z);
        }
    }

    public abstract string GetDisplayType();

    private bool _isActive;

    public bool IsActive
    {
        get
        {
            return this._isActive;
        }
        set
        {
            if (value == true)
            {
                // Setting the current value again does nothing: no timestamp change, no collider
                // change and no event.
                if (this._isActive == false)
                {
                    this.TimeBecameActive = Time.time;
                    this._isActive = true;
                    this.AdjustCollider(true);
                    if (this.OnActiveStateChanged != null)
                    {
                        this.OnActiveStateChanged(true);
                    }
                }
            }
            else
            {
                if (this._isActive == true)
                {
                    this.TimeBecameActive = 0;
                    this._isActive = false;
                    this.AdjustCollider(false);
                    if (this.OnActiveStateChanged != null)
                    {
                        this.OnActiveStateChanged(false);
                    }
                }
            }
        }
    }

    public virtual bool SkipStandardDisplay
    {
        get
        {
            return false;
        }
    }
}

/// <summary>
/// Helper for making a given UI have a certain alpha level.
/// </summary>
public class ColorAdjust
{
    public ColorAdjust(BTButton btButton)
    {
        this.OrigColor = btButton.Color;
        // The clear colour keeps the original r, g and b, so only alpha changes during a fade.
        this.ClearColor = new Color(this.OrigColor.r, this.OrigColor.g, this.OrigColor.b, 0f);
        this.BTButton = btButton;
    }

    public ColorAdjust(SpriteText spriteText)
    {
        this.OrigColor = spriteText.Color;
        this.ClearColor = new Color(this.OrigColor.r, this.OrigColor.g, this.OrigColor.b, 0f);
        this.SpriteText = spriteText;
    }

    public ColorAdjust(PackedSprite packedSprite)
    {
        this.OrigColor = packedSprite.Color;
        this.ClearColor = new Color(this.OrigColor.r, this.OrigColor.g, this.OrigColor.b, 0f);
        this.PackedSprite = packedSprite;
    }

    public BTButton BTButton { get; private set; }
    public SpriteText SpriteText { get; private set; }
    public PackedSprite PackedSprite { get; private set; }

    public Color OrigColor { get; private set; }
    public Color ClearColor { get; private set; }

    /// <summary>
    /// An alphaLevel of 0 gives the transparent copy and 1 gives the original colour, for example
    /// 0.5 on an opaque colour yields alpha 0.5 with unchanged hue. Color.Lerp clamps the level to
    /// 0..1. Each constructor sets one target only, so just that element is recoloured.
    /// </summary>
    public void Adjust(float alphaLevel)
    {
        if (this.BTButton != null)
        {
            this.BTButton.SetColor(Color.Lerp(this.ClearColor, this.OrigColor, alphaLevel));
        }
        else if (this.SpriteText != null)
        {
            this.SpriteText.SetColor(Color.Lerp(this.ClearColor, this.OrigColor, alphaLevel));
        }
        else if (this.PackedSprite != null)
        {
            this.PackedSprite.SetColor(Color.Lerp(this.ClearColor, this.OrigColor, alphaLevel));
        }
    }
}
