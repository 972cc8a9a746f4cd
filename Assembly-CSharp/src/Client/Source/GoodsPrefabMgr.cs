/*
 * Keeps a scene object for each simulated good. When the goods manager reports a new good, it
 * takes an instance from the prefab container by the good's description key, parents it at the
 * creator's origin, binds its GoodProxy and stores it on the good. On removal it unbinds both
 * sides and returns the instance to the container. Start must run before any goods events, because
 * it finds the container and registers both handlers.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;
using Object = UnityEngine.Object;

public class GoodsPrefabMgr : MonoBehaviour
{
    [UsedImplicitly]
    public GameInstance GameInstance;

    private GoodsPrefabContainer _goodsPrefabContainer;

    [UsedImplicitly]
    private void Start()
    {
        _goodsPrefabContainer = GameObject.FindGameObjectWithTag("GoodsPrefabContainer").GetComponent<GoodsPrefabContainer>();
        GameInstance.Game.GoodsMgr.AddGoodAddedHandler(OnGoodAdded);
        GameInstance.Game.GoodsMgr.AddGoodRemovedHandler(OnGoodRemoved);
    }

    private void OnGoodAdded(Good good)
    {
        Assert.Test(good != null);

        string prefabId = good.GoodDesc.Key;

        //Load up product
        var goodGo = _goodsPrefabContainer.GetGameObject(prefabId, false);
        goodGo.name = prefabId;

        var goodTransform = goodGo.transform;
        goodTransform.parent = good.Creator.GameObject.transform;

        goodTransform.localPosition = Vector3.zero;

        var goodProxy = goodGo.GetComponent<GoodProxy>();
        Assert.Test(goodProxy != null);
        goodProxy.SetupGood(GameInstance, good);

        good.SetGameObject(goodGo);
    }

    private void OnGoodRemoved(Good good)
    {
        // A good with no object attached has nothing to unbind or recycle, so it is skipped.
        if (good.GameObject == null)
        {
            return;
        }
        
        var goodProxy = good.GameObject.GetComponent<GoodProxy>();
        Assert.Test(goodProxy != null);
        good.ClearGameObject();
        goodProxy.ClearGood();
        _goodsPrefabContainer.RecycleGameObject(goodProxy.gameObject);
    }
}
