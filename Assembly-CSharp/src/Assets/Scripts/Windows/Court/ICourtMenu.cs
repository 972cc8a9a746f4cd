// The menus the court window switches between (status, crafters, upgrades, vault).
public interface ICourtMenu {
	void Show(Court.CourtState state);
	void Hide();
	void HookIntoWindowLayout(CourtWindowLayout layout);
	void UpdateUi();
	void SetMode(Court.Mode mode);
}
