/*
 * Creates and destroys the scene objects that stand for simulation world objects.
 * SetupGameInstance finds the prefab container and WORoot, then subscribes to world-object add and
 * remove events and to creep updates. Each added object gets a prefab instance under WORoot,
 * linked to it through its WorldObjectProxy. Creep updates and terrain state changes only set a
 * flag, and Update turns that flag into at most one OnHarvestDescModified broadcast per frame
 * across WORoot.
 */
using UnityEngine;
using JetBrains.Annotations;
using LanleVo.Simulation;

public class WOPrefabMgr : MonoBehaviour
{
    [UsedImplicitly] public WOPrefabContainer WOPrefabContainer;
    [UsedImplicitly] public GameInstance GameInstance;

    private GameObject _woRoot;

    private bool _modifierAddedOrRemoved;

    [UsedImplicitly] private void Update()
    {
        if (!_modifierAddedOrRemoved) return;

        _woRoot.BroadcastMessage("OnHarvestDescModified", SendMessageOptions.DontRequireReceiver);
        _modifierAddedOrRemoved = false;
    }

    public void SetupGameInstance()
    {
        WOPrefabContainer = (WOPrefabContainer) GameObject.FindGameObjectWithTag("WOPrefabContainer").GetComponent(typeof(WOPrefabContainer));

        GameInstance.Game.WorldObjectsMgr.AddWorldObjectAddedHandler(OnWorldObjectAdded);
        GameInstance.Game.WorldObjectsMgr.AddWorldObjectRemovedHandler(OnWorldObjectRemoved);
        GameInstance.Game.World.CreepGrid.AddOnCreepUpdatedHandler(OnCreepUpdated);

        _woRoot = GameObject.Find("GameInstance/WORoot") as GameObject;
        Assert.Test(_woRoot != null);
    }

    private void OnCreepUpdated()
    {
        _modifierAddedOrRemoved = true;
    }

    private void OnStateChanged(World world)
    {
        _modifierAddedOrRemoved = true;
    }

    private void OnWorldObjectAdded(WorldObject wo)
    {
        WODesc woDesc = wo.WODesc;

        GameObject go = WOPrefabContainer.GetWOGameObject(woDesc, wo.IsTutorialObject);
        go.name = woDesc.Key;

        Assert.Test(_woRoot != null);
        go.transform.parent = _woRoot.transform;

        // Hook it up to the WO
        WorldObjectProxy mo = (WorldObjectProxy)go.GetComponent(typeof(WorldObjectProxy));
        Assert.Test(mo != null);
        mo.SetupWorldObject(GameInstance, wo);

        // Each terrain object subscribes here and unsubscribes in OnWorldObjectRemoved, which
        // keeps the handler registrations balanced.
        if (wo is TerrainObject)
            (wo as TerrainObject).AddActiveStateChangeHandler(OnStateChanged);

        // The world object keeps the link to its GameObject; OnWorldObjectRemoved uses it to find
        // what to destroy.
        wo.SetGameObject(go);
    }

    private void OnWorldObjectRemoved(WorldObject wo)
    {
        // If no prefab for this WO, it is an ignore type (can happen with ImpassableObjects, or Enemy WOs that are instantly converted to EnemyHordes)
        if (wo.GameObject == null) return;

        if (wo is GoodContainer)
            (wo as GoodContainer).ClearGoods();

        if (wo is TerrainObject)
            (wo as TerrainObject).RemoveActiveStateChangeHandler(OnStateChanged);

        // Goods are cleared and the handler is detached before the object is destroyed and the
        // link is cleared.
        Destroy(wo.GameObject);
        wo.ClearGameObject();
    }
}
