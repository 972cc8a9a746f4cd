/*
 * Creates and destroys a WORenderDialog instance for a world object, depending on whether it has
 * dialog to show. Update runs only until the world object exists. At that point it subscribes
 * OnDialogEvent, applies the current state once as a Changed event, and disables itself.
 * Afterward, Changed events instantiate DialogPrefab under DialogNode when dialog is enabled with
 * messages, and destroy the instance otherwise.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WORenderDialogMonitor : MonoBehaviour
{
  [UsedImplicitly]
  public GameObject DialogPrefab;

  [UsedImplicitly]
  public WorldObjectProxy WorldObjectProxy;

  [UsedImplicitly]
  public MouseoverWO MouseoverWO;

  [UsedImplicitly]
  public Transform DialogNode;

  GameObject _dialogGO;

  [UsedImplicitly]
  void Reset()
  {
    WorldObjectProxy = GetComponent<WorldObjectProxy>();
    MouseoverWO = GetComponent<MouseoverWO>();
    DialogNode = transform.FindChild("DialogNode");
  }

  [UsedImplicitly]
  void Update()
  {
    // Without a prefab there is nothing to spawn, so the monitor switches itself off for good.
    if (DialogPrefab == null)
    {
      enabled = false;
      return;
    }

    // Falls back to this object's own transform when no DialogNode child was found.
    if (DialogNode == null)
      DialogNode = transform;

    var wo = WorldObjectProxy.WorldObject;
    if (wo == null)
      return;

    wo.OnDialogInfoEvent += OnDialogEvent;
    OnDialogEvent(wo.UseDialogInfo, wo.DialogInfo, DialogEventType.Changed);
    enabled = false;
  }

  void SetEnabledState(bool isEnabled, DialogInfo dialogInfo)
  {
    if ((dialogInfo == null) || !isEnabled || (dialogInfo.Messages.Count == 0))
    {
      if (_dialogGO != null)
      {
        Destroy(_dialogGO);
        _dialogGO = null;
      }
    }
    else
    {
      // Only one instance exists at a time; later enabling events keep the current one. A new
      // instance receives this monitor's proxy and mouseover.
      if (_dialogGO == null)
      {
        _dialogGO = Instantiate(DialogPrefab) as GameObject;
        if (_dialogGO != null)
        {
          _dialogGO.transform.parent = DialogNode;
          _dialogGO.transform.localPosition = Vector3.zero;

          var worldObjDialog = _dialogGO.GetComponent<WORenderDialog>();
          if (worldObjDialog != null)
            worldObjDialog.SetFromMonitor(WorldObjectProxy, MouseoverWO);
        }
      }
    }
  }

  public void OnDialogEvent(bool isEnabled, DialogInfo dialogInfo, DialogEventType eventType)
  {
    switch (eventType)
    {
      case DialogEventType.Changed:
      {
        SetEnabledState(isEnabled, dialogInfo);
      }
        break;
    }
  }
}
