using UnityEngine;

/// <summary>
/// Plays the music for where the player is: the menu's outside a game, the game's in one, while the
/// player's settings have sound and music on.
/// </summary>
public class AudioMgr : MonoBehaviour {
	public string MenuMusic = "MenuMusic";
	public string GameMusic = "GameMusic";

	private string _playing;
	private bool _requested;

	// Once asked for, the music follows the sound and music switches as they change.
	private void Update() {
		if (_requested) RequestMusic();
	}

	public void RequestMusic() {
		_requested = true;
		bool musicOn = Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioOn, true)
			&& Globals.BrowserBasedPrefs.GetBool(BrowserPref.AudioMusicOn, true);
		string music = musicOn ? (Globals.GameInstance != null ? GameMusic : MenuMusic) : null;
		if (music == _playing) return;

		_playing = music;
		if (music != null) AudioController.PlayMusic(music);
		else AudioController.StopMusic();
	}
}
