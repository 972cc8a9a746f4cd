/*
 * Chat list row holding the sender name label, the message text, a location button and the chat's
 * world location.
 */
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class ChatItem : MonoBehaviour {
    [UsedImplicitly]
    public SpriteText Name;

    [UsedImplicitly]
    public SpriteText Text;

    [UsedImplicitly]
    public UIButton LocationButton;

    public WorldLoc Loc { get; private set; }

    public void SetLoc(WorldLoc loc) {
        Loc = loc;
    }
}
