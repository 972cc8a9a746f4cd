/*
 * Flashes the sprite five times, each time fading in over 0.25 s and then out over 0.5 s, about
 * 3.75 s in all. It then destroys its own GameObject, so each ping cleans itself up.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

public class PingIndicator : MonoBehaviour {
	const int NumCounts = 5;
	public PackedSprite Sprite;
	int _counter;

	[UsedImplicitly]
	void Start() {
		StartCoroutine(DoPing());
	}

	IEnumerator DoPing() {
		while (_counter < NumCounts) {
			FadeSpriteAlpha.Do(Sprite, EZAnimation.ANIM_MODE.FromTo, 
				Color.clear, Color.white, EZAnimation.expIn, 0.25f, 0f, null, null);
			yield return new WaitForSeconds(0.25f);
			FadeSpriteAlpha.Do(Sprite, EZAnimation.ANIM_MODE.FromTo, 
				Color.white, Color.clear, EZAnimation.expIn, 0.5f, 0f, null, null);
			yield return new WaitForSeconds(0.5f);
			_counter++;
		}

		Destroy(gameObject);
	}
}
