/*
 * Component that holds references to the prefab container, game instance and prefab manager; its
 * Start is empty.
 */
using JetBrains.Annotations;
using UnityEngine;

public class WOPrefabAudioMgr : MonoBehaviour
{
    public WOPrefabContainer WOPrefabContainer;
    public GameInstance GameInstance;
    public WOPrefabMgr PrefabMgr;

    [UsedImplicitly]
    private void Start()
    {
    }
}
