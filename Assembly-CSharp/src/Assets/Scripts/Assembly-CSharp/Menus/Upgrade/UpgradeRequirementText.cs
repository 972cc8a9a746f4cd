/*
 * Shows owned over required counts, e.g. Set(3, 5) gives "3" in the failure colour and " / 5" in
 * the success colour; the owned count turns successful once it reaches the requirement.
 */
using System.Globalization;
using UnityEngine;

public class UpgradeRequirementText : MonoBehaviour
{
	public SpriteText OwnedLabel;

	public SpriteText RequiredLabel;

	public void Set(int numOwned, int numRequired)
	{
		bool flag = numOwned < numRequired;
		OwnedLabel.Color = ((!flag) ? CourtUtil.SuccessColor : CourtUtil.FailureColor);
		RequiredLabel.Color = CourtUtil.SuccessColor;
		OwnedLabel.Text = numOwned.ToString(CultureInfo.InvariantCulture);
		RequiredLabel.Text = string.Format(" / {0}", numRequired.ToString(CultureInfo.InvariantCulture));
	}
}
