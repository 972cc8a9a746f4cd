/*
 * Turns a clicked ingredient's output package into a good description and passes it to the click
 * callback. The prince-specific description is used when the game instance, good manager and
 * prince are available; otherwise the package default is used.
 */
using UnityEngine;
using LanleVo.Simulation;

public class CourtIngredientClicker : MonoBehaviour
{
	public GoodDescPackage OutputGoodPackage;
	public OnCrafterSelected OnClickCallback;

	public void OnClick() {
		if (OnClickCallback != null) {
			GoodDesc goodDesc = OutputGoodPackage.GetDefaultGoodDesc();

			if (Globals.GameInstance != null) {
				GoodDescMgr goodDescMgr = Globals.GameInstance.Game.Config.GoodDescMgr;
				PrinceDescription prince = Globals.GameInstance.PrinceDescription;
				if (goodDescMgr != null && prince != null) {
					goodDesc = OutputGoodPackage.GetGoodDesc(goodDescMgr, prince);
				}
			}

			OnClickCallback (goodDesc);
		}
	}
}
