/*
 * Collects editor-set game overrides (display toggles, dialog descriptions, inventory entries,
 * starting gold and a single allowed recipe) and serializes them as one record. The display-toggle
 * and recipe setters increment ChangeMark only on a real change; the lists and gold fields are
 * public and are not tracked. Load mirrors Save's field order but gates each group on
 * serializer.SaveVersion, so older saves keep the defaults for groups they lack.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
	public class EditorGameOverrides
	{
		public int ChangeMark;
		public List<DialogDesc> DialogDescs = new List<DialogDesc>();
		public List<string> InventoryOverrides = new List<string>();
		/// <summary>
		/// -1 is the value kept when a save predates these fields; the code here gives it no other
		/// meaning.
		/// </summary>
		public int StartingGold = -1;
		public int MentorStartingGold = -1;
		private bool _showBossNameInWorld = true;
		private bool _showRecipedia = true;
		private bool _showGold = true;
		private string _onlyAllowedRecipe;

		public bool ShowBossNameInWorld
		{
			get { return _showBossNameInWorld; }
			set
			{
				if (_showBossNameInWorld != value)
				{
					_showBossNameInWorld = value;
					ChangeMark++;
				}
			}
		}

		public bool ShowRecipedia
		{
			get { return _showRecipedia; }
			set
			{
				if (_showRecipedia != value)
				{
					_showRecipedia = value;
					ChangeMark++;
				}
			}
		}

		public bool ShowGold
		{
			get { return _showGold; }
			set
			{
				if (_showGold != value)
				{
					_showGold = value;
					ChangeMark++;
				}
			}
		}

		public string OnlyAllowedRecipe
		{
			// A null backing field reads as an empty string, but Save writes the raw field, which
			// may still be null.
			get { return _onlyAllowedRecipe ?? string.Empty; }
			set
			{
				if (_onlyAllowedRecipe != value)
				{
					_onlyAllowedRecipe = value;
					ChangeMark++;
				}
			}
		}

		public void Save(Serializer serializer)
		{
			serializer.Add(_showBossNameInWorld);
			serializer.Add(_showRecipedia);
			serializer.Add(_showGold);
			serializer.Add(DialogDescs.Count);
			foreach (DialogDesc dd in DialogDescs)
			{
				dd.Save(serializer);
			}

			serializer.Add(InventoryOverrides.Count);
			foreach (string item in InventoryOverrides)
			{
				serializer.Add(item);
			}

			serializer.Add(StartingGold);
			serializer.Add(MentorStartingGold);
			serializer.Add(_onlyAllowedRecipe);
		}

		public void Load(Serializer serializer, MapTagManager mapTagManager = null)
		{
			_showBossNameInWorld = serializer.GetBoolean();
			if (serializer.SaveVersion >= SaveVersion.GameSerializeNoLongerGetsBoolAboutDevComplete)
			{
				_showRecipedia = serializer.GetBoolean();
				_showGold = serializer.GetBoolean();
			}

			// The dialog list is replaced even for saves too old to contain dialogs, whereas
			// InventoryOverrides is only replaced when the save has it.
			DialogDescs = new List<DialogDesc>();
			if (serializer.SaveVersion >= SaveVersion.EditorCustomDialogAndInventory)
			{
				int num = serializer.GetInt();
				for (int i = 0; i < num; i++)
				{
					DialogDesc desc = new DialogDesc();
					desc.Load(serializer, mapTagManager);
					DialogDescs.Add(desc);
				}
			}

			if (serializer.SaveVersion >= SaveVersion.EditorItemInventoryBugFix)
			{
				// The inventory count and StartingGold arrive together under one version check;
				// MentorStartingGold and the recipe follow under their own.
				int item = serializer.GetInt();
				InventoryOverrides = new List<string>();
				for (int i = 0; i < item; i++)
				{
					InventoryOverrides.Add(serializer.GetString());
				}
				StartingGold = serializer.GetInt();
			}
			if (serializer.SaveVersion >= SaveVersion.MentorMode)
			{
				MentorStartingGold = serializer.GetInt();
			}

			if (serializer.SaveVersion >= SaveVersion.CreatedDoneBeforeInventoryOverrides)
			{
				_onlyAllowedRecipe = serializer.GetString();
			}
		}
	}
}
