/*
 * Fills one row of a scrolling list with a world object's icon, display name and short
 * description, looked up by key in the library config. Awake caches the row's children by name, so
 * it must have run before Init; Init then places the icon over the IconBack slot and points the
 * row's mouseover at that icon.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class AchievementLootEntry : MonoBehaviour {
    public MouseoverUI MouseoverUI;

    private GameObject _back;
    private SpriteText _nameLabel;
    private SpriteText _descLabel;

    private GameObject _iconBack;

    private UIListItemContainer _listItemContainer;

    /// <summary>
    /// Odd indices put the Back button into its disabled state, so neighbouring rows look
    /// different. An unknown key leaves the labels and the icon slot unchanged.
    /// </summary>
    public void Init(string item, int index) {
        if (index % 2 == 1) {
            _back.GetComponent<BTButton>().SetControlState(UIButton.CONTROL_STATE.DISABLED);
        }

        WOPrefabContainer woPrefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
        Assert.Test(Globals.ConnectionMgr.LibraryConfig != null);
        WODesc woDesc = Globals.ConnectionMgr.LibraryConfig.WODescMgr.GetWODesc(item);
        if(woDesc != null) {

            GameObject icon = woPrefabContainer.GetWOIconGameObject(woDesc);
            if (icon != null) {
                icon.transform.parent = _iconBack.transform.parent;
                _listItemContainer.AddChild(icon);
                // The icon takes IconBack's x and y and sits one unit lower in z. It is parented
                // beside IconBack.
                icon.transform.localPosition = new Vector3(_iconBack.transform.localPosition.x, _iconBack.transform.localPosition.y, _iconBack.transform.localPosition.z - 1);
                icon.SetActive(_iconBack.activeSelf);

                MouseoverUI.SetMouseoverRedirect(icon.GetComponent<Mouseover>());
            }

            _nameLabel.Text = woDesc.DisplayName;
            _descLabel.Text = woDesc.ShortDescription;
        }
    }

    [UsedImplicitly]
    private void Awake() {
        _back = transform.Find("Back").gameObject;
        _nameLabel = transform.Find("NameLabel").GetComponent<SpriteText>();
        _descLabel = transform.Find("DescLabel").GetComponent<SpriteText>();

        _iconBack = transform.Find("IconBack").gameObject;

        _listItemContainer = GetComponent<UIListItemContainer>();
    }

}
