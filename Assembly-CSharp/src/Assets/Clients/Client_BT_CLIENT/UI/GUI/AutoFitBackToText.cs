using JetBrains.Annotations;
using UnityEngine;

// Sizes a back sprite to the text it holds: the text's size plus the padding at its bottom right.
public class AutoFitBackToText : MonoBehaviour
{
	[UsedImplicitly]
	public SpriteText Text;
	[UsedImplicitly]
	public BTButton Back;
	[UsedImplicitly]
	public Vector2 PaddingBottomRight;

	public void AdjustBack()
	{
		Vector2 textSize = this.Text.PixelSize;
		this.Back.SetSizeOnScreen( (int)( textSize.x + this.PaddingBottomRight.x ), (int)( textSize.y + this.PaddingBottomRight.y ) );
		this.Back.Start();
	}
}
