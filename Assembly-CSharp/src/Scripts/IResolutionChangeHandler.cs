// A camera that fits itself to the screen again after the resolution changed.
public interface IResolutionChangeHandler {
	void HandleResolutionChange();
}
