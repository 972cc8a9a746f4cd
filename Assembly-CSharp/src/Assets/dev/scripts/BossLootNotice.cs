/*
 * Shows the reward popup for a defeated mini boss, with up to three slots for gold and loot from a
 * PlayerEventMiniBossLootDropped. SetupLoot stores the event first. OnShow then trims the loot,
 * centres the slots on the middle one, fills each slot with an icon from the WOPrefabContainer and
 * starts the panel transition. Icons made for the slots are destroyed in OnHide. The event is
 * acknowledged on the done button, or at once when the boss is missing or is a main boss.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using JetBrains.Annotations;
using LanleVo.Simulation;
using UnityEngine;

public class BossLootNotice : WindowWithOverlay {
    [UsedImplicitly]
    public UIPanel UIPanel;

    [UsedImplicitly]
    public SpriteText MajorTitle;

    [UsedImplicitly]
    public SpriteText MinorTitle;

    [UsedImplicitly]
    public GameObject RewardSlot0;

    [UsedImplicitly]
    public GameObject RewardSlot1;

    [UsedImplicitly]
    public GameObject RewardSlot2;

    [UsedImplicitly]
    public PackedSprite ContainerSprite0;

    [UsedImplicitly]
    public PackedSprite ContainerSprite1;

    [UsedImplicitly]
    public PackedSprite ContainerSprite2;

    [UsedImplicitly]
    public SpriteText SlotTitle0;

    [UsedImplicitly]
    public SpriteText SlotTitle1;

    [UsedImplicitly]
    public SpriteText SlotTitle2;

    /// <summary>
    /// Icons instantiated for the current showing; OnHide destroys them and clears the list.
    /// </summary>
    private readonly List<GameObject> _slotSprites = new List<GameObject>(3);
    /// <summary>
    /// Horizontal distance between two neighbouring slots in the prefab, used to spread the slots
    /// evenly.
    /// </summary>
    private int _slotSpacing;
    private Vector3 _slotAnchorPos = Vector3.zero;

    private PlayerEventMiniBossLootDropped _playerEvent;

    [UsedImplicitly]
    private void Awake() {
        // Spacing is measured from slot 0 to slot 1, and the middle slot's position is the anchor,
        // so the layout in OnShow centres on slot 1's design position.
        _slotSpacing = (int)Mathf.Abs(RewardSlot0.transform.localPosition.x - RewardSlot1.transform.localPosition.x);
        _slotAnchorPos = RewardSlot1.transform.localPosition;
    }

    public void SetupLoot(Game game, PlayerEventMiniBossLootDropped playerEvent) {
        // OnShow asserts that this event is set, so SetupLoot has to run before the window is
        // shown.
        _playerEvent = playerEvent;

        BossDesc boss = game.Config.BossDescMgr.LookupBossDesc(_playerEvent.BossKey);
        if(boss == null || boss.IsMainBoss) {
            // Always ack the player event, since the death of this mini boss was already broadcast by the server
            Globals.GameInstance.PlayerActionQueueMgr
                .AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer,
                    _playerEvent));
            
            Release();
            return;
        }
    }

    [UsedImplicitly]
    public void OnDoneButtonClicked() {
        Release();

        // Acknowledge this broadcast event as processed
        Globals.GameInstance.PlayerActionQueueMgr
               .AddLocalPlayerAction(new PlayerActionPlayerEventProcessed(Globals.GameInstance.LocalPlayer,
                                                                          _playerEvent));
    }

    public override void OnShow() {
        Assert.Test(_playerEvent != null);

        if (GameInstance == null) {
            Log.LogWarning(LogCategory.GroupGoals, "OnShow called for GoalRewardNotice but no GameInstance.");
            Release();
            return;
        }

        Game game = GameInstance.Game;
        if (game == null) {
            Log.LogWarning(LogCategory.GroupGoals, "OnShow called for GoalRewardNotice but no Game in GameInstance.");
            Release();
            return;
        }

        GameObject woPrefabContainerObj = GameObject.FindGameObjectWithTag("WOPrefabContainer");
        Assert.Test(woPrefabContainerObj != null);
        WOPrefabContainer woPrefabContainer = woPrefabContainerObj.GetComponent<WOPrefabContainer>();
        Assert.Test(woPrefabContainer != null);

        BossDesc boss = game.Config.BossDescMgr.LookupBossDesc(_playerEvent.BossKey);
        Assert.Test(boss != null, "boss != null");

        // Cut some loot
        int maxLootSlots = _playerEvent.Gold > 0 ? 2 : 3;
        // Gold takes a slot of its own, so two items are kept when gold is present and three
        // otherwise. The event's own Loot list is shortened. Example: Gold 50 with four items
        // keeps items 0 and 1, giving rewardCount 3.
        if (_playerEvent.Loot.Count > maxLootSlots) {
            _playerEvent.Loot.RemoveRange(maxLootSlots, _playerEvent.Loot.Count - maxLootSlots);
        }

        int rewardCount = _playerEvent.Loot.Count;
        if (_playerEvent.Gold > 0) {
            rewardCount++;
        }

        if (rewardCount == 0) {
            Release();
            return;
        }

        // Slots are centred on the anchor. With a spacing of 200, one reward sits at the anchor,
        // two sit at -100 and +100 in x, and three sit at -200, 0 and +200.
        if (rewardCount == 1) {
            RewardSlot0.transform.localPosition = _slotAnchorPos;
        }
        else if (rewardCount == 2) {
            RewardSlot0.transform.localPosition = _slotAnchorPos - new Vector3(_slotSpacing / 2f, 0f, 0f);
            RewardSlot1.transform.localPosition = _slotAnchorPos + new Vector3(_slotSpacing / 2f, 0f, 0f);
        }
        else {
            RewardSlot0.transform.localPosition = _slotAnchorPos - new Vector3(_slotSpacing, 0f, 0f);
            RewardSlot1.transform.localPosition = _slotAnchorPos;
            RewardSlot2.transform.localPosition = _slotAnchorPos + new Vector3(_slotSpacing, 0f, 0f);
        }

        // Gold fills slot 0 when present. Otherwise slot 0 takes the first item and the index
        // advances, so slots 1 and 2 take the following items. An index past the end passes an
        // empty key, which hides that slot.
        int itemSetupIndex = 0;
        if (_playerEvent.Gold > 0) {
            SetupGoldRewardSlot(game, woPrefabContainer, _playerEvent.Gold, RewardSlot0, ContainerSprite0, SlotTitle0);
        } else {
            SetupRewardSlot(game, woPrefabContainer, _playerEvent.Loot.Count > itemSetupIndex ? _playerEvent.Loot[itemSetupIndex] : string.Empty, RewardSlot0, ContainerSprite0,
                            SlotTitle0);
            itemSetupIndex++;
        }
            
        SetupRewardSlot(game, woPrefabContainer, _playerEvent.Loot.Count > itemSetupIndex ? _playerEvent.Loot[itemSetupIndex] : string.Empty, RewardSlot1, ContainerSprite1, SlotTitle1);
        itemSetupIndex++;
        SetupRewardSlot(game, woPrefabContainer, _playerEvent.Loot.Count > itemSetupIndex ? _playerEvent.Loot[itemSetupIndex] : string.Empty, RewardSlot2, ContainerSprite2, SlotTitle2);

        UIPanel.StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
    }

    /// <summary>
    /// Destroys every icon added by the slot setup methods, so none survive into the next showing.
    /// </summary>
    public override void OnHide() {
        foreach (GameObject sprite in _slotSprites) {
            Destroy(sprite.gameObject);
        }
        _slotSprites.Clear();
    }

    private void SetupRewardSlot(Game game, WOPrefabContainer woPrefabContainer, string woKey, GameObject rewardSlot, PackedSprite containerSprite, SpriteText slotTitle) {
        // An empty key marks an unused slot and hides it.
        if (String.IsNullOrEmpty(woKey)) {
            rewardSlot.SetActive(false);
            return;
        }
        
        // Keys starting with wo_totem_ get the square frame and the large icon; others get the
        // circle frame and the normal icon. The frame animation is paused right after it is
        // chosen.
        containerSprite.PlayAnim(woKey.StartsWith("wo_totem_") ? "square" : "circle");
        containerSprite.PauseAnim();

        WODesc woDesc = game.Config.WODescMgr.GetWODesc(woKey);
        // When the key has no description, the slot is still shown, with its title and icon left
        // unset.
        if (woDesc != null) {
            slotTitle.Text = woDesc.DisplayName.ToLower();

            GameObject icon = woPrefabContainer.GetWOIconGameObject(woDesc,
                                                                    woKey.StartsWith("wo_totem_")
                                                                        ? WOPrefabIconStyle.Large
                                                                        : WOPrefabIconStyle.Normal);
            icon.transform.parent = containerSprite.transform;
            icon.transform.localPosition = Vector3.zero;

            _slotSprites.Add(icon);
        }

        rewardSlot.SetActive(true);
    }

    private void SetupGoldRewardSlot(Game game, WOPrefabContainer woPrefabContainer, int goldAmt, GameObject rewardSlot, PackedSprite containerSprite, SpriteText slotTitle) {
        // A zero amount hides the slot; OnShow calls this only with a positive amount.
        if (goldAmt == 0) {
            rewardSlot.SetActive(false);
            return;
        }
        
        containerSprite.PlayAnim("square");
        containerSprite.PauseAnim();

        // The gold icon comes from the wo_totem_smelting description, shown large in the square
        // frame.
        WODesc woDesc = game.Config.WODescMgr.GetWODesc("wo_totem_smelting");
        if (woDesc != null) {
            // Invariant culture keeps locale separators out of the number: 1500 gives "1500 Gold".
            slotTitle.Text = $"{goldAmt.ToString(CultureInfo.InvariantCulture)} Gold";

            GameObject icon = woPrefabContainer.GetWOIconGameObject(woDesc,
                                                                    WOPrefabIconStyle.Large);
            icon.transform.parent = containerSprite.transform;
            icon.transform.localPosition = Vector3.zero;

            _slotSprites.Add(icon);
        }

        rewardSlot.SetActive(true);
    }
}
