// Stands in for ClockStone's Audio Toolkit (AudioController): it logs the sounds and music it is asked to play or stop.
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public static void Play(string audioID)
	{
		Debug.Log("AudioController: play " + audioID);
	}

	public static void Play(string audioID, Vector3 worldPosition, Transform parentObj, float volume, float delay, float startTime)
	{
		Debug.Log(string.Format("AudioController: play {0} at {1} volume {2} delay {3} from {4}", audioID, worldPosition, volume, delay, startTime));
	}

	// The music track plays one music at a time: a new one takes the place of the one playing.
	public static void PlayMusic(string audioID)
	{
		Debug.Log("AudioController: play music " + audioID);
	}

	public static void StopMusic()
	{
		Debug.Log("AudioController: stop music");
	}
}
