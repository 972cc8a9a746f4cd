/*
 * Base for the panels in the prince selection list. Each panel stores its index and the
 * PrincePanelMgr, and routes clicks back to that manager. Subclasses override DoAction and the
 * Activate, Deactivate, Launched and DisplayInvite hooks.
 */
using UnityEngine;

public class PrincePanel : MonoBehaviour
{
    public PrincePanelType PanelType { get; protected set; }
    public BTButton ActionButton;

    protected int _index;
    protected PrincePanelMgr _mgr;
    protected bool _isActive = false;

    /// <summary>
    /// Stays null when Init gets no prince, as in the new-slot panel.
    /// </summary>
    protected string _princeID;
    private SpriteBase[] _sprites;

    public float MinAlpha;

    private float _alpha = 0f;
    private float _target_alpha;
    private float _fade_timer;
    private float _fade_duration;

    public PrincePanel()
    {
    }

    protected virtual void Update()
    {
    }

    public virtual void Init(PrincePanelMgr manager, int index, bool isActive, PrinceDescription prince, PlayerDescription playerDescription)
    {
        if (prince != null)
        {
            _princeID = prince.PrinceID;
        }
        _index = index;
        _mgr = manager;
        _isActive = isActive;
        // Every SpriteBase under this object is collected, including nested children.
        Component[] components = gameObject.GetComponentsInChildren(typeof(SpriteBase));

        _sprites = new SpriteBase[components.Length];
        for (int i = 0; i < components.Length; i++)
        {
            _sprites[i] = (SpriteBase)components[i];
        }

        // The button is given this object and the method name as a string, so the string must
        // match OnClick.
        ActionButton.scriptWithMethodToInvoke = this;
        ActionButton.methodToInvoke = "OnClick";
        // Active panels start fully opaque. Others start at MinAlpha.
        _alpha = isActive ? 1f : MinAlpha;
        SetAlpha(_alpha);

    }

    public virtual string GetPrinceID()
    {
        return _princeID;
    }

    /// <summary>
    /// A background click only changes which panel is active. It never runs the panel's action.
    /// </summary>
    public void OnBackgroundClick()
    {
        if (!_isActive)
        {
            _mgr.MakeActive(_index);
        }
    }

    /// <summary>
    /// An inactive panel first asks the manager to make it active, then runs its action either way.
    /// </summary>
    public void OnClick()
    {
        if (!_isActive)
        {
            _mgr.MakeActive(_index);
        }
        DoAction();
    }

    /// <summary>
    /// By default the action launches the world at this index. New-game and new-slot panels
    /// override it.
    /// </summary>
    public virtual void DoAction()
    {
        _mgr.LaunchWorld(_index);
    }

    /// <summary>
    /// Only records the flag. The Activate and Deactivate hooks are not called from here.
    /// </summary>
    public void SetActive(bool isActive)
    {
        _isActive = isActive;
    }

    public virtual void Activate()
    {
    }
    public virtual void Deactivate()
    {
    }
    public virtual void Launched()
    {
    }

    public virtual void DisplayInvite()
    {
    }
    public void FadeIn(float duration)
    {
    }

    public void FadeOut(float duration)
    {
    }

    private void SetAlpha(float alpha)
    {
    }

    #region Nested type: PrincePanelType

    public enum PrincePanelType
    {
        NEWS,
        TUTORIAL,
        EXISTING_PRINCE,
        NEW_PRINCE,
        BUNDLE,
        BOSS
    }

    #endregion
}
