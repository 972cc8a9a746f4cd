// What a player option tutorial state counter holds for a one-time step: unset (0) until the step is completed.
public enum TutorialState
{
	Initialized = 0,
	Completed = 1,
}
