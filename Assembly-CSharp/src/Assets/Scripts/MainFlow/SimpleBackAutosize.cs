/*
 * Resizes a background button sprite to fit a stack of sprite texts whose contents change at run
 * time. DoPrep records a baseline once: the texts sorted top to bottom, their positions, sizes and
 * vertical gaps, and the sprite's size. It then hides everything until SetReady shows it again.
 * Each Update after that compares every text with its last seen value. On any change, DoLayout
 * restacks the texts from the stored top and grows the sprite by the change in size. The baseline
 * lists are filled in sorted order and indexed in step with SpriteTexts, so that list must keep
 * its order and length after DoPrep.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class SimpleBackAutosize : MonoBehaviour
{
	[UsedImplicitly] public BTButton BackSprite;
	[UsedImplicitly] public List<SpriteText> SpriteTexts = new List<SpriteText>();
	[UsedImplicitly] public AnchorType AnchorType;
	/// <summary>
	/// Baseline gap after each text: the next text's top minus this text's bottom. The last entry
	/// is 0.
	/// </summary>
	private readonly List<float> _origSpacings = new List<float>();
	private readonly List<Vector3> _origTextPositions = new List<Vector3>();
	private readonly List<Vector2> _origDimensions = new List<Vector2>();
	/// <summary>
	/// Text seen at the previous Update for each index. It starts as string.Empty, so any text that
	/// differs from it triggers the first layout.
	/// </summary>
	private readonly List<string> _lastTexts = new List<string>();
	private Vector2 _origBackSpriteDimensions;
	private float _origTextStartY;
	private bool _hasPrepped;

	[UsedImplicitly]
	private void Start()
	{
	}

	public void DoPrep()
	{
		// The guard stops repeated calls from appending a second set of baseline values, which
		// would put the lists out of step.
		if (_hasPrepped)
			return;

		_hasPrepped = true;

		// Start runs on the sprite and on every text before their PixelSize values are captured as
		// the baseline.
		BackSprite.Start();
		foreach (SpriteText spriteText in SpriteTexts)
		{
			spriteText.Start();
		}

		StoreOrigSettings();
		BackSprite.Hide(true);
		foreach (SpriteText spriteText in SpriteTexts)
		{
			spriteText.Hide(true);
		}
	}

	/// <summary>
	/// Shows the sprite and texts that DoPrep hid.
	/// </summary>
	public void SetReady(Vector3 screenOffset)
	{
		BackSprite.Hide(false);
		foreach (SpriteText spriteText in SpriteTexts)
		{
			spriteText.Hide(false);
		}
	}

	/// <summary>
	/// Width growth of the back sprite in pixels since the baseline, truncated to int. YSDiff below
	/// is the height counterpart.
	/// </summary>
	public int XSDiff => (int)(BackSprite.PixelSize.x - _origBackSpriteDimensions.x);

	public int YSDiff => (int)(BackSprite.PixelSize.y - _origBackSpriteDimensions.y);

	private void StoreOrigSettings()
	{
		_origBackSpriteDimensions = BackSprite.PixelSize;
		if (SpriteTexts.Count > 0)
		{
			// Sort by top to bottom
			SpriteTexts.Sort((st1, st2) =>
			{
				if (st1.transform.localPosition.y > st2.transform.localPosition.y)
					return -1;
				if (st1.transform.localPosition.y < st2.transform.localPosition.y)
					return 1;
				return 0;
			});

			// Store off deltas
			_origTextStartY = SpriteTexts[0].transform.localPosition.y;
			for (int i = 0; i < SpriteTexts.Count - 1; i++)
			{
				// The gap is the next top minus (this top minus this height). For example, top
				// 100, height 20 and next top 70 give -10, so DoLayout's 100 - 20 - 10 puts the
				// next text back at 70.
				_origSpacings.Add((SpriteTexts[i + 1].transform.localPosition.y) - (SpriteTexts[i].transform.localPosition.y - SpriteTexts[i].PixelSize.y));
			}

			// Padding so that every text has a spacing entry and DoLayout can index _origSpacings
			// for the last one.
			_origSpacings.Add(0);

			// Store off positions 
			foreach (SpriteText spriteText in SpriteTexts)
			{
				_origTextPositions.Add(spriteText.transform.localPosition);
				_origDimensions.Add(spriteText.PixelSize);
				_lastTexts.Add(string.Empty);
			}
		}
	}

	private void DoLayout()
	{
		// xDelta starts at 0 and takes the largest per-text width growth, so shrinking texts never
		// narrow the sprite. yDelta sums the height changes and can go negative.
		float xDelta = 0f;
		float yDelta = 0f;

		// Space out y
		float textStartY = _origTextStartY;
		for (int i = 0; i < SpriteTexts.Count; i++)
		{
			SpriteText spriteText = SpriteTexts[i];
			Vector2 pixelSize = spriteText.PixelSize;
			float thisDeltaX = pixelSize.x - _origDimensions[i].x;
			float thisDeltaY = pixelSize.y - _origDimensions[i].y;
			yDelta += thisDeltaY;
			xDelta = Mathf.Max(thisDeltaX, xDelta);
			spriteText.transform.localPosition = new Vector3(spriteText.transform.localPosition.x, Mathf.Round(textStartY), spriteText.transform.localPosition.z);
			// Continuing the example above, if the first text grows to height 30, the next one is
			// placed at 100 - 30 - 10 = 60.
			textStartY += -(spriteText.PixelSize.y) + _origSpacings[i];
		}

		// Restretch stuff
		float yDimension = _origBackSpriteDimensions.y + yDelta;
		float xDimension = _origBackSpriteDimensions.x + xDelta;

		// Make the growth an even number to align to 1/2 pixel
		yDimension += ((int)yDelta) & 0x1;
		// An odd growth gets one extra pixel: an xDelta of 5 widens the sprite by 6, while an even
		// 4 stays 4.
		xDimension += ((int)xDelta) & 0x1;

		// Only TopLeft and TopCenter are laid out; any other anchor throws.
		switch (AnchorType)
		{
			case AnchorType.TopLeft:
				for (int i = 0; i < SpriteTexts.Count; i++)
				{
					SpriteText spriteText = SpriteTexts[i];
					switch (spriteText.Anchor)
					{
						case SpriteText.Anchor_Pos.Upper_Center:
						case SpriteText.Anchor_Pos.Middle_Center:
						case SpriteText.Anchor_Pos.Lower_Center:
							// Centre-anchored texts move right from their original x by half the
							// width growth, rounded; a growth of 6 shifts them by 3 pixels.
							float delta = xDimension - _origBackSpriteDimensions.x;
							float centerAnchorAdjustment = Mathf.Round(delta / 2f);
							spriteText.transform.localPosition = new Vector3(_origTextPositions[i].x + centerAnchorAdjustment, spriteText.transform.localPosition.y, spriteText.transform.localPosition.z);
							break;
						case SpriteText.Anchor_Pos.Upper_Left:
						case SpriteText.Anchor_Pos.Lower_Right:
						default:
							// Under TopLeft, any text anchor other than the three centre positions
							// throws.
							throw new ArgumentOutOfRangeException();
					}
				}
				break;

			case AnchorType.TopCenter:
				// Nothing to do
				break;

			case AnchorType.TopRight:
			case AnchorType.MiddleLeft:
			case AnchorType.MiddleCenter:
			case AnchorType.MiddleRight:
			case AnchorType.BottomLeft:
			case AnchorType.BottomCenter:
			case AnchorType.BottomRight:
			default:
				throw new ArgumentOutOfRangeException();
		}

		// Resize
		BackSprite.SetSizeOnScreen((int)xDimension, (int)yDimension);
		BackSprite.Start();
	}

	[UsedImplicitly]
	public void Update()
	{
		// Nothing happens until DoPrep has filled the baseline lists.
		if (!_hasPrepped)
			return;

		bool bAnyChanged = false;

		// For now, just layout if anything's changed
		for (int i = 0; i < SpriteTexts.Count; i++)
		{
			var spriteText = SpriteTexts[i];
			// Every changed entry is recorded, not just the first, so the next frame compares
			// against all of the current texts.
			if (spriteText.Text != _lastTexts[i])
			{
				bAnyChanged = true;
				_lastTexts[i] = spriteText.Text;
			}
		}

		if (!bAnyChanged)
			return;

		// A change to any single text restacks and resizes the whole group.
		DoLayout();
	}
}
