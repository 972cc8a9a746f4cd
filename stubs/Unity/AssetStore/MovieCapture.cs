// Stands in for the movie-capture plugin (MovieCaptureGUI, VideoCapture): its GUI keeps whether it shows;
// nothing is captured.
using UnityEngine;

public class MovieCaptureGUI : MonoBehaviour
{
	public bool _showUI;
}

public class VideoCapture : MonoBehaviour
{
}
