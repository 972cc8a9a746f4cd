// Stands in for the Unity engine: UnityEngine.KeyCode (the keys the game reads).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Minus = 45,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Equals = 61,
		A = 97,
		C = 99,
		D = 100,
		E = 101,
		G = 103,
		I = 105,
		M = 109,
		P = 112,
		Q = 113,
		S = 115,
		V = 118,
		W = 119,
		X = 120,
		Z = 122,
		Keypad0 = 256,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282,
		F2 = 283,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308
	}
}
