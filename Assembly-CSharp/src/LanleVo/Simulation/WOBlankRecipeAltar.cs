/*
 * Shows a recipe picker for an altar without a recipe: every good package key becomes a recipe,
 * shown without any "good_" prefix and narrowed by a case-insensitive filter typed above a
 * single-column selection grid. The lists are built lazily once the game instance is ready, and
 * the filtered recipes and display strings are kept as parallel lists. ReplaceWithRecipeAltar
 * queues a PlayerActionSetAltarRecipe for the local player only when both keys are non-empty and
 * the action can be done.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;

namespace LanleVo.Simulation
{
	public class WOBlankRecipeAltar : TerrainObject
	{
		/// <summary>
		/// Parallel to _displayStrings: display string i belongs to recipe i.
		/// </summary>
		private List<string> _recipes;
		private List<string> _displayStrings;
		private List<string> _filteredRecipes;
		private string[] _filteredDisplayStrings;
		private string _filter = String.Empty;
		/// <summary>
		/// -1 means nothing is selected.
		/// </summary>
		private int _selectedIndex = -1;
		private UnityEngine.Vector2 _placementScrollPos;

		[UsedImplicitly] public UnityEngine.GUISkin GuiSkin = null;

		public WOBlankRecipeAltar()
		{
			
		}

		public void ReplaceWithRecipeAltar(string selectedGoodKey, string selectedGoodSubKey, int selectedGoodLevel)
		{
			if(string.IsNullOrEmpty(selectedGoodKey) || string.IsNullOrEmpty(selectedGoodSubKey))
			{
				return;
			}
			
			PlayerActionSetAltarRecipe action = new PlayerActionSetAltarRecipe(Globals.GameInstance.LocalPlayer, Loc, selectedGoodKey, selectedGoodSubKey, selectedGoodLevel);
			if(action.CanDoAction(Globals.GameInstance.Game))
			{
				Globals.GameInstance.PlayerActionQueueMgr.AddLocalPlayerAction(action);
			}
		}
		
		#region TerrainObject

		public override bool DoGUI(GUIDataHelper guiDataHelper, MapDesc mapDesc)
		{
			bool handled = base.DoGUI(guiDataHelper, mapDesc);
			DoSelectionGUI();
			// A valid selection is cleared again on the same GUI pass and reported as handled.
			if(_selectedIndex >= 0 && _filteredRecipes != null && _selectedIndex < _filteredRecipes.Count)
			{
				_selectedIndex = -1;
				handled = true;
			}

			return handled;
		}

		#endregion
		
		private void RebuildFilteredRecipes()
		{
			_filteredRecipes = new List<string>();
			List<string> displayStrings = new List<string>();
			Assert.Test(_displayStrings.Count == _recipes.Count);
			for(int i=0; i < _displayStrings.Count; i++)
			{
				string display = _displayStrings[i];
				// An empty filter shows everything; otherwise a current-culture, case-insensitive
				// substring match decides.
				var show = string.IsNullOrEmpty(_filter) || display.IndexOf(_filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
				if(show)
				{
					displayStrings.Add(display);
					string recipe = _recipes[i];
					_filteredRecipes.Add(recipe);
				}
			}
			_filteredDisplayStrings = displayStrings.ToArray();
			Assert.Test(_filteredDisplayStrings.Length == _filteredRecipes.Count);
		}
		
		private void DoSelectionGUI()
		{
			if(Globals.GameInstance == null || !Globals.GameInstance.IsReady)
			{
				return;
			}
			if(_recipes == null || _filteredRecipes == null)
			{
				BuildRecipeLists();
			}
			UnityEngine.GUILayout.BeginVertical("box");
			UnityEngine.GUILayout.BeginVertical("box");
			UnityEngine.GUILayout.BeginHorizontal();
			UnityEngine.GUILayout.Label("Recipe Filter");
			string newFilter = UnityEngine.GUILayout.TextField(_filter);
			if(newFilter != _filter)
			{
				_filter = newFilter;
				RebuildFilteredRecipes();
			}
			UnityEngine.GUILayout.EndHorizontal();
			UnityEngine.GUILayout.EndVertical();
			
			_placementScrollPos = UnityEngine.GUILayout.BeginScrollView(_placementScrollPos);
			// The custom skin applies only to the grid and is reset afterwards.
			UnityEngine.GUI.skin = GuiSkin;
			_selectedIndex = UnityEngine.GUILayout.SelectionGrid (_selectedIndex, _filteredDisplayStrings, 1, UnityEngine.GUILayout.MaxWidth (300));
			UnityEngine.GUI.skin = null;
			UnityEngine.GUILayout.EndScrollView();
			UnityEngine.GUILayout.EndVertical();
		}
		
		private void BuildRecipeLists()
		{
			int numPackages = Globals.GameInstance.Game.Config.GoodDescMgr.AllGoodPackages.Count;
			_recipes = new List<string>(numPackages);
			_displayStrings = new List<string>(numPackages);
			for(int i = 0; i < numPackages; i++)
			{
				string recipe = Globals.GameInstance.Game.Config.GoodDescMgr.AllGoodPackages[i].Key;
				_recipes.Add(recipe);
				// E.g. "good_honey" displays as "honey", while "good_" alone stays as it is.
				string display = recipe.StartsWith("good_") && recipe.Length > 5 ? recipe.Substring(5) : recipe;
				_displayStrings.Add(display);
			}
			
			RebuildFilteredRecipes();
		}
	}
}
