// Stored as its int in the game description
[System.Flags]
public enum GameDescFlags
{
	None = 0,
	IsPrivate = 1,
	IsCopiedGame = 2
}
