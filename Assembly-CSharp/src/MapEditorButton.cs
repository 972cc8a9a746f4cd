/*
 * Binds a world object description to an editor button and parents a 48x48 large icon for it under
 * the button; a null Desc marks the button as a free slot.
 */
using LanleVo.Simulation;
using UnityEngine;

public class MapEditorButton : MonoBehaviour
{
    public string Key;
    public WODesc Desc { get; private set; }

    public void SetWODesc(WODesc woDesc, WOPrefabContainer prefabContainer)
    {
        Desc = woDesc;
        Key = Desc.Key;

        GameObject woGameObject = prefabContainer.GetWOIconGameObject(Desc, WOPrefabIconStyle.Large, 48, 48, false);
        // An icon whose name starts with "invalid" is destroyed and Desc is cleared, so the button
        // stays free; Key still holds the description's key.
        if (woGameObject.name.StartsWith("invalid"))
        {
            Desc = null;
            Destroy(woGameObject);
            return;
        }
        // Any component on the icon may handle SetupForEditorIcon; none is required.
        woGameObject.BroadcastMessage("SetupForEditorIcon", SendMessageOptions.DontRequireReceiver);
        woGameObject.transform.parent = transform;
        woGameObject.transform.localPosition = new Vector3(0, 0, -1);
    }
}
