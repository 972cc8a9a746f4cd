/*
 * A set of unrelated extension helpers: generic enum parsing by name, mapping SpriteRoot anchors
 * to SpriteText anchors, Rect edge aliases, linear alpha fades on a PackedSprite, readable
 * TimeSpan text, per-component Vector3 rounding and a copying sort.
 */
using System;
using System.ComponentModel;
using UnityEngine;

public static class ExtensionMethods {
	/// <summary>
	/// Enum.IsDefined with a string accepts only exact, case-sensitive member names, so "1" or a
	/// lowercased name returns false with returnValue left as default(T); a T that is not an enum
	/// makes IsDefined throw.
	/// </summary>
	public static bool TryParse<T>(this Enum theEnum, string valueToParse, out T returnValue) {
		returnValue = default(T);
		if (!Enum.IsDefined(typeof(T), valueToParse)) return false;
		var converter = TypeDescriptor.GetConverter(typeof(T));
		returnValue = (T)converter.ConvertFromString(valueToParse);
		return true;
	}

	public static void SetAnchor(this SpriteText spriteText, SpriteRoot.ANCHOR_METHOD anchor) {
		// Any anchor value not listed in the switch keeps Middle_Center.
		var rawAnchor = SpriteText.Anchor_Pos.Middle_Center;
		switch (anchor) {
			case SpriteRoot.ANCHOR_METHOD.UPPER_LEFT:
				rawAnchor = SpriteText.Anchor_Pos.Upper_Left;
				break;
			case SpriteRoot.ANCHOR_METHOD.UPPER_CENTER:
				rawAnchor = SpriteText.Anchor_Pos.Upper_Center;
				break;
			case SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT:
				rawAnchor = SpriteText.Anchor_Pos.Upper_Right;
				break;
			case SpriteRoot.ANCHOR_METHOD.MIDDLE_LEFT:
				rawAnchor = SpriteText.Anchor_Pos.Middle_Left;
				break;
			case SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER:
				rawAnchor = SpriteText.Anchor_Pos.Middle_Center;
				break;
			case SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT:
				rawAnchor = SpriteText.Anchor_Pos.Middle_Right;
				break;
			case SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT:
				rawAnchor = SpriteText.Anchor_Pos.Lower_Left;
				break;
			case SpriteRoot.ANCHOR_METHOD.BOTTOM_CENTER:
				rawAnchor = SpriteText.Anchor_Pos.Lower_Center;
				break;
			case SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT:
				rawAnchor = SpriteText.Anchor_Pos.Lower_Right;
				break;
		}
		spriteText.SetAnchor(rawAnchor);
	}

	/// <summary>
	/// Top is the larger y, so these aliases read the rect as y-up.
	/// </summary>
	public static float Top(this Rect rect) { return rect.yMax; }
	public static float Bottom(this Rect rect) { return rect.yMin; }
	public static float Left(this Rect rect) { return rect.xMin; }
	public static float Right(this Rect rect) { return rect.xMax; }

	/// <summary>
	/// Keeps the sprite's RGB and animates only alpha, from 0 to 1, linearly and with no delay;
	/// objects without a PackedSprite are left unchanged.
	/// </summary>
	public static void FadeIn(this GameObject gameObject, float durationInSeconds) {
		var sprite = gameObject.GetComponent<PackedSprite>();
		if (sprite == null) return;
		var fromColor = sprite.Color;
		fromColor.a = 0f;
		var toColor = sprite.Color;
		toColor.a = 1f;
		FadeSpriteAlpha.Do(sprite, EZAnimation.ANIM_MODE.FromTo, fromColor, toColor, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), durationInSeconds, 0f, null, null);
	}

	public static void FadeOut(this GameObject gameObject, float durationInSeconds) {
		var sprite = gameObject.GetComponent<PackedSprite>();
		if (sprite == null) return;
		var fromColor = sprite.Color;
		fromColor.a = 1f;
		var toColor = sprite.Color;
		toColor.a = 0f;
		FadeSpriteAlpha.Do(sprite, EZAnimation.ANIM_MODE.FromTo, fromColor, toColor, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), durationInSeconds, 0f, null, null);
	}

	/// <summary>
	/// Joins nonzero days, hours and minutes with commas and uses seconds only when all three are
	/// absent: 1 day 2 h 30 s gives "1 day, 2 hours", 45 s gives "45 seconds" and zero gives "0
	/// seconds".
	/// </summary>
	public static string ToPurtyString(this TimeSpan timeSpan) {
		string outStr = string.Empty;
		if (timeSpan.Days > 0) {
			if (timeSpan.Days == 1) outStr += timeSpan.Days + " day";
			else outStr += timeSpan.Days + " days";
		}
		if (timeSpan.Hours > 0) {
			if (outStr.Length > 0) outStr += ", ";
			if (timeSpan.Hours == 1) outStr += timeSpan.Hours + " hour";
			else outStr += timeSpan.Hours + " hours";
		}
		if (timeSpan.Minutes > 0) {
			if (outStr.Length > 0) outStr += ", ";
			if (timeSpan.Minutes == 1) outStr += timeSpan.Minutes + " minute";
			else outStr += timeSpan.Minutes + " minutes";
		}
		if (string.IsNullOrEmpty(outStr)) {
			if (timeSpan.Seconds == 1) outStr += timeSpan.Seconds + " second";
			else outStr += timeSpan.Seconds + " seconds";
		}
		return outStr;
	}

	/// <summary>
	/// Mathf.Round sends .5 to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
	/// </summary>
	public static Vector3 Round(this Vector3 vector) { return new Vector3(Mathf.Round(vector.x), Mathf.Round(vector.y), Mathf.Round(vector.z)); }

	public static System.Collections.Generic.List<T> Sorted<T>(this System.Collections.Generic.IEnumerable<T> items, Comparison<T> comparison) {
		// Sorts a new list and leaves the source unchanged; List.Sort is not stable, so equal
		// items may change order.
		var sorted = new System.Collections.Generic.List<T>(items);
		sorted.Sort(comparison);
		return sorted;
	}
}
