/*
 * Builds and queries good-description packages. Each package groups the active GoodDesc entries
 * that share one Key, read either from XML config (GOOD nodes matched by Key) or from a save
 * stream, and stores them by SubKey with the lowest-level entry as the default. Both constructors
 * end by calling ComputeMinorUpgrades, which needs the full dictionary to measure the gap from
 * each level to the next higher one. Queries pick descs by level or by the prince's current sub
 * key, falling back to the default, and IsLevelGatePassed walks recipe ingredients across other
 * packages through GoodDescMgr. GoodRecipe and GoodRecipeIngredient hold merged ingredient counts
 * and treat keys shaped "T…+" as tier wildcards, while GoodUpgradeDesc lists upgrade costs
 * classified by key prefix. For current save versions, every Save writes its fields in the exact
 * order the matching serializer constructor reads them.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation {
	public class GoodDescPackage {
		// cached off default
		private readonly GoodDesc _defaultGoodDesc;
		
		/// <summary>
		/// Active descs keyed by SubKey; when a SubKey repeats, only the last one read is kept.
		/// </summary>
		private readonly Dictionary<string, GoodDesc> _goodDescBySubKey = new Dictionary<string, GoodDesc>();

		/// <summary>
		/// Package fields come from packageNode with the defaults shown, and the individual levels
		/// come from goodsNode.
		/// </summary>
		public GoodDescPackage(System.Xml.XmlNode packageNode, System.Xml.XmlNode goodsNode, int configSet) {
			Key = HelperFunctions.GetStringValueInElement(packageNode, "Key", "Unknown", configSet);
			GoodType = GoodDesc.GoodTypeFromString(HelperFunctions.GetStringValueInElement(packageNode, "Type", "good_basic", configSet));
			Tier = HelperFunctions.GetIntValueInElement(packageNode, "Tier", 1, configSet);
			LevelGate = HelperFunctions.GetIntValueInElement(packageNode, "LevelGate", 0, configSet);
			GoldenDropChance = HelperFunctions.GetIntValueInElement(packageNode, "GoldenDropChance", 0, configSet);
			AltarType = HelperFunctions.GetStringValueInElement(packageNode, "AltarType", "Unknown", configSet);
			DisplayName = HelperFunctions.GetStringValueInElement(packageNode, "DisplayName", "Unknown", configSet);
			Description = HelperFunctions.GetStringValueInElement(packageNode, "Description", string.Empty, configSet);

			// read in all the goods desc here
			string xpath = string.Format("GOOD[Key/@value=\"{0}\"]", Key);
			// Selects the GOOD children whose Key element has a value attribute equal to this
			// package's Key.
			System.Xml.XmlNodeList goodDescNodes = goodsNode.SelectNodes(xpath);
			if (goodDescNodes == null) {
				_goodDescBySubKey = new Dictionary<string, GoodDesc>(0);
			} else {
				_goodDescBySubKey = new Dictionary<string, GoodDesc>(goodDescNodes.Count);
				// read them in separately
				foreach (System.Xml.XmlNode node in goodDescNodes) {
					// GOOD entries with Active missing or false are left out entirely. If every
					// entry is inactive, the package has no default and IsActive is false.
					if (!HelperFunctions.GetBoolValueInElement(node, "Active", false, configSet)) {
						continue;
					}
					
					GoodDesc desc = new GoodDesc(this, node, configSet);
					// The default is the desc with the lowest Level. The strict < keeps the
					// first-read desc when two share that Level.
					_goodDescBySubKey[desc.SubKey] = desc;
					// is this the lowest level?
					if (_defaultGoodDesc == null || desc.Level < _defaultGoodDesc.Level) {
						_defaultGoodDesc = desc;
					}
				}
			}

            // Must run after the dictionary is complete, because each desc's minor-upgrade data
            // depends on the other levels.
            ComputeMinorUpgrades();
		}

		/// <summary>
		/// Older saves stored a single GoodDesc per key, so the package fields come from that desc,
		/// which becomes the only and default entry. Newer saves store the package fields followed
		/// by every desc.
		/// </summary>
		public GoodDescPackage(GoodDescMgr goodDescMgr, Serializer serializer) {
            // see if we need to read in the old format
            if (serializer.SaveVersion < SaveVersion.GDS_REMOVE_GOODDESC_PACKAGE)
            {
                int tier;
                int levelGate;
                int goldenDropChance;
                string displayNameGood;
                string descriptionGood;

                GoodDesc desc = new GoodDesc(goodDescMgr, this, serializer, out displayNameGood, out descriptionGood, out tier, out levelGate, out goldenDropChance);
                Key = desc.Key;
                GoodType = desc.GoodType;
                Tier = tier;
                LevelGate = levelGate;
                GoldenDropChance = goldenDropChance;
                AltarType = desc.AltarType;
                DisplayName = displayNameGood;
                Description = descriptionGood;

                _goodDescBySubKey = new Dictionary<string, GoodDesc>(1);
                _goodDescBySubKey[desc.SubKey] = desc;
                _defaultGoodDesc = desc;
            }
            else
            {
                Key = serializer.GetString();
                // Enum.Parse throws when the saved name matches no GoodType member.
                GoodType = (GoodType)System.Enum.Parse(typeof(GoodType), serializer.GetString());
                Tier = serializer.GetInt();
                LevelGate = serializer.GetInt();
                GoldenDropChance = serializer.GetInt();
                AltarType = serializer.GetString();
                DisplayName = serializer.GetString();
                Description = serializer.GetString();
                
                // The default desc is not saved; it is recomputed from the levels as the descs are
                // read.
                int numDescs = serializer.GetInt();

                _goodDescBySubKey = new Dictionary<string, GoodDesc>(numDescs);

                for (int i = 0; i < numDescs; i++) {
                    GoodDesc desc = new GoodDesc(goodDescMgr, this, serializer);
                    _goodDescBySubKey[desc.SubKey] = desc;
                    // is this the lowest level?
                    if (_defaultGoodDesc == null || desc.Level < _defaultGoodDesc.Level) {
                        _defaultGoodDesc = desc;
                    }
                }
            }

            ComputeMinorUpgrades();
		}
		
		public string Key { get; private set; }
		public GoodType GoodType { get; private set; }
		public int Tier { get; private set; }
		public int LevelGate { get; private set; }
		public int GoldenDropChance { get; private set; }
		public string AltarType { get; private set; }
        public string DisplayName { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// True only when at least one active desc was loaded. DefaultValue and
        /// GetResourcesRequired rely on the default desc.
        /// </summary>
        public bool IsActive { get { return _defaultGoodDesc != null; } }

		/// <summary>
		/// Field order must stay in step with the newer-format branch of the serializer
		/// constructor.
		/// </summary>
		public void Save(Serializer serializer) {
			serializer.Add(Key);
			serializer.Add(GoodType.ToString());
			serializer.Add(Tier);
			serializer.Add(LevelGate);
			serializer.Add(GoldenDropChance);
			serializer.Add(AltarType);
			serializer.Add(DisplayName);
			serializer.Add(Description);

			serializer.Add(_goodDescBySubKey.Count);
			foreach (GoodDesc desc in _goodDescBySubKey.Values) {
				desc.Save(serializer);
			}
		}

		public GoodDesc GetDefaultGoodDesc() {
			return _defaultGoodDesc;
		}

		/// <summary>
		/// Returns the desc for the prince's current sub key for this Key, or the default when that
		/// sub key is unknown. Returns null when there is no prince.
		/// </summary>
		public GoodDesc GetGoodDesc(GoodDescMgr goodDescMgr, PrinceDescription princeDesc) {
			if (princeDesc == null) {
				return null;
			}
			PrinceRecipeLevelInfoEntry currInfo = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(goodDescMgr, Key);
			return GetGoodDesc(currInfo.GoodLevelSubKey);
		}

		/// <summary>
		/// Returns the descs at or below level, highest first, skipping a desc when its recipe and
		/// AllowJunk match the one kept just before it. Example: levels 3, 2, 1 where 3 and 2 share
		/// a recipe give [3, 1].
		/// </summary>
		public List<GoodDesc> GetGoodDescsForLevel(int level) {
			List<GoodDesc> retVal = new List<GoodDesc>();
			// find the ones for this level or lower
			foreach (GoodDesc desc in _goodDescBySubKey.Values) {
				if (desc.Level > level) {
					continue;
				}
				retVal.Add(desc);
			}
			
			// sort these in descending order
			retVal.Sort(delegate(GoodDesc a, GoodDesc b) {
				if (a.Level > b.Level) {
					return -1;
				} else if (a.Level < b.Level) {
					return 1;
				} else {
					return 0;
				}
			});

			// Go through list and remove goods that have the same recipe and jumk allowed status
			int i = 1;
			// Each desc is compared only with its immediate predecessor. Removing at i without
			// advancing checks the next desc against the same kept predecessor. Because List.Sort
			// is unstable, descs sharing a Level can come out in either order.
			while (i < retVal.Count) {
				GoodDesc previousGoodDesc = retVal[i-1];
				GoodDesc thisGoodDesc = retVal[i];
				if (previousGoodDesc.Recipe.HasSameIngredients(thisGoodDesc.Recipe) &&
				    thisGoodDesc.AllowJunk == previousGoodDesc.AllowJunk) {
					retVal.RemoveAt(i);
				} else {
					++i;
				}
			}

			return retVal;
		}
		
		/// <summary>
		/// Returns 0 when the package holds no descs.
		/// </summary>
		public int GetMaxLevel() {
			int retVal = 0;
			foreach (GoodDesc desc in _goodDescBySubKey.Values) {
				retVal = System.Math.Max(retVal, desc.Level);
			}
			return retVal;
		}
		
		/// <summary>
		/// Returns every desc at the lowest level strictly above level. Example: levels 1, 4, 4, 7
		/// with level 1 give both level-4 descs. The list is empty when nothing is higher.
		/// </summary>
		public List<GoodDesc> GetMajorUpgrades(int level) {
			int smallestUpgraded = int.MaxValue;

			// determine the smallest upgraded level available
			foreach (GoodDesc desc in _goodDescBySubKey.Values) {
				if (desc.Level <= level) {
					continue;
				}
				if (desc.Level <= smallestUpgraded) {
					smallestUpgraded = desc.Level;
				}
			}
			
			List<GoodDesc> retVal = new List<GoodDesc>();

			// find the ones at the smallest upgraded level
			foreach (GoodDesc desc in _goodDescBySubKey.Values) {
				if (desc.Level != smallestUpgraded) {
					continue;
				}
				retVal.Add(desc);
			}
			
			return retVal;
		}

		/// <summary>
		/// True when some desc sits exactly at level.
		/// </summary>
		public bool IsLevelMajorUpgrade(int level) {
			foreach (GoodDesc desc in _goodDescBySubKey.Values) {
				if (desc.Level == level) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Passes when the prince's level reaches LevelGate or this altar is already upgraded.
		/// Otherwise it builds a list of good keys from the boss's required goods and the goods in
		/// every altar's offerings. For each listed key it then adds the ingredients of that good's
		/// recipe, and succeeds as soon as this package's Key appears.
		/// </summary>
		public bool IsLevelGatePassed(PrinceDescription princeDesc, Config config, Game game) {
            Assert.Test(princeDesc != null && config != null);

            int playerLevel = princeDesc.GetLevel(config, 0);

			if (playerLevel >= LevelGate) {
				return true;
			}

			// or, if we are currently upgraded at this altar, TRUE
			PrinceRecipeLevelInfoEntry pr = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(config.GoodDescMgr, Key);
			if (pr.GoodLevel > 0) {
				return true;
			}

			GoodDescMgr goodDescMgr = config.GoodDescMgr;

			// cool, let's see which acess recipes we have that can provide access
			List<string> accessGoals = new List<string>();
			if (game != null && game.GetPrimaryBoss().BossDesc != null && game.GetPrimaryBoss().BossDesc.RequiredGoods.Count > 0) {
				accessGoals.AddRange(game.GetPrimaryBoss().BossDesc.RequiredGoods);
			}

			// see if there's any good in the offering bowl:
			if (game != null) {
				foreach (WorldObject wo in game.WorldObjectsMgr.AllWorldObjects) {
					if (wo is WOAltar) {
						foreach (AltarBlock block in (wo as WOAltar).Offerings) {
							if (string.IsNullOrEmpty(block.GoodKey)) {
								continue;
							}
							if (accessGoals.Contains(block.GoodKey)) {
								continue;
							}
							accessGoals.Add(block.GoodKey);
						}
					}
				}
			}

			// accessGoals grows while this loop runs, so ingredient keys added later are visited
			// too. The Contains checks add each key once, so the walk ends after a finite number
			// of keys.
			for (int i = 0; i < accessGoals.Count; i++) {
				string goodKey = accessGoals[i];
				
				// if it's me, I can!
				if (goodKey == Key) {
					return true;
				}

				GoodDescPackage descPackage = goodDescMgr.LookupGoodsDescPackage(goodKey);
				if (descPackage == null) {
					continue;
				}
				
				GoodDesc currentDesc;
				// is this one of the accessible recipes?
				if (descPackage.IsLevelGatePassed(princeDesc, config, null)) {
					currentDesc = descPackage.GetGoodDesc(goodDescMgr, princeDesc);
				} else {
					// we don't use the good desc from prince, we're looking for a target recipe
					currentDesc = descPackage.GetDefaultGoodDesc();
				}
				// ok, so the natives prepare the ingredients for this one,
				// if one of the ingredients is what we're looking for, we're set
				foreach (GoodRecipeIngredient ingredient in currentDesc.Recipe.Ingredients) {
					if (accessGoals.Contains(ingredient.GoodKey)) {
						continue;
					}
					accessGoals.Add(ingredient.GoodKey);
				}
			}
			return false;
		}

		/// <summary>
		/// Requires, in order: the level gate, a desc for goodSubKey, that desc not above
		/// goodLevel, the prince's current level here at least goodLevel, and goodSubKey surviving
		/// the duplicate-recipe filter of GetGoodDescsForLevel. GetGoodDesc falls back to the
		/// default for an unknown sub key, so the final Find is what rejects such keys.
		/// </summary>
		public bool HasAccessToRecipe(PrinceDescription princeDesc, Config config, Game game, string goodSubKey, int goodLevel) {
			if (!IsLevelGatePassed(princeDesc, config, game)) {
				return false;
			}

			// make sure that the good is something we've made at this level gate
			GoodDesc desc = GetGoodDesc(goodSubKey);
			if (desc == null) {
				return false;
			}
			
			// no reason to make things at the old level
			if (desc.Level > goodLevel) {
				return false;
			}
			
			// find out which one we're currently prepared to make
			PrinceRecipeLevelInfoEntry currEntry = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(config.GoodDescMgr, Key);
			if (currEntry == null) {
				return false;
			}
			
			if (currEntry.GoodLevel < goodLevel) {
				return false;
			}
			
			List<GoodDesc> descsForLevel = GetGoodDescsForLevel(goodLevel);
			
			if (descsForLevel == null) {
				return false;
			}

			if (descsForLevel.Find(delegate (GoodDesc testDesc) { return testDesc.SubKey == goodSubKey; } ) == null) {
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// An unknown sub key falls back to the default desc rather than null.
		/// </summary>
		public GoodDesc GetGoodDesc(string subKey) {
			if (!_goodDescBySubKey.ContainsKey(subKey)) {
				return GetDefaultGoodDesc();
			}
			return _goodDescBySubKey[subKey];
		}

		/// <summary>
		/// Returns a new dictionary, so callers can add or remove entries without touching this
		/// package. The GoodDesc objects themselves are shared.
		/// </summary>
		public Dictionary<string, GoodDesc> GetCurrentGoodDescsDictionary() {
			Dictionary<string, GoodDesc> retVal = new Dictionary<string, GoodDesc>(_goodDescBySubKey);
			return retVal;
		}

        /// <summary>
        /// For each desc, numMinorUpgrades is the level gap to the next higher level and
        /// baseValueDifference is the gap between their base value multipliers. Example: level 1 at
        /// 1.0 and next level 4 at 1.5 give 3 and 0.5. A package with one desc or none is skipped,
        /// and the highest level gets 0 and 0.
        /// </summary>
        private void ComputeMinorUpgrades() {
            if (_goodDescBySubKey.Count <= 1) {
                return;
            }

            foreach (GoodDesc desc in _goodDescBySubKey.Values) {
                List<GoodDesc> nextLevelDescs = GetMajorUpgrades(desc.Level);

                int numMinorUpgrades = 0;
                float baseValueDifference = 0.0f;
                if (nextLevelDescs != null && nextLevelDescs.Count > 0) {
                    numMinorUpgrades = nextLevelDescs[0].Level - desc.Level;
                    Assert.Test(numMinorUpgrades > 0, "Major upgrade isn't an upgrade for " + Key);
                    baseValueDifference = nextLevelDescs[0].BaseRecipeValueMultiplier() - desc.BaseRecipeValueMultiplier();
                }
                
                // we may not have a good delta for the value, which happens when you're at the 
                // bottom of a ref that supports upgrades, so just give it some reference value
                if (baseValueDifference <= 0) {
                    // Example: a gap of 3 levels with no value gain gives 0.03.
                    baseValueDifference = 0.01f*numMinorUpgrades;
                }
                
                desc.SetMinorLevelData(numMinorUpgrades, baseValueDifference);
            }
        }

		/// <summary>
		/// Needs an active package; the Assert guards against a null default.
		/// </summary>
		public int DefaultValue {
			get {
				Assert.Test(_defaultGoodDesc != null);
				return _defaultGoodDesc.GetCurrValue(null, -1);
			}
		}


		/// <summary>
		/// Recursively expands the default recipe down to base goods (those with no ingredients),
		/// adding numRequired times each ingredient count into baseGoodsRequired. Example: A needs
		/// 2 of B and B needs 3 of base C, so one A adds 6 to C. Ingredient keys that GoodDescMgr
		/// cannot find are skipped.
		/// </summary>
		public void GetResourcesRequired(Config config, Dictionary<string, int> baseGoodsRequired, int numRequired = 1) {
			GoodDesc goodDesc = GetDefaultGoodDesc();
			if (goodDesc.Recipe.Ingredients.Count == 0) {
				// This is a base good, add it into the list and return
				if (!baseGoodsRequired.ContainsKey(Key)) {
					baseGoodsRequired[Key] = numRequired;
				} else {
					baseGoodsRequired[Key] += numRequired;
				}
			} else {
				foreach (GoodRecipeIngredient ingredient in goodDesc.Recipe.Ingredients) {
					string goodKey = ingredient.GoodKey;
					GoodDescPackage subPackage = config.GoodDescMgr.LookupGoodsDescPackage(goodKey);
					if (subPackage == null) {
						continue;
					}
					// now add this recipe to the list
					subPackage.GetResourcesRequired(config, baseGoodsRequired, numRequired * ingredient.NumRequired);
				}
			}
		}

	}

	/// <summary>
	/// Ordered ingredient list. Order matters to HasSameIngredients, which compares position by
	/// position.
	/// </summary>
	public class GoodRecipe {
		public readonly List<GoodRecipeIngredient> Ingredients = new List<GoodRecipeIngredient>();

		/// <summary>
		/// Copies the list but shares the ingredient objects, so changing NumRequired on a clone's
		/// ingredient also changes the source.
		/// </summary>
		public GoodRecipe(GoodRecipe other) {
			Ingredients = new List<GoodRecipeIngredient>(other.Ingredients);
		}

		public GoodRecipe(Serializer serializer) {
			// Older saves carry an extra int before the count, which is read and discarded.
			if (serializer.SaveVersion < SaveVersion.GDS_REMOVE_GOODDESC_PACKAGE) {
				serializer.GetInt(); // ignore unsed int
			}
			int ingredientsNum = serializer.GetInt();
			Ingredients = new List<GoodRecipeIngredient>(ingredientsNum);
			for (int i = 0; i < ingredientsNum; i++) {
				Ingredients.Add(new GoodRecipeIngredient(serializer));
			}
		}

		/// <summary>
		/// Null xml or no Good children leaves an empty recipe, for which IsValid is false.
		/// </summary>
		public GoodRecipe(System.Xml.XmlNode xml, int configSet) {
			if (xml == null) {
				return;
			}

			System.Xml.XmlNodeList ingredientNodes = xml.SelectNodes("Good");
			if (ingredientNodes == null) {
				return;
			}
			
			// add all the single good types first
			// now add all the categories
			for (int pass = 0; pass < 2; ++pass) {
				// Pass 0 keeps keys not shaped T…+ and pass 1 keeps only those, so tier wildcards
				// always follow specific goods in Ingredients. Repeats of a key merge into one
				// entry with a higher NumRequired, except goodtype_ keys, which get an entry per
				// occurrence. Example: good_a, T2+, good_a gives [good_a x2, T2+ x1].
				foreach (System.Xml.XmlNode node in ingredientNodes) {
					string good = HelperFunctions.GetStringValueInNode(node as System.Xml.XmlNode, null, configSet);
					if (string.IsNullOrEmpty(good)) {
						continue;
					}
					// we are looking for good type categories on the second pass
					if ((pass==0) == (good.StartsWith("T") && good.EndsWith("+"))) {
						continue;
					}
					// see if we already have a matching entry
					GoodRecipeIngredient recipe = null;
					// try to find an existing one
					if (!good.StartsWith("goodtype_")) {
						recipe = Ingredients.Find(delegate(GoodRecipeIngredient ing) { return ing.GoodKey == good; });
					}
					if (recipe != null) {
						recipe.NumRequired++;
					} else {
						recipe = new GoodRecipeIngredient(good);
						Ingredients.Add(recipe);
					}
				}
			}
		}
		
		public bool IsValid { get { return Ingredients.Count > 0; } }
		
		public void Save(Serializer serializer) {
			serializer.Add(Ingredients.Count);
			foreach (GoodRecipeIngredient ingredient in Ingredients) {
				ingredient.Save(serializer);
			}
		}

		/// <summary>
		/// Order-sensitive: the same ingredients listed in a different order count as different.
		/// </summary>
		public bool HasSameIngredients(GoodRecipe recipe) {
			if (Ingredients.Count != recipe.Ingredients.Count) {
				return false;
			}
			for (int i = 0; i < Ingredients.Count; ++i) {
				if (Ingredients[i].GoodKey != recipe.Ingredients[i].GoodKey) {
					return false;
				}
				if (Ingredients[i].NumRequired != recipe.Ingredients[i].NumRequired) {
					return false;
				}
				if (Ingredients[i].GoodType != recipe.Ingredients[i].GoodType) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Newer rules return the total NumRequired. Older rules round it to 3 or 5, so a total of
		/// 4 gives 5 and a total of 2 gives 3.
		/// </summary>
		public int GetNumIngredients(RulesVersion rulesVersion) {
			int num = System.Linq.Enumerable.Sum(Ingredients, ing=>ing.NumRequired);
			if (rulesVersion >= RulesVersion.Version673_Spring2017Release3) {
				return num;
			}
			// this is weird, but we need to allow for 3-ingredient good to actually need 5 ingredients
			return (num <= 3 ? 3 : 5);
		}
		
		/// <summary>
		/// Counts entries whose key is exactly goodtype_crystal, not their NumRequired. The XML
		/// constructor never merges goodtype_ keys, so there each occurrence is one entry.
		/// </summary>
		public int GetNumCrystals() {
			return System.Linq.Enumerable.Sum(Ingredients, ing=>ing.GoodKey=="goodtype_crystal"?1:0);
		}

		/// <summary>
		/// Skips T…+ wildcards and repeats each remaining key NumRequired times, so good_a x2 gives
		/// two good_a strings.
		/// </summary>
		public List<string> NonWildcardIngredientKeys() {
			List<string> retVal = new List<string>();
			foreach (GoodRecipeIngredient ing in Ingredients) {
				if (ing.GoodKey.StartsWith("T") && ing.GoodKey.EndsWith("+")) {
					continue;
				}
				for (int i=0; i<ing.NumRequired; ++i) {
					retVal.Add(ing.GoodKey);
				}
			}
			return retVal;
		}

		public GoodRecipe Clone() {
			return new GoodRecipe(this);
		}
	}

	public class GoodRecipeIngredient {
		public int NumRequired;

		private string _goodKey;
		private int _tier = -1;

		/// <summary>
		/// Setting GoodKey recomputes _tier, so the copy needs no separate tier copy.
		/// </summary>
		public GoodRecipeIngredient(GoodRecipeIngredient other) {
			GoodKey = other.GoodKey;
			GoodType = other.GoodType;
			NumRequired = other.NumRequired;
		}

		public GoodRecipeIngredient(Serializer serializer) {
			GoodKey = serializer.GetString();
			GoodType = (GoodType)System.Enum.Parse(typeof(GoodType), serializer.GetString());
			NumRequired = serializer.GetInt();
		}

		public GoodRecipeIngredient(string goodString) {
			GoodKey = goodString;
			GoodType = GoodDesc.GoodTypeFromString(goodString);
			NumRequired = 1;
		}

		public GoodType GoodType { get; private set; }
		public string GoodKey {
			get { return _goodKey; }
			private set {
				_goodKey = value;
				// Keys shaped T…+ store the number between the letters as _tier, so T3+ gives 3. A
				// non-numeric middle leaves -1.
				if (_goodKey.StartsWith("T") && _goodKey.EndsWith("+")) {
					if (!int.TryParse(_goodKey.Substring(1, _goodKey.Length-2), out _tier)) {
						_tier = -1;
					}
				}
			}
		}
		
		public void Save(Serializer serializer) {
			serializer.Add(GoodKey ?? string.Empty);
			serializer.Add(GoodType.ToString());
			serializer.Add(NumRequired);
		}
	}

	/// <summary>
	/// Upgrade cost: skill points plus entries that name goods or world objects with counts.
	/// </summary>
	public class GoodUpgradeDesc {
		public GoodUpgradeDesc(Serializer serializer) {
			SkillPoints = serializer.GetInt();
			int num = serializer.GetInt();
			Entries = new List<GoodUpgradeDescEntry>(num);
			for (int i = 0; i < num; i++) {
				GoodUpgradeDescEntry entry = new GoodUpgradeDescEntry(serializer);
				Entries.Add(entry);
			}
		}

		public GoodUpgradeDesc(System.Xml.XmlNode xml, int configSet) {
			SkillPoints = HelperFunctions.GetIntValueInElement(xml, "SkillPoints", 0, configSet);
			System.Xml.XmlNodeList entryNodes = xml.SelectNodes("Entry");
			if (entryNodes == null) {
				Entries = new List<GoodUpgradeDescEntry>();
			} else {
				Entries = new List<GoodUpgradeDescEntry>(entryNodes.Count);
				foreach (System.Xml.XmlNode node in entryNodes) {
					GoodUpgradeDescEntry entry = new GoodUpgradeDescEntry(node, configSet);
					Entries.Add(entry);
				}
			}
		}

		public int SkillPoints { get; private set; }
		public List<GoodUpgradeDescEntry> Entries { get; private set; }

		public void Save(Serializer serializer) {
			serializer.Add(SkillPoints);
			serializer.Add(Entries.Count);
			foreach (GoodUpgradeDescEntry entry in Entries) {
				entry.Save(serializer);
			}
		}

		/// <summary>
		/// Expands each good_ entry into Num repeats of its key, so good_x with Num 2 gives two
		/// strings. An entry with Num 0 adds nothing.
		/// </summary>
		public List<string> GetGoodsRequired() {
			List<string> retVal = new List<string>();
			foreach (GoodUpgradeDescEntry entry in Entries) {
				if (entry.Type == GoodUpgradeDescEntry.EntryType.GoodKey) {
					for (int i = 0; i < entry.Num; i++) {
						retVal.Add(entry.Key);
					}
				}
			}
			return retVal;
		}
		
		/// <summary>
		/// Same expansion as GetGoodsRequired, but for wo_ entries.
		/// </summary>
		public List<string> GetPlansRequired() {
			List<string> retVal = new List<string>();
			foreach (GoodUpgradeDescEntry entry in Entries) {
				if (entry.Type == GoodUpgradeDescEntry.EntryType.WOKey) {
					for (int i = 0; i < entry.Num; i++) {
						retVal.Add(entry.Key);
					}
				}
			}
			return retVal;
		}
	}

	public class GoodUpgradeDescEntry {
		public enum EntryType {
			Unknown,
			GoodKey,
			GoodType,
			WOKey,
			WOType,
		}

		/// <summary>
		/// Type is not saved; SetType rebuilds it from the Key prefix after loading.
		/// </summary>
		public GoodUpgradeDescEntry(Serializer serializer) {
			Num = serializer.GetInt();
			Key = serializer.GetString();
			SetType();
		}

		public GoodUpgradeDescEntry(System.Xml.XmlNode xml, int configSet) {
			Num = HelperFunctions.GetIntValueInElement(xml, "Num", 0, configSet);
			Key = HelperFunctions.GetStringValueInElement(xml, "Key", "Unknown", configSet);
			SetType();
		}

		public int Num { get; private set; }
		public string Key { get; private set; }
		public EntryType Type { get; private set; }

		public void Save(Serializer serializer) {
			serializer.Add(Num);
			serializer.Add(Key);
		}

		/// <summary>
		/// Classifies by prefix: good_, wo_, goodtype_ and wotype_. Anything else, including the
		/// "Unknown" XML default, is Unknown. The prefixes never overlap, so the order of checks
		/// doesn't change the result.
		/// </summary>
		private void SetType() {
			if (Key == null) {
				Type = EntryType.Unknown;
			} else if (Key.StartsWith("good_")) {
				Type = EntryType.GoodKey;
			} else if (Key.StartsWith("wo_")) {
				Type = EntryType.WOKey;
			} else if (Key.StartsWith("goodtype_")) {
				Type = EntryType.GoodType;
			} else if (Key.StartsWith("wotype_")) {
				Type = EntryType.WOType;
			} else {
				Type = EntryType.Unknown;
			}
		}
	}
}
