/*
 * Shows a goal's idle animation paused at frame 0 when prevGain is set, and otherwise playing from
 * a random frame.
 */
using UnityEngine;

public class WORenderGoal : MonoBehaviour
{
	public PackedSprite Main;

	public void SetGoal(GameDescription.Goal goal, bool prevGain)
	{
		if(prevGain)
		{
			Main.PlayAnim("idle", 0);
			Main.PauseAnim();
		}
		else
		{
			Main.PlayAnim("idle", Random.Range(0, Main.animations[0].GetFrameCount()));
		}
	}
}
