/*
 * Shows a world object's dialog messages in a panel and cycles through them. OnDialogEvent
 * receives the object's dialog events, and Update subscribes it once both the object and DialogGO
 * exist. Events arriving before Start are queued in _actionsOnUpdate and replayed in order by
 * Start or by the next event. SetEnabledState switches the component off when dialog is disabled
 * or empty. Update picks visibility by DialogInfoType: on mouseover, on demand after a Triggered
 * event, or otherwise always. It brings the first message in, and after MessageTiming seconds
 * dismisses the panel and shows the next message when the transition ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class WORenderDialog : MonoBehaviour, GameTextParser
{
  [UsedImplicitly]
  public WorldObjectProxy WorldObjectProxy;

  [UsedImplicitly]
  public MouseoverWO Mouseover;

  [UsedImplicitly]
  public SpriteText DialogText;

  [UsedImplicitly]
  public AutoFitBackToText AutoFitBackToText;

  [UsedImplicitly]
  public UIPanel DialogPanel;

  [UsedImplicitly]
  public GameObject DialogGO;

  [UsedImplicitly]
  public float MessageTiming = 5.0f;

  [UsedImplicitly]
  public GameObject AlertNode;

  float _messageStartTime;
  int _lastEditMarker;
  /// <summary>
  /// Starts at -1 so the first increment selects message 0.
  /// </summary>
  int _currMessageIndex = -1;

  // If events come too quickly, the gameobject comes back as being unavailable,
  // since the Update() needs to be called before it can process.  Therefore,
  // we queue up the actions and fire them once the Start() function is called.
  readonly List<Action> _actionsOnUpdate = new List<Action>();
  bool _readyForCallbacks;

  bool _triggerCallbackSet;
  bool _triggered;

  bool _showing;

  public void SetFromMonitor(WorldObjectProxy woProxy, MouseoverWO mouseover)
  {
    WorldObjectProxy = woProxy;
    Mouseover = mouseover;
  }

  [UsedImplicitly]
  void Reset()
  {
    WorldObjectProxy = GetComponent<WorldObjectProxy>();
  }

  /// <summary>
  /// Returns null, with a null caption, for every input.
  /// </summary>
  public string ParseText(string orig, string key, Game game, out string caption)
  {
    caption = null;
    return null;
  }

  [UsedImplicitly]
  public void Start()
  {
    _readyForCallbacks = true;

    var pending = _actionsOnUpdate.ToArray();
    _actionsOnUpdate.Clear();

    foreach (var action in pending)
      action();
  }

  void SetEnabledState(bool isEnabled, DialogInfo dialogInfo)
  {
    if ((dialogInfo == null) || !isEnabled || (dialogInfo.Messages.Count == 0))
    {
      // On failure, the details callback reports the object's key, falling back to placeholder
      // text when the proxy or the object is null.
      Assert.Test(AlertNode != null, "AlertNode != null", false, (details, dumpList) =>
                                                                 {
                                                                   details["Key"] = WorldObjectProxy == null ? "<null WorldObjectProxy>" :
                                                                                    WorldObjectProxy.WorldObject == null ? "<null WorldObject>" :
                                                                                    WorldObjectProxy.WorldObject.WODesc.Key;
                                                                 } );

      if (AlertNode != null)
        AlertNode.SetActive(false);

      // A disabled component gets no Update calls, so only a Changed event through OnDialogEvent
      // can switch it back on.
      enabled = false;
    }
    else
    {
      enabled = true;
    }
  }

  public void OnDialogEvent(bool isEnabled, DialogInfo dialogInfo, DialogEventType eventType)
  {
    if (!_readyForCallbacks)
    {
      _actionsOnUpdate.Add(() => OnDialogEvent(isEnabled, dialogInfo, eventType));
      return;
    }

    // Anything still queued is run before this event so events apply in arrival order.
    var queued = _actionsOnUpdate.ToArray();
    _actionsOnUpdate.Clear();

    foreach (var action in queued)
      action();

    switch (eventType)
    {
      case DialogEventType.Triggered:
      {
        // Triggered matters only for ShowOnDemand dialogs. It sets _triggered, which Update reads
        // as the show flag and clears after one MessageTiming.
        if (dialogInfo.DialogInfoType == DialogInfoType.ShowOnDemand)
        {
          _triggered = true;
        }
      }
        break;

      case DialogEventType.Changed:
      {
        SetEnabledState(isEnabled, dialogInfo);
      }
        break;
    }
  }

  public void SetupForEditorIcon()
  {
    // With DialogGO null, Update returns early and never subscribes to dialog events.
    DestroyImmediate(DialogGO);
    DialogGO = null;
  }

  [UsedImplicitly]
  void OnDestroy()
  {
    _actionsOnUpdate.Clear();

    var obj = WorldObjectProxy.WorldObject;
    if (obj != null)
    {
      // Unsubscribes only if Update subscribed, matching its single +=.
      if (_triggerCallbackSet)
      {
        obj.OnDialogInfoEvent -= OnDialogEvent;
      }
    }
  }

  [UsedImplicitly]
  void Update()
  {
    var wo = WorldObjectProxy.WorldObject;
    if (wo == null)
      return;

    if (DialogGO == null)
      return;

    if (!_triggerCallbackSet)
    {
      wo.OnDialogInfoEvent += OnDialogEvent;
      _triggerCallbackSet = true;
    }

    var dialogInfo = wo.DialogInfo;
    SetEnabledState(wo.UseDialogInfo, dialogInfo);

    if (!enabled)
      return;

    var showDialog = true;

    if (dialogInfo.DialogInfoType == DialogInfoType.ShowOnMouseover)
    {
      showDialog = (Mouseover != null) && Mouseover.IsActive;
    }
    else if (dialogInfo.DialogInfoType == DialogInfoType.ShowOnDemand)
    {
      showDialog = _triggered;
    }

    // Until the intro completes, everything stays hidden and _showing is reset, so the first
    // message is shown fresh afterward.
    if ((Globals.GameInstance != null) &&
        !Globals.GameInstance.IntroCompleted)
    {
      DialogPanel.Dismiss();
      AlertNode.SetActive(false);
      _showing = false;
      return;
    }

    if (dialogInfo.Messages.Count == 0)
    {
      AlertNode.SetActive(false);
      return;
    }

    // While hidden, the start time keeps resetting, so the timer only starts counting once the
    // dialog is visible.
    if (!showDialog)
    {
      DialogPanel.Dismiss();
      _messageStartTime = Time.time;
      AlertNode.animation.Stop();
      AlertNode.SetActive(false);
      _showing = false;
      return;
    }

    AlertNode.animation.Stop();
    AlertNode.SetActive(false);

    var terrainObject = wo as TerrainObject;
    
    // The first visible frame advances the index with wraparound. For example, with 3 messages,
    // index 2 becomes 3 and wraps to 0.
    if (!_showing)
    {
      _showing = true;
      ++_currMessageIndex;
      if (dialogInfo.Messages.Count == _currMessageIndex)
        _currMessageIndex = 0;

      DialogText.Text = dialogInfo.Messages[_currMessageIndex];
      AutoFitBackToText.AdjustBack();

      DialogPanel.BringIn();

      if (terrainObject != null)
        _lastEditMarker = terrainObject.EditMarker;
      _messageStartTime = Time.time;
      return;
    }

    if (Time.time < _messageStartTime + MessageTiming)
      return;

    // On-demand dialogs show one message per trigger; clearing _triggered hides the panel on the
    // next frame.
    if (dialogInfo.DialogInfoType == DialogInfoType.ShowOnDemand)
    {
      _triggered = false;
      return;
    }

    if (terrainObject != null)
    {
      // For terrain objects with at most one message and no edit since it was last shown, the
      // current message simply stays up.
      if ((terrainObject.EditMarker == _lastEditMarker) & (_currMessageIndex >= 0) && (dialogInfo.Messages.Count <= 1))
        return;

      _lastEditMarker = terrainObject.EditMarker;
    }


    _messageStartTime = Time.time;
    ++_currMessageIndex;
    if (_currMessageIndex == dialogInfo.Messages.Count)
      _currMessageIndex = 0;

    // The end of transition 2 is hooked before Dismiss. The delegate swaps in the next message and
    // brings the panel back, rechecking count and index in case the message list changed
    // meanwhile.
    var t = DialogPanel.GetTransition( 2 );

    DialogPanel.Dismiss();
    t.AddTransitionEndDelegate((trans) =>
                                 {
                                   if (dialogInfo.Messages.Count == 0)
                                   {
                                     DialogGO.SetActive(false);
                                   }
                                   else
                                   {
                                     if (_currMessageIndex >= dialogInfo.Messages.Count)
                                       _currMessageIndex = 0;
                                     if (_currMessageIndex != -1)
                                     {
                                       DialogText.Text = dialogInfo.Messages[_currMessageIndex];
                                       AutoFitBackToText.AdjustBack();
                                       DialogPanel.BringIn();
                                     }
                                   }
                                 } );
  }
}
