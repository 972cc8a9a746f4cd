/*
 * Lazily creates one display object from a prefab, parents it under the manager and gives every
 * child that uses a camera the manager's render camera. The instance is cached, so later calls
 * return the same object.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

[Serializable]
public class MouseoverDisplayEntry
{
    [UsedImplicitly]
    public string Key;
    [UsedImplicitly]
    public GameObject Prefab;

    private GameObject _instance;

    public GameObject GetInstance(MouseoverMgr mouseoverMgr, Camera renderCamera)
    {
        // Only the first call with a prefab instantiates; a null prefab makes every call return
        // null.
        if (_instance == null && Prefab != null)
        {
            _instance = UnityEngine.Object.Instantiate(Prefab) as GameObject;
            if (_instance != null)
            {
                _instance.transform.parent = mouseoverMgr.transform;

                // Make sure all cameras are assigned correctly
                var comps = new List<Component>();
                HelperFunctions.GetComponentsInChildrenRecurse<IUseCamera>(_instance, true, comps);
                foreach (Component goc in comps)
                {
                    var comp = goc as IUseCamera;
                    if (comp == null) continue;
                    // Both the RenderCamera property and SetCamera are set, so components that
                    // read either one get the same camera.
                    comp.RenderCamera = renderCamera;
                    comp.SetCamera(renderCamera);
                }
            }
        }
        return _instance;
    }
}
