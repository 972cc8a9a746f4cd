// Sent as its name (ToString) and read back with Enum.Parse
public enum JoinGameResult
{
	Unknown,
	Success,
	GameIsFull,
	WrongPrinceID,
	NoPrinceID,
	LostPrinceID,
	GameIsOver,
	MapCreationFailed,
	AssignPlayerFailed,
	ObserverRequestOnNonObserverServer,
	ExpectedPrinceNotFoundInGame,
	ExpectedGameEndStateNotFound
}
