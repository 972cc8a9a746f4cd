/*
 * Creates the vault window from a prefab on first Show and reuses it afterwards. Each Show
 * activates it and sets its mode from the court state, and each Hide deactivates it. The vault's
 * scroll list is cached on creation so HookIntoWindowLayout can wire it into the court layout.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;

public class VaultContainer : MonoBehaviour, ICourtMenu {
	public Vault VaultPrefab;

	public Transform UiParent;

	private Vault _vault;

	private VaultScrollList _vaultScrollList;

	public void Show(Court.CourtState state) {
		if (Globals.GameInstance == null) {
			return;
		}
		if (this._vault == null) {
			UnityEngine.Object @object = UnityEngine.Object.Instantiate(this.VaultPrefab);
			// An instance that is not a Vault is destroyed, and the next Show tries again.
			if (@object is Vault) {
				this._vault = (@object as Vault);
				this._vault.gameObject.transform.parent = this.UiParent;
				// Placed at z -1 under UiParent.
				this._vault.gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
				this._vault.SetGameInstance(Globals.GameInstance);
				this._vaultScrollList = this._vault.GetComponent<VaultScrollList>();
			} else {
				UnityEngine.Object.Destroy(@object);
			}
		}
		if (this._vault != null) {
			Globals.WindowMgr.SetRenderCameras(this._vault.gameObject);
			this._vault.gameObject.SetActive(true);
			bool flag = state == Court.CourtState.Sell;
			// The Sell state maps to mode 2, and every other state maps to mode 1.
			this._vault.SetMode((Vault.Mode)((!flag) ? 1 : 2));
			this._vault.OnShow();
		}
	}

	public void Hide() {
		if (this._vault != null) {
			this._vault.OnHide();
			this._vault.gameObject.SetActive(false);
		}
	}

	public void HookIntoWindowLayout(CourtWindowLayout layout) {
		if (layout == null) {
			return;
		}
		layout.DisableFilter();
		// The scroll parts are only hooked once a Show has created the vault; until then only the
		// filter is disabled.
		if (this._vaultScrollList != null) {
			layout.HookUpMenu(this._vaultScrollList.ScrollBack, this._vaultScrollList.ScrollList, this._vaultScrollList.Slider, this._vaultScrollList.Footer);
		}
	}

	public void UpdateUi() {
	}

	public void SetMode(Court.Mode mode) {
	}
}
