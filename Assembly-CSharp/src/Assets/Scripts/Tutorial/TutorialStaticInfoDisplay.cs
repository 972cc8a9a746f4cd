/*
 * Panel that reveals its big text gradually, shows its small text at once and keeps itself placed
 * near the top of the screen. SetText starts a reveal from empty, AddText continues from the
 * length already shown, and Update advances the reveal each frame through GetCurrLength. A
 * TextTiming below Single.Epsilon shows the text instantly.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

public class TutorialStaticInfoDisplay : MonoBehaviour
{
	[UsedImplicitly] public BTButton Back;
	[UsedImplicitly] public SpriteText BigText;
	[UsedImplicitly] public SpriteText SmallText;
	[UsedImplicitly] public SimpleBackAutosize BackAutosize;
	[UsedImplicitly] public float Padding;
	[UsedImplicitly] public float TextTiming;
	/// <summary>
	/// When set, TextTiming is seconds per character still to be revealed; otherwise it is the
	/// total seconds for the reveal.
	/// </summary>
	[UsedImplicitly] public bool TextTimingIsPerChar;
	private float _textStartTime;
	private Int32 _startingTextLength;
	private String _bigText;
	private Boolean _animating;

	public void SetText(String bigText, String smallText)
	{
		if (BackAutosize != null) BackAutosize.DoPrep();
		BigText.Text = String.Empty;
		_bigText = bigText;
		_textStartTime = Time.time;
		_startingTextLength = 0;
		SmallText.Text = smallText;
		_animating = true;

		if (TextTiming < Single.Epsilon)
		{
			BigText.Text = _bigText;
			_animating = false;
		}
		if (BackAutosize != null) BackAutosize.SetReady(Vector3.zero);
	}

	public void AddText(String bigText)
	{
		// Continues from the length already revealed, so appended text animates on after the
		// existing part.
		_startingTextLength = GetCurrLength();
		_bigText += bigText;

		_textStartTime = Time.time;
		_animating = true;

		if (TextTiming < Single.Epsilon)
		{
			BigText.Text = _bigText;
			_animating = false;
			_startingTextLength = 0;
		}
	}

	private Int32 GetCurrLength()
	{
		if (!_animating) return _bigText == null ? 0 :_bigText.Length;
		Single time = TextTiming;
		if (TextTimingIsPerChar) time *= _bigText.Length - _startingTextLength;
		// Linear reveal, with Lerp clamping at the end. E.g. start 0, length 20 and 0.05 per
		// character give 1 s, so 0.5 s in shows 10 characters.
		Int32 newLength = (Int32)Mathf.Lerp(_startingTextLength, _bigText.Length, (Time.time - _textStartTime) / time);
		return newLength;
	}

	private void UpdateText()
	{
		if (!_animating) return;
		if (String.IsNullOrEmpty(_bigText)) return;
		Int32 newLength = GetCurrLength();

		BigText.Text = _bigText.Substring(0, newLength);
		if (newLength >= _bigText.Length)
			_animating = false;
	}

	private Boolean _isReadyCompleted;

	[UsedImplicitly] private void Start()
	{
		// Parks the panel far off to the side until Update positions it.
		transform.localPosition = new Vector3(5000, transform.localPosition.y, transform.localPosition.z);
	}

	[UsedImplicitly] private void Update()
	{
		UpdateText();

		// Centres the panel horizontally and sets y to half the screen height minus Padding and
		// the back button's pixel height, truncated to whole pixels.
		Single yOffset = (Int32)((Screen.height / 2f) - Padding - Back.PixelSize.y);
		transform.localPosition = new Vector3(0, yOffset, transform.localPosition.z);
	}
}
