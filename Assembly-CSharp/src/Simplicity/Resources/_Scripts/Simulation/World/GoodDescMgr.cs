using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LanleVo.Simulation {
	public class GoodDescMgr
	{
		private const string HarvestableKey = "__harvestable__";
		private readonly Dictionary<string, GoodDescPackage> _goodDescsLookup = new Dictionary<string, GoodDescPackage>();
		private readonly Dictionary<GoodType, List<GoodDescPackage>> _lookupByType = new Dictionary<GoodType, List<GoodDescPackage>>();
				
		public GoodDescMgr(Serializer serializer)
		{
			_goodDescsLookup = new Dictionary<string, GoodDescPackage>();
			_lookupByType = new Dictionary<GoodType, List<GoodDescPackage>>();
			
			int numGoodDescs = serializer.GetInt();
			AllGoodPackages = new List<GoodDescPackage>(numGoodDescs);
			for (int i = 0; i < numGoodDescs; i++)
			{
				GoodDescPackage goodDesc = new GoodDescPackage(this, serializer);
				AllGoodPackages.Add(goodDesc);
				_goodDescsLookup[goodDesc.Key] = goodDesc;
				if (goodDesc.Key == "good_junk")
				{
					JunkPackage = goodDesc;
				}

				List<GoodDescPackage> goodList;
				if (!_lookupByType.TryGetValue(goodDesc.GoodType, out goodList))
				{
					goodList = new List<GoodDescPackage>();
					_lookupByType[goodDesc.GoodType] = goodList;
				}
				goodList.Add(goodDesc);
			}

			SetupPostLoad();
		}

		public GoodDescMgr(XmlNode packagesElem, XmlNode goodsElem, int configSet)
		{
			_goodDescsLookup = new Dictionary<string, GoodDescPackage>();
			_lookupByType = new Dictionary<GoodType, List<GoodDescPackage>>();
			AllGoodPackages = new List<GoodDescPackage>();

			XmlNodeList packages = packagesElem.SelectNodes("GOODPACKAGE");
			if (packages != null)
			{
				foreach (XmlNode pkgNode in packages)
				{
					XmlElement elem = (pkgNode as XmlElement);

					//Exclude GOODPACKAGE elements that are not marked Active. This implementation
					//really needs to move into LanleVo code though
					if(false == (HelperFunctions.GetBoolValueInElement(elem, "Active", false, configSet))) {
						continue;
					}

					GoodDescPackage pkg = new GoodDescPackage(pkgNode, goodsElem, configSet);

					if (!pkg.IsActive)
						continue;

					AllGoodPackages.Add(pkg);
					_goodDescsLookup[pkg.Key] = pkg;
					if (pkg.Key == "good_junk")
					{
						JunkPackage = pkg;
					}

					List<GoodDescPackage> goodList;
					if (!_lookupByType.TryGetValue(pkg.GoodType, out goodList))
					{
						goodList = new List<GoodDescPackage>();
						_lookupByType[pkg.GoodType] = goodList;
					}
					goodList.Add(pkg);
				}  // for each good package
			}  // if packages

			SetupPostLoad();
		}
		
		public List<GoodDescPackage> AllGoodPackages { get; private set; }

		public GoodDescPackage JunkPackage { get; private set; }

		public void Save(Serializer serializer)
		{
			serializer.Add(AllGoodPackages.Count);
			foreach (GoodDescPackage goodDesc in AllGoodPackages)
			{
				goodDesc.Save(serializer);
			}
		}

		private void SetupPostLoad()
		{
			AllGoodPackages.Sort(delegate(GoodDescPackage info1, GoodDescPackage info2)
			                     {
				                     if (info1.DefaultValue < info2.DefaultValue)
				                     {
					                     return 1;
				                     }
				                     if (info1.DefaultValue > info2.DefaultValue)
				                     {
					                     return -1;
				                     }

				                     return 0;
			                     });

			_recipeMap = new Dictionary<string, List<GoodDescPackage>>(AllGoodPackages.Count);
			foreach (GoodDescPackage pack in AllGoodPackages)
			{
				GoodDescPackage stupid = pack;
				GoodDesc gd = pack.GetDefaultGoodDesc();
				// Creates an entry the main recipe map. If the dictionary doesn't have an entry for the key in question,
				// one gets created.
				Action<string> updateMap = key =>
				                           {
					                           if (!_recipeMap.ContainsKey(key))
					                           {
						                           _recipeMap[key] = new List<GoodDescPackage>();
					                           }
					                           // Stick the crafted good package onto the end of the list.
					                           // (Though note that we early out if the last entry in the map is the same crafted package.)
					                           if (!_recipeMap[key].Any() || _recipeMap[key].Last() != stupid)
					                           {
						                           _recipeMap[key].Add(stupid);
					                           }
				                           };
				// If the good has a recipe, iterate over all the ingredients in all the level-aware versions of that
				// good.
				if (gd.Recipe.Ingredients.Any())
				{
					// We use the current good desc dictionary so that we can get out the dynamic versions of the recipes
					// - i.e. the recipes that adhere to the alteration rules.
					var cgd = pack.GetCurrentGoodDescsDictionary();
					foreach (GoodDesc good in cgd.Values)
					{
						// Iterate over the ingredients, and update the map for that ingredient and crafted good.
						foreach (GoodRecipeIngredient ingred in good.Recipe.Ingredients)
						{
							updateMap(ingred.GoodKey);
						}
					}
				}
				// Maybe this should be less hard coded....
				else if(gd.Key != "good_junk" && gd.Key != "goodtype_crystal" && gd.Key != "good_amber")
				{
					updateMap(HarvestableKey);
				}
			}
		}

		public GoodDesc GetGoodDesc(string goodKey, string subKey)
		{
			GoodDescPackage goodDescPackage = LookupGoodsDescPackage(goodKey);
			if (goodDescPackage == null)
			{
				return null;
			}

			GoodDesc goodDesc = goodDescPackage.GetGoodDesc(subKey);
			if (goodDesc == null)
			{
				return null;
			}

			return goodDesc;
		}

		public IEnumerable<GoodDesc> GetRecipesWithGoodAsIngredient(PrinceDescription princeDesc, string goodKey)
		{
			// This is sure to get used a zillion times for every character creation. This is tough to carve up,
			// but it should be OK, in the best cases this returns immediately with 0 allocations, and in the worst
			// a few (# goods w/ given good as ingredient).
			// The most expensive bit is pulling out the dynamic descriptions, but because we're simply enumerating
			// over a collection we require less overhead than if we sorted....
			if (!_recipeMap.ContainsKey(goodKey))
			{
				return null;
			}

			var crafteds = new List<GoodDesc>();

			foreach (GoodDescPackage gdp in _recipeMap[goodKey])
			{
				// If we don't have a prince desc - which really only happens on load - we use the highest possible
				// level. As this is a sim side only operation there's no real harm in that.
				// I Could alternatively return NULL here, but this seems kinda safer...?
				int level = Int32.MaxValue;
				if(princeDesc != null)
				{
					PrinceRecipeLevelInfoEntry info = princeDesc.PrinceRecipeLevelInfo.GetCurrentGoodInfo(this, gdp.Key);
					level = info.GoodLevel;
				}
				var alterations = gdp.GetGoodDescsForLevel(level);

				foreach (GoodDesc good in alterations)
				{
					// Make sure the current version's recipe has the ingredient we're looking for.
					if (good.Recipe.Ingredients.Find(ing => ing.GoodKey == goodKey) == null)
					{
						continue;
					}

					crafteds.Add(good);
				}
			}
			return crafteds;
		}

		public IEnumerable<GoodDescPackage> GetHarvestableIngredients()
		{
			if(!_recipeMap.ContainsKey(HarvestableKey))
			{
				return null;
			}

			return _recipeMap[HarvestableKey];
		}

		public IEnumerable<GoodDescPackage> GetCrystals()
		{
			if (!_recipeMap.ContainsKey(HarvestableKey))
			{
				return null;
			}

			return _recipeMap[HarvestableKey].Where(good => good.GoodType == GoodType.Crystal);
		}

		public GoodDescPackage LookupGoodsDescPackage(string key) {
			GoodDescPackage goodDesc;
			return _goodDescsLookup.TryGetValue(key, out goodDesc) ? goodDesc : null;
		}

		public IEnumerable<GoodDescPackage> GetGoodDescsOfType(GoodType goodType)
		{
			List<GoodDescPackage> goodList;
			return _lookupByType.TryGetValue(goodType, out goodList) ? goodList : null;
		}

		private Dictionary<string, List<GoodDescPackage>> _recipeMap;
	}
}
