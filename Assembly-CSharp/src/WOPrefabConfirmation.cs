/*
 * Shows a confirmation object over a world object until the simulation gives that object a real
 * ID. Update hides the confirmation for a missing or ghost object and shows it while ObjectID is
 * -1. Once a real ID appears, Update hides it and disables the component. A click flushes the
 * pending player action only while the component is still enabled.
 */
using JetBrains.Annotations;
using UnityEngine;

public class WOPrefabConfirmation : MonoBehaviour
{
    [UsedImplicitly] public GameObject ConfirmationGO;
    [UsedImplicitly] public WorldObjectProxy WorldObjectProxy;

    [UsedImplicitly]
    void Awake()
    {
        Assert.Test(WorldObjectProxy != null);
        ConfirmationGO.SetActive(false);
    }

    void UpdateInternally()
    {
        if (WorldObjectProxy.WorldObject == null || WorldObjectProxy.WorldObject.IsGhost)
        {
            ConfirmationGO.SetActive(false);
            return;
        }

        if (WorldObjectProxy.WorldObject.ObjectID != -1)
        {
            ConfirmationGO.SetActive(false);
            enabled = false;
        }
        else
        {
            ConfirmationGO.SetActive(true);
        }
    }

    [UsedImplicitly]
    void Update()
    {
        UpdateInternally();
    }

    public void OnClicked()
    {
        if (!enabled) return;
        if (Globals.GameInstance == null) return;
        Globals.GameInstance.PlayerActionQueueMgr.FlushPendingAction();
    }
}
