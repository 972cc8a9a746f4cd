/*
 * Shows one HUD slot: a resource's icon, its count and a hotkey label. Set records availability,
 * rebuilds the icon only when the description or availability changes, and updates the count text
 * only when the count changes. The entry hides itself when given no description and stays inactive
 * from Awake until it is given one.
 */
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class ResourceEntry : MonoBehaviour {
  [UsedImplicitly] public GameObject GOIcon;
  [UsedImplicitly] public SpriteText NumText;
  [UsedImplicitly] public SpriteText HotkeyText;
  [UsedImplicitly] public ResourceButton ResourceButton;

  private GameObject _currSprite;
  private WODesc _currWODesc;
  /// <summary>
  /// Starting at -1 means the first SetNum call always writes the text.
  /// </summary>
  private int _currNum = -1;
  private bool _currAvail;
  private WOPrefabContainer _woPrefabContainer;

  public bool IsEmpty { get; set; }

  private bool Avail { get; set; }

  [UsedImplicitly]
  private void Awake() {
    _woPrefabContainer = GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent<WOPrefabContainer>();
    gameObject.SetActive(false);
  }

  public void SetHotKeyText(string str) {
    HotkeyText.Text = str;
  }

  public WODesc GetWODesc() {
    return _currWODesc;
  }

  private void SetupMouseoverRedirect() {
    if (_currSprite != null) {
      Mouseover mouseover = _currSprite.GetComponent<Mouseover>();
      if (mouseover != null) {
        // Sends the message to this entry's own components; with DontRequireReceiver, no error is
        // raised if none of them handles it.
        SendMessage("SetMouseoverRedirect", mouseover, SendMessageOptions.DontRequireReceiver);
      }
      else {
        SendMessage("ClearMouseoverRedirect", SendMessageOptions.DontRequireReceiver);
      }
    }
  }

  private void SetWODesc(WODesc woDesc) {
    ResourceButton.resource = woDesc != null ? woDesc.Key : null;

    if (woDesc == null && gameObject.activeSelf) {
      gameObject.SetActive(false);
    }
    // When nothing has changed, the existing icon is kept and only the mouseover redirect is sent
    // again.
    if (woDesc == _currWODesc && _currAvail == Avail) {
      SetupMouseoverRedirect();
      return;
    }

    if (_currSprite != null) {
      Destroy(_currSprite);
      _currSprite = null;
    }

    _currWODesc = woDesc;
    _currAvail = Avail;

    if (_currWODesc == null) {
      _currNum = 0;
      NumText.Text = string.Empty;
      gameObject.SetActive(false);
      return;
    }

    gameObject.SetActive(true);
    // Available entries use the HUD icon style and unavailable ones use HUDAvail; the icon sits at
    // z -1 under GOIcon.
    _currSprite = _woPrefabContainer.GetWOIconGameObject(woDesc, Avail ? WOPrefabIconStyle.HUD : WOPrefabIconStyle.HUDAvail);
    Assert.Test(_currSprite != null);
    _currSprite.transform.parent = GOIcon.transform;
    _currSprite.transform.localPosition = new Vector3(0, 0, -1);
    SetupMouseoverRedirect();
  }

  private void SetNum(int num) {
    if (num == _currNum) {
      return;
    }

    _currNum = num;
    // Counts below 2 show no number: 1 leaves the text empty, 5 shows "5".
    NumText.Text = _currNum < 2 ? string.Empty : _currNum.ToString(CultureInfo.InvariantCulture);
  }

  public void Set(WODesc woDesc, int num, bool avail = true) {
    Avail = avail;
    SetWODesc(woDesc);

    // The count is ignored when no description is given.
    if (woDesc != null) {
      SetNum(num);
    }
  }

  [UsedImplicitly]
  private void Update() {
    if (HotkeyText != null) {
      // Hotkey labels are shown only while the ShowHotKeys preference is true (default false);
      // this is checked every frame.
      HotkeyText.Hide(!Globals.BrowserBasedPrefs.GetBool(BrowserPref.ShowHotKeys, false));
    }
  }
}
