/*
 * Describes a dialog or hint prompt: a caption, a body, an anchor and a target that is either a
 * map location tag or a game UI element. Instances come from a PlayerIO DatabaseObject, from
 * explicit values, or are filled from a Serializer by Load. SaveToDB and Save write them back, and
 * the order of fields in Save must match the order Load reads them. Load also upgrades older saves
 * by turning stored positions into tags through MapTagManager. DoGUI draws an IMGUI editor for the
 * same fields and reports whether any of them changed.
 */
using System;
using JetBrains.Annotations;
using PlayerIOClient;
using UnityEngine;

namespace LanleVo.Simulation {
	public class DialogDesc {
		/// <summary>
		/// Gives the same defaults the DatabaseObject constructor uses for missing keys;
		/// LocationTag and GameUIKey stay null here, and DialogDescType keeps its enum default.
		/// </summary>
		public DialogDesc() {
			Caption  = string.Empty;
			Body     = string.Empty;
			GameUIType = GameUI.GameUIType.TimerArea;
			HintPromptAnchor = HintPromptAnchor.Bottom;
		}

		/// <summary>
		/// Any key that is missing falls back to the defaults of the parameterless constructor.
		/// Enum.Parse throws if a stored enum name does not exist in the current enum.
		/// </summary>
		public DialogDesc(DatabaseObject obj, MapTagManager mapTagManager) {
			Caption = HelperFunctions.GetStringValueInObj(obj, "Caption", string.Empty);
			Body = HelperFunctions.GetStringValueInObj(obj, "Body", string.Empty );
			RequireClickDrag = HelperFunctions.GetBoolValueInObj(obj, "RequireClickDrag", false);
			
			// The key is "DialogDestType", the same key SaveToDB writes, so the two must be
			// renamed together.
			if (!obj.Contains("DialogDestType")) {
				DialogDescType = DialogDescType.World;
			} else {
				DialogDescType = (DialogDescType)Enum.Parse(typeof(DialogDescType), obj.GetString("DialogDestType"));
			}

			if (!obj.Contains("HintPromptAnchor")) {
				HintPromptAnchor = HintPromptAnchor.Bottom;
			} else {
				HintPromptAnchor = (HintPromptAnchor)Enum.Parse(typeof(HintPromptAnchor), obj.GetString("HintPromptAnchor"));
			}

			if (!obj.Contains("GameUIType")) {
				GameUIType = GameUI.GameUIType.TimerArea;
			} else {
				GameUIType = (GameUI.GameUIType)Enum.Parse(typeof(GameUI.GameUIType), obj.GetString("GameUIType"));
			}
			GameUIKey = obj.Contains("GameUIKey") ? obj.GetString("GameUIKey") : string.Empty;

			// An explicit tag wins. Otherwise a "Pos" object with X and Y is converted; when
			// conversion gives null or empty, the raw position is registered as a new auto-tagged
			// location and that tag is kept.
			if (obj.Contains("LocationTag")) {
				LocationTag = obj.GetString("LocationTag");
			}
			else {
				DatabaseObject pos = obj.GetObject("Pos");
				if (pos != null) {
					int posX = HelperFunctions.GetIntValueInObj(pos, "X", 0);
					int posY = HelperFunctions.GetIntValueInObj(pos, "Y", 0);
					LocationTag = MapTagManager.ConvertLegacyScaledLocToTag(posX, posY);
					if (string.IsNullOrEmpty(LocationTag)) {
						LocationTag = mapTagManager.AddAutoTaggedLoc(new WorldLoc(posX, posY));
					}
				} else {
					LocationTag = string.Empty;
				}
			}
		}

		/// <summary>
		/// The target is held in LocationExplicit rather than in a tag, so LocationTag stays null.
		/// GameUIType is its enum default, not TimerArea.
		/// </summary>
		public DialogDesc(string caption, string body, HintPromptAnchor hintPromptAnchor, WorldLoc worldLoc) {
			Caption = caption;
			Body = body;
			DialogDescType = DialogDescType.World;
			HintPromptAnchor = hintPromptAnchor;

			LocationExplicit = worldLoc;
		}

		public string Caption { get; set; }
		public string     Body    { get; set; }
		public DialogDescType DialogDescType { get; private set; }
		public HintPromptAnchor HintPromptAnchor { get; private set; }
		public string LocationTag { get; private set; }
		public WorldLoc LocationExplicit { get; private set; }
		public bool RequireClickDrag { get; private set; }
		public GameUI.GameUIType GameUIType { get; private set; }
		public string GameUIKey { get; private set; }

		/// <summary>
		/// An empty Caption or Body is not written, and the DatabaseObject constructor reads a
		/// missing key back as empty, so the round trip gives the same result.
		/// </summary>
		public void SaveToDB(DatabaseObject obj) {
			if (!string.IsNullOrEmpty(Caption)) {
				obj.Set("Caption", Caption);
			}
			if (!string.IsNullOrEmpty(Body)) {
				obj.Set("Body", Body);
			}
			obj.Set("RequireClickDrag", RequireClickDrag);

			obj.Set("HintPromptAnchor", HintPromptAnchor.ToString());
			obj.Set("LocationTag", LocationTag ?? string.Empty);
			obj.Set("DialogDestType", DialogDescType.ToString());
			obj.Set("GameUIType", GameUIType.ToString());
			obj.Set("GameUIKey", GameUIKey ?? string.Empty);
		}

		/// <summary>
		/// Write order is caption, body, tag, anchor, type, UI type, UI key, click-drag; Load reads
		/// in this order.
		/// </summary>
		public void Save(Serializer serializer) {
			serializer.Add(Caption);
			serializer.Add(Body);

			serializer.Add(LocationTag);
			
			serializer.Add(HintPromptAnchor.ToString());
			serializer.Add(DialogDescType.ToString());
			serializer.Add(GameUIType.ToString());
			serializer.Add(GameUIKey ?? string.Empty);
			serializer.Add(RequireClickDrag);
		}

		public void Load(Serializer serializer, MapTagManager mapTagManager) {
			Caption  = serializer.GetString();
			Body     = serializer.GetString();

			// Older saves store a placement type, then an extra int for versions from
			// ArchitGridBoundLocs, then X and Y, in place of a tag.
			if (serializer.SaveVersion >= SaveVersion.ConversionToLocationTags) {
				LocationTag = serializer.GetString();
			}
			else {
				// mapTagManager is needed only on this legacy path, where unscaled positions
				// become new tags.
				Assert.Test(mapTagManager != null, "mapTagManager != null");
				PlacementType loadType = (PlacementType)Enum.Parse(typeof(PlacementType), serializer.GetString());
				if (serializer.SaveVersion >= SaveVersion.ArchitGridBoundLocs) {
					// The value is read only to move the stream past it.
					serializer.GetInt();
				}
				int posX = serializer.GetInt();
				int posY = serializer.GetInt();
				
				if (loadType == PlacementType.WorldSizeDividedByValue) {
					// ConvertLegacy* is only valid for load upgrading
					LocationTag = MapTagManager.ConvertLegacyScaledLocToTag(posX, posY);
				}
				else {
					LocationTag = mapTagManager.AddAutoTaggedLoc(new WorldLoc(posX, posY));
				}
			}
			
			// In saves older than these versions the fields are not in the stream, so they keep
			// whatever value the instance already holds.
			if (serializer.SaveVersion >= SaveVersion.AddingUIPointingCapsToDialogs) {
				HintPromptAnchor = (HintPromptAnchor)Enum.Parse(typeof(HintPromptAnchor), serializer.GetString());
				DialogDescType = (DialogDescType)Enum.Parse(typeof(DialogDescType), serializer.GetString());
				GameUIType = (GameUI.GameUIType)Enum.Parse(typeof(GameUI.GameUIType), serializer.GetString());
				GameUIKey = serializer.GetString();
			}
			if (serializer.SaveVersion >= SaveVersion.DialogDescClickDrag) {
				RequireClickDrag = serializer.GetBoolean();
			}
		}
		
		
		/// <summary>
		/// Uses GUILayout, so it must run during an IMGUI pass. dataTag keeps each dialog's
		/// selection control apart: for example, dataTag 3 gives the id "DialogDesc_3".
		/// </summary>
		public bool DoGUI(GUIDataHelper guiDataHelper, MapTagManager mapTagManager, int dataTag) {
			bool dirty = false;

			GUILayout.BeginVertical();

			Caption = HelperFunctions.TextEditArea("Caption", Caption, ref dirty);
			Body = HelperFunctions.TextEditArea("Body", Body, ref dirty );
			bool newRequireClickDrag = GUILayout.Toggle(RequireClickDrag, "Require Click-Drag");
			if (newRequireClickDrag != RequireClickDrag) {
				dirty = true;
				RequireClickDrag = newRequireClickDrag;
			}
			
			GUILayout.BeginHorizontal("box");
			foreach (HintPromptAnchor hintPromptAnchor in Enum.GetValues(typeof(HintPromptAnchor))) {
				// Toggle also returns true for the option already selected, so the second test
				// makes only a newly clicked option count as a change. Clicking the selected
				// option returns false, so the selection can never be cleared.
				if (GUILayout.Toggle(HintPromptAnchor == hintPromptAnchor, hintPromptAnchor.ToString()) && HintPromptAnchor != hintPromptAnchor) {
					dirty = true;
					HintPromptAnchor = hintPromptAnchor;
				}
			}
			GUILayout.EndHorizontal();
			
			GUILayout.BeginHorizontal("box");
			foreach (DialogDescType destType in Enum.GetValues(typeof(DialogDescType))) {
				if (GUILayout.Toggle(DialogDescType == destType, destType.ToString()) && DialogDescType != destType) {
					dirty = true;
					DialogDescType = destType;
				}
			}
			GUILayout.EndHorizontal();

			if (DialogDescType == DialogDescType.World) {
				// The copy is needed because a property cannot be passed by ref.
				string tempTag = LocationTag;
				if (mapTagManager.DoSelectionGUI(guiDataHelper, "DialogDesc_" + dataTag, ref tempTag)) {
					LocationTag = tempTag;
					dirty = true;
				}
			} else if (DialogDescType == DialogDescType.UI) {
				GUILayout.BeginHorizontal("box");
				GUILayout.BeginVertical("box");
				foreach (GameUI.GameUIType gameUId in Enum.GetValues(typeof(GameUI.GameUIType))) {
					if (GUILayout.Toggle(GameUIType == gameUId, gameUId.ToString()) && GameUIType != gameUId) {
						dirty = true;
						GameUIType = gameUId;
					}
				}
				GUILayout.EndVertical();
				// The key field is shown only for SpecificResourceButton; for other types
				// GameUIKey keeps its old value and is still saved.
				if (GameUIType == GameUI.GameUIType.SpecificResourceButton) {
					GameUIKey = HelperFunctions.TextEditField("UI Key: ", GameUIKey, ref dirty);
				}
				GUILayout.EndHorizontal();
			}

			GUILayout.EndVertical();
			
			return dirty;
		}
	}
}
