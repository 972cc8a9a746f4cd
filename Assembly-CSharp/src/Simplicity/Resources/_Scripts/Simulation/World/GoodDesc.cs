/*
 * Describes one level variant of a good: its keys, recipe, base value, recipe multiplier, level
 * and optional minor and major upgrade descriptions, while its display name and description come
 * from the owning GoodDescPackage. Instances are built from XML config or from a Serializer in one
 * of two layouts. The constructor with out parameters also reads package-level values such as tier
 * and display name, and hands them to its caller. Save writes the layout that the three-argument
 * serializer constructor reads. GetCurrValue prices the good by walking its ingredients through
 * GoodDescMgr and scaling by RecipeValueMultiplier, which depends on the data SetMinorLevelData
 * sets.
 */
using System.Xml;
using Math = System.Math;

namespace LanleVo.Simulation
{
	/// <summary>
	/// As a ModifiableProvider, the class exposes only PercentMultiplier, under the property name
	/// "Value".
	/// </summary>
	public class GoodDesc : ModifiableProvider
	{
		/// <summary>
		/// Starts at 100; the serializer constructors replace it with the stored value.
		/// </summary>
		public readonly ValueModifiable PercentMultiplier = new ValueModifiable(100);

		//used in displaying UI for recipes
		private float _recipeValueMultiplier;
		/// <summary>
		/// Stays 0 until SetMinorLevelData is called, and 0 turns off minor-level scaling in both
		/// HighestLevel and RecipeValueMultiplier.
		/// </summary>
		private int _numMinorLevels;
		private float _maxMinorLevelMultiplier;
		private readonly GoodDescMgr _goodDescMgr;
		private readonly GoodDescPackage _goodDescPackage;

		/// <summary>
		/// levelGate and goldenDropChance are zeroed first because their reads are version-gated
		/// and every out parameter must be assigned.
		/// </summary>
		public GoodDesc( GoodDescMgr goodDescMgr, GoodDescPackage goodDescPackage, Serializer serializer, out string displayName, out string description, out int tier, out int levelGate, out int goldenDropChance)
		{
			_goodDescMgr = goodDescMgr;
			_goodDescPackage = goodDescPackage;

			levelGate = 0;
			goldenDropChance = 0;

			SumOfIngredientValues = serializer.GetInt();
			_recipeValueMultiplier = serializer.GetFloat();
			BaseValue = serializer.GetFloat();
			PercentMultiplier = new ValueModifiable(serializer.GetInt());
			GoodType = (GoodType)System.Enum.Parse(typeof(GoodType), serializer.GetString());
			tier = serializer.GetInt();

			Recipe = new GoodRecipe(serializer);

			Key = serializer.GetString();
			// In saves from before SubKey existed, SubKey mirrors Key.
			if (serializer.SaveVersion >= SaveVersion.GoodDescSubKeyAdded)
			{
				SubKey = serializer.GetString();
			}
			else
			{
				SubKey = Key;
			}

			displayName = serializer.GetString();
			description = serializer.GetString();


			// DisplayName reads from the package, which is assigned above, so this must come after
			// that assignment.
			ShopKeeper = string.Format("Mrs. {0}", DisplayName);
			Occupation = "Crafter";

			// In older saves AltarType stays null and AllowJunk stays false.
			if (serializer.SaveVersion >= SaveVersion.RecipeAltarDataAddedToGoodDesc)
			{
				AltarType = serializer.GetString();
				AllowJunk = serializer.GetBoolean();
				levelGate = serializer.GetInt();
			}

			Level = 0;
			if (serializer.SaveVersion >= SaveVersion.GoodDescLevelAdded)
			{
				Level = serializer.GetInt();
			}

			if (serializer.SaveVersion >= SaveVersion.GoldenDropAdded)
			{
				goldenDropChance = serializer.GetInt();
			}

			if (serializer.SaveVersion >= SaveVersion.UpgradeDescAddedToGoodDescs)
			{
				// Each upgrade description is preceded by a presence flag, matching how Save
				// writes it.
				if (serializer.GetBoolean())
					MinorUpgradeDesc = new GoodUpgradeDesc(serializer);
				if (serializer.GetBoolean())
					MajorUpgradeDesc = new GoodUpgradeDesc(serializer);
			}
		}

		public GoodDesc(GoodDescMgr goodDescMgr, GoodDescPackage goodDescPackage, Serializer serializer)
		{
			_goodDescMgr = goodDescMgr;
			_goodDescPackage = goodDescPackage;

			SumOfIngredientValues = serializer.GetInt();
			_recipeValueMultiplier = serializer.GetFloat();
			BaseValue = serializer.GetFloat();

			PercentMultiplier = new ValueModifiable(serializer.GetInt());
			GoodType = (GoodType)System.Enum.Parse(typeof(GoodType), serializer.GetString());

			Recipe = new GoodRecipe(serializer);

			Key = serializer.GetString();
			SubKey = serializer.GetString();

			// In older saves this position holds two strings. They are read and discarded to keep
			// the stream aligned, and default values are used instead.
			if (serializer.SaveVersion >= SaveVersion.AddedOccupationAndShopKeeperToGoodDesc)
			{
				ShopKeeper = serializer.GetString();
				Occupation = serializer.GetString();
			}
			else
			{
				ShopKeeper = string.Format("Mrs. {0}", DisplayName);
				Occupation = "Crafter";

				//Read and discard old values
				serializer.GetString();
				serializer.GetString();
			}

			AltarType = serializer.GetString();
			AllowJunk = serializer.GetBoolean();
			Level = serializer.GetInt();

			if (serializer.GetBoolean())
				MinorUpgradeDesc = new GoodUpgradeDesc(serializer);
			if (serializer.GetBoolean())
				MajorUpgradeDesc = new GoodUpgradeDesc(serializer);
		}

		/// <summary>
		/// Each value is read for the given configSet. Key defaults to "Unknown", SubKey to Key,
		/// and AltarType to the package's value.
		/// </summary>
		public GoodDesc(GoodDescPackage package,
		                XmlNode xml, int configSet)
		{
			_goodDescPackage = package;
			
			GoodType = package.GoodType;
			Key = HelperFunctions.GetStringValueInElement(xml, "Key", "Unknown", configSet);
			SubKey = HelperFunctions.GetStringValueInElement(xml, "SubKey", Key, configSet);
			ShopKeeper = HelperFunctions.GetStringValueInElement(xml, "Shopkeeper", string.Format("Mrs. {0}", DisplayName), configSet);
			Occupation = HelperFunctions.GetStringValueInElement(xml, "Occupation", "Crafter", configSet);
			Recipe = new GoodRecipe((xml.SelectSingleNode("CraftingRecipe") as XmlElement), configSet);
			BaseValue = HelperFunctions.GetFloatValueInElement(xml, "BaseValue", 0, configSet);
			_recipeValueMultiplier = HelperFunctions.GetFloatValueInElement(xml, "RecipeValueMultiplier", 0, configSet);
			// The ingredient total is taken from a stored "CraftingRecipe/Value/Total" value, not
			// summed from the recipe.
			SumOfIngredientValues = HelperFunctions.GetIntValueInElement(xml, "CraftingRecipe/Value/Total", 0, configSet);
			AltarType = HelperFunctions.GetStringValueInElement(xml, "AltarType", package.AltarType, configSet);
			AllowJunk = HelperFunctions.GetBoolValueInElement(xml, "AllowJunk", false, configSet);
			Level = HelperFunctions.GetIntValueInElement(xml, "Level", 0, configSet);
			XmlNode minorUpgradeDesc = xml.SelectSingleNode("MinorUpgradeDesc");
			if (minorUpgradeDesc != null)
				MinorUpgradeDesc = new GoodUpgradeDesc(minorUpgradeDesc, configSet);
			XmlNode majorUpgradeDesc = xml.SelectSingleNode("MajorUpgradeDesc");
			if (majorUpgradeDesc != null)
				MajorUpgradeDesc = new GoodUpgradeDesc(majorUpgradeDesc, configSet);
		}
		
		public string Key { get; private set; }
		public GoodType GoodType { get; private set; }
		public GoodRecipe Recipe { get; private set; }
		public string SubKey { get; private set; }

		public string ShopKeeper { get; private set; }
		public string Occupation { get; private set; }

		public string DisplayName {	get { return _goodDescPackage.DisplayName; } }
		
		public string Description {	get { return _goodDescPackage.Description; } }

		public string AltarType { get; private set; }
		public bool AllowJunk { get; private set; }
		public int Level { get; private set; }
		public int SumOfIngredientValues { get; private set; }
		public float BaseValue { get; private set; }

		public float BaseRecipeValueMultiplier()
		{
			return _recipeValueMultiplier;
		}

		public GoodUpgradeDesc MinorUpgradeDesc { get; private set; }
		public GoodUpgradeDesc MajorUpgradeDesc { get; private set; }

		//adds to the base value
		public ValueModifiable GetValueModifiable(string propertyName)
		{
			switch (propertyName)
			{
			case "Value":
				return PercentMultiplier;

			default:
				return null;
			}
		}

		/// <summary>
		/// Example: Level 2 with 3 minor levels gives 2 + 3 - 1 = 4.
		/// </summary>
		public int HighestLevel()
		{
			if (_numMinorLevels == 0)
			{
				return Level;
			}
			return Level + _numMinorLevels - 1;
		}

		/// <summary>
		/// The number of levels above Level is clamped to 0 to n-1, and each level adds max/n.
		/// Example: with a base of 1.5, n = 4 and max 2.0, Level+2 gives 1.5 + 2×2.0/4 = 2.5, while
		/// Level+10 clamps to 3 and gives 3.0.
		/// </summary>
		public float RecipeValueMultiplier(int goodLevel)
		{
			if (_numMinorLevels == 0)
			{
				return _recipeValueMultiplier;
			}

			int extraLevelsBeyondMajorLevel = 0;
			if (goodLevel > Level)
			{
				extraLevelsBeyondMajorLevel = goodLevel - Level;
			}
			if (_numMinorLevels > 0)
			{
				extraLevelsBeyondMajorLevel = Math.Min(extraLevelsBeyondMajorLevel, _numMinorLevels - 1);
			}

			return _recipeValueMultiplier + extraLevelsBeyondMajorLevel * _maxMinorLevelMultiplier / _numMinorLevels;
		}

		public void SetMinorLevelData(int numLevels, float maxMultiplier)
		{
			_numMinorLevels = numLevels;
			_maxMinorLevelMultiplier = maxMultiplier;
		}

		public GoodDescPackage GetPackage()
		{
			return _goodDescPackage;
		}

		/// <summary>
		/// Without a prince the result is a flat formula. Example: BaseValue 10, multiplier 1.5 and
		/// sum 7 give 20.5, which rounds up to 21. With a prince, each ingredient is priced
		/// recursively at that ingredient's own current level, and ingredients whose package is not
		/// found are skipped.
		/// </summary>
		public int GetCurrValue(PrinceDescription princeDescription, int princeLevelOverride = -1)
		{
			if (princeDescription == null)
			{
				float val = BaseValue + _recipeValueMultiplier * SumOfIngredientValues;
				return (int)System.Math.Ceiling(val);
			}

			float ingredientValues = 0;

			//Add in the cost of all the ingredients
			if (Recipe != null)
			{
				foreach (GoodRecipeIngredient recipeIngredient in Recipe.Ingredients)
				{
					GoodDescPackage ingredientPackage = _goodDescMgr.LookupGoodsDescPackage(recipeIngredient.GoodKey);

					//Store versions and levels may differ
					//If the ingredient ends up null ignore it and still calculate the good value
					if (ingredientPackage != null)
					{
						GoodDesc ingredientDesc = ingredientPackage.GetGoodDesc(_goodDescMgr, princeDescription);
						ingredientValues += recipeIngredient.NumRequired * ingredientDesc.GetCurrValue(princeDescription);
					}
				}
			}
			// An override of 0 or more prices this good at the given level. The default of -1 uses
			// the prince's current level for this Key.
			if (princeLevelOverride >= 0)
			{
				ingredientValues *= RecipeValueMultiplier(princeLevelOverride);
			}
			else
			{
				PrinceRecipeLevelInfoEntry goodInfo = princeDescription.PrinceRecipeLevelInfo.GetCurrentGoodInfo(_goodDescMgr, Key);
				Assert.Test(goodInfo != null, "Null GoodInfo for " + Key);
				ingredientValues *= RecipeValueMultiplier(goodInfo.GoodLevel);
			}
			ingredientValues += BaseValue;
			ingredientValues = (float)System.Math.Ceiling(ingredientValues);
			return (int)ingredientValues;
		}

		/// <summary>
		/// Writes PercentMultiplier.OrigValue rather than a modified value, and writes null keys as
		/// empty strings.
		/// </summary>
		public void Save(Serializer serializer)
		{
			serializer.Add(SumOfIngredientValues);
			serializer.Add(_recipeValueMultiplier);
			serializer.Add(BaseValue);
			serializer.Add(PercentMultiplier.OrigValue);
			serializer.Add(GoodType.ToString());

			Recipe.Save(serializer);

			serializer.Add(Key ?? string.Empty);
			serializer.Add(SubKey ?? string.Empty);

			serializer.Add(ShopKeeper);
			serializer.Add(Occupation);

			serializer.Add(AltarType ?? string.Empty);
			serializer.Add(AllowJunk);
			serializer.Add(Level);

			serializer.Add(MinorUpgradeDesc != null);
			if (MinorUpgradeDesc != null)
				MinorUpgradeDesc.Save(serializer);
			serializer.Add(MajorUpgradeDesc != null);
			if (MajorUpgradeDesc != null)
				MajorUpgradeDesc.Save(serializer);
		}

		/// <summary>
		/// The match is case-sensitive, and any unrecognised string, including null, gives
		/// GoodType.None.
		/// </summary>
		public static GoodType GoodTypeFromString(string str)
		{
			switch (str)
			{
			case "goodtype_basic":
				return GoodType.Basic;
			case "goodtype_crafted":
				return GoodType.Crafted;
			case "goodtype_crystal":
				return GoodType.Crystal;
			default:
				return GoodType.None;
			}
		}
	}
}
