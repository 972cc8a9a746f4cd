// Stands in for the Vignetting image effect of Unity's Standard Assets (Pro): it keeps its blur and draws nothing.
using UnityEngine;

public class Vignetting : MonoBehaviour
{
	public float blur;
}
