/*
 * Shows the pickup button hint until a new pickup happens or the "pickup0" resource button is
 * selected. A pickup time later than the last one seen counts as a satisfied reset and updates
 * that time. Selecting the button only suppresses the hint, without a reset.
 */
using LanleVo.Simulation;
using UnityEngine;

public class HintEventGeneralPickup : HintEvent
{
	public sealed override string Key
	{
		get { return "GeneralPickup"; }
	}

	private float _lastTimeChecked;

	public HintEventGeneralPickup(HintDescMgr hintDescMgr) : base(hintDescMgr)
	{
	}

	protected override bool CheckValid(GameInstance gameInstance, GameUI gameUI)
	{
		var pickupTime = gameInstance.GameInputMgr.LastPickupTime;

		if (pickupTime > _lastTimeChecked || gameUI.GetSelectedResourceButton() == "pickup0")
		{
			if (pickupTime > _lastTimeChecked)
			{
				Reset(ResetType.Satisfied);
			}

			_lastTimeChecked = pickupTime;
			return false;
		}

		return true;
	}

	public override GameObject GetAnchorObject(GameInstance gameInstance, GameUI gameUI)
	{
		return gameUI.GetUIGameObject(GameUI.GameUIType.PickupButton);
	}
}
