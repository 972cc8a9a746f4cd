/*
 * Inventory button for one item or good. InitItem or InitGood looks up the description in the
 * connection manager's library config, and takes an icon from a prefab container found in the
 * scene by tag. It parents the icon under this object, sets the mouseover text and button state,
 * and binds the button to a click handler by name. Clicks pass the key and the stored id to the
 * InventoryMgr given at init. The two containers are static, found by the first call that needs
 * them and then shared by every book.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;
using Object=UnityEngine.Object;

public class LibraryBook : MonoBehaviour
{
    /// <summary>
    /// Key of the item or good; it is passed back as the first argument on click.
    /// </summary>
    public string ItemType { get; private set; }
    private GameObject _icon = null;

    public UIStateToggleBtn Button;
    public MouseoverUI MouseoverUI;
    public PackedSprite InfinitySymbol;
    /// <summary>
    /// SetButtonState maps these to the toggle states "Normal", "Disabled" and "InGame".
    /// </summary>
    public enum State         // UI state
    {
        Normal,
        Disabled,
        Selected,               // In Game
    }

    /// <summary>
    /// Sell mode gives enabled books a "Sell: " or "Discard: " prefix in the mouseover text.
    /// </summary>
    public enum MouseoverMode // Mouseover type identification
    {
        Normal,
        Sell,
    }

    InventoryMgr _inventoryMgr;
    string _inventoryType;
    /// <summary>
    /// Holds vaultID for items or dbKey for goods; when null or empty, clicks do nothing.
    /// </summary>
    string _vaultID;

    private static GoodsPrefabContainer _goodsPrefabContainer;
    private static WOPrefabContainer _woPrefabContainer;

    /// <summary>
    /// Crated items get the crate icon style and others the shadow style. In Sell mode the
    /// mouseover shows "Sell: " plus the name unless the book is disabled; otherwise it redirects
    /// to the icon's own Mouseover. _icon must be set before SetButtonState, which reads it.
    /// </summary>
    public void InitItem(string key, string vaultID, string inventoryType, InventoryMgr mgr, State state = State.Normal, MouseoverMode mouseoverMode = MouseoverMode.Normal, bool hideInfinity = true, bool showOverLimit = false)
    {
        ItemType = key;
        _vaultID = vaultID;

        // look for WO container in the scene
        if (_woPrefabContainer == null)
        {
            _woPrefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
            Assert.Test(_woPrefabContainer != null);
        }

        // make sure library config is loaded
        Assert.Test( Globals.ConnectionMgr.LibraryConfig != null );

        // look up WO in the desc manager
        WODesc desc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(key, -1);
        Assert.Test(desc != null);

        // get the icon sprite from the source database
        _icon = _woPrefabContainer.GetWOIconGameObject(desc, desc.IsCrated ? WOPrefabIconStyle.Crate : WOPrefabIconStyle.Shadow);
        Assert.Test(_icon != null);
		
        // so the mouseover actually does the right thing
        if (mouseoverMode == MouseoverMode.Sell)
        {
            MouseoverUI.Text = state == State.Disabled ? desc.DisplayName : string.Format("Sell: {0}", desc.DisplayName);
        }
        else
        {
            MouseoverUI.SetMouseoverRedirect(_icon.GetComponent<Mouseover>());
        }
			
        SetButtonState(state, showOverLimit);

        _inventoryMgr = mgr;
        _inventoryType = inventoryType;

        // Parented under the book with a z offset of -1.
        _icon.transform.parent = transform;
        _icon.transform.localPosition = new Vector3(0, 0, -1.0f);

        Button.scriptWithMethodToInvoke = this;
        Button.methodToInvoke = "OnBookClicked";

        if (hideInfinity)
        {
            InfinitySymbol.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Unlike InitItem, every option must be given and the mouseover always uses the description's
    /// name. _inventoryType is also cleared, so a book reused for a good does not keep an item's
    /// inventory type.
    /// </summary>
    public void InitGood(string key, string dbKey, InventoryMgr mgr, State state, MouseoverMode mouseoverMode, bool hideInfinity, bool showOverLimit)
    {
        ItemType = key;
        _vaultID = dbKey;

        // look for goods container in the scene
        if (_goodsPrefabContainer == null)
        {
            _goodsPrefabContainer = GameObject.FindGameObjectWithTag("GoodsPrefabContainer").GetComponent<GoodsPrefabContainer>();
            Assert.Test(_goodsPrefabContainer != null);
        }

        // make sure library config is loaded
        Assert.Test( Globals.ConnectionMgr.LibraryConfig != null );

        // look up good in the desc manager
        GoodDescPackage desc = Globals.ConnectionMgr.LibraryConfig.GoodDescMgr.LookupGoodsDescPackage(key);
        Assert.Test(desc != null, "Good not found: " + key);
        
        _icon = _goodsPrefabContainer.GetGameObject("icon", true);
        Assert.Test(_icon != null);

        _icon.transform.parent = transform;
        _icon.transform.localPosition = new Vector3(0, -23, -1.0f);

        // Moves the whole icon hierarchy, not just its root, onto the GameUI layer.
        MoveToLayer(_icon.transform, LayerMask.NameToLayer("GameUI"));
        GoodIconSprite goodIconSprite = _icon.GetComponent<GoodIconSprite>();
        // Good icons always render in the Golden style, with the animation looked up for this key.
        goodIconSprite.SetRenderType(GoodRenderType.Golden);
        UVAnimation anim = GoodIconSprite.GetGoodAnimation(key);
        goodIconSprite.PlayAnim(anim);

        // E.g. an enabled good in Sell mode shows "Discard: " plus its name; a disabled one shows
        // only the name.
        MouseoverUI.Text = mouseoverMode == MouseoverMode.Sell && state != State.Disabled
                            ? string.Format("Discard: {0}", desc.DisplayName)
                            : desc.DisplayName;

        SetButtonState(state, showOverLimit);

        _inventoryMgr = mgr;
        _inventoryType = null;

        Button.scriptWithMethodToInvoke = this;
        Button.methodToInvoke = "OnGoodClicked";

        if (hideInfinity)
        {
            InfinitySymbol.gameObject.SetActive(false);
        }
    }

    private void SetButtonState(State state, bool showOverLimit)
    {
        // A red tint marks over-limit books, except Selected ones.
        if( showOverLimit && state != State.Selected )
        {
            Button.SetColor( Color.red );
        }
        switch (state)
        {
            // Disabled halves the icon and label alpha, sets the outline alpha to 0.2 and stops
            // the button taking input.
            case State.Disabled:
                // If this is an item button, then gray out the item icon.
                var packedSprite = _icon.GetComponent<PackedSprite>();
                if (packedSprite != null)
                {
                    packedSprite.SetColor(new Color(packedSprite.color.r, packedSprite.color.g, packedSprite.color.b, 0.5f));
                }

                Color color = Button.spriteText.Color;
                Button.spriteText.SetColor(new Color(color.r, color.g, color.b, 0.5f));

                color = Button.spriteText.outlineColor;
                Button.spriteText.outlineColor = new Color(color.r, color.g, color.b, 0.2f);

                // Set the button to disabled
                Button.controlIsEnabled = false;

                // Set state to disabled.
                Button.SetToggleState("Disabled");
                break;
            case State.Selected:
                // Set button to selected
                Button.SetToggleState("InGame");
                break;
            default:
                // Set button to normal
                Button.SetToggleState("Normal");
                break;
        }
    }

    /// <summary>
    /// Iterating a Transform yields its direct children, so the recursion reaches every depth.
    /// </summary>
    private static void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;

        // recursive call to all children
        foreach (Transform tr in root)
        {
            MoveToLayer(tr, layer);
        }
    }

    public void OnBookClicked()
    {
        if( String.IsNullOrEmpty( _vaultID ) )
        {
            return;
        }
        // Items are forwarded together with their inventory type, which InitGood leaves null.
        _inventoryMgr.OnItemClicked(ItemType, _vaultID, _inventoryType);
    }

    public void OnGoodClicked()
    {
        if( String.IsNullOrEmpty( _vaultID ) )
        {
            return;
        }
        _inventoryMgr.OnGoodClicked(ItemType, _vaultID);
    }

    /// <summary>
    /// -1 means unlimited and shows the infinity symbol; any other value hides it. The button text
    /// is cleared in both cases.
    /// </summary>
    public void DisplayNumber( int numToDisplay )
    {
        if( -1==numToDisplay )
        {
            InfinitySymbol.gameObject.SetActive(true);
            Button.Text = string.Empty;
        }
        else
        {
            InfinitySymbol.gameObject.SetActive(false);
            Button.Text = string.Empty;
        }
    }
}
