/*
 * Fetches a map's saved binary from the server, rebuilds its config and map from it, and builds a
 * server-side Game. It then tallies what the world holds and draws the results as Unity
 * immediate-mode columns in a scroll view. The tallies cover goods needed by towers and shrine
 * offerings, harvestable pools with and without forced modifiers, and counts of totems and
 * shrines. GenerateData fills _game and Response from the fetch callback, and DoGUI reads _game,
 * so DoGUI needs a callback that ended in "Success" first. Every DoGUI call rebuilds its tallies
 * from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LanleVo.Simulation
{
    class MapDescResourceData_GUI
    {
        MapDesc _mapDesc;
        Game _game;
        Config _config;

        /// <summary>
        /// Set to empty by GenerateData, then to "Success" or a short reason the game could not be
        /// built by each exit of the callback.
        /// </summary>
        public string Response = string.Empty;

        public MapDescResourceData_GUI(MapDesc mapDesc, Config config)
        {
            _mapDesc = mapDesc;
            _config = config;
        }

        public void GenerateData()
        {
            Response = string.Empty;
            Globals.ConnectionMgr.GetMapDescBinary(_mapDesc.Key, delegate (Serializer serializer)
            {
                if (serializer == null)
                {
                    Response = "Map not saved?";
                    return;
                }
                // The stream holds, in order, the save version, the embedded config bytes, the
                // MapDesc, a flag for saved world data and, when the flag is set, that data's own
                // version and bytes. The reads must follow this order.
                serializer.SaveVersion = (SaveVersion)serializer.GetInt();
                byte[] innerBytes = serializer.GetSubBytes();
                // The config embedded in the saved map replaces the one given to the constructor,
                // just as the reloaded MapDesc below replaces _mapDesc.
                _config = Config.LoadFromBytes(innerBytes, false);
                _mapDesc = new MapDesc(serializer);
                bool physicalAreaDataExists = serializer.GetBoolean();

                // Saved data without the flag gives "UseSavedWorld flag changed?", and the flag
                // without data gives "Need Initial Save". In both cases no Game is built and _game
                // keeps its earlier value.
                if (physicalAreaDataExists != _mapDesc.UseSavedWorld)
                {
                    Response = physicalAreaDataExists ? "UseSavedWorld flag changed?" : "Need Initial Save";
                    return;
                }

                MapShortDesc mapDescShort = new MapShortDesc(_mapDesc);
                // The int argument is the low 32 bits of the current UTC tick count, since C#
                // casts unchecked by default.
                GameDescription gameDesc = new GameDescription("ResourceTest_GameID", "Pub", mapDescShort, (int)DateTime.UtcNow.Ticks);
                
                // After the check above both values are equal, so this branch runs exactly when
                // saved world data follows in the stream.
                if (_mapDesc.UseSavedWorld && physicalAreaDataExists)
                {
                    SaveVersion versionOfData = (SaveVersion)serializer.GetInt();
                    // The world bytes carry their own save version, read just before them. That
                    // version is set on the inner serializer rather than taken from the outer one.
                    ByteSerializer s = new ByteSerializer(serializer.GetSubBytes(), false);
                    s.SaveVersion = versionOfData;
                    _game = new Game(GameUseFlags.IsServer, gameDesc, _config, _mapDesc, s, false, null);
                }
                else
                {
                    _game = new Game(GameUseFlags.IsServer, gameDesc, _config, _mapDesc, null);
                }
                Response = "Success";

            });
        }

        public void DoGUI(GUIDataHelper guiDataHelper)
        {
            GUIDataHelper.GUIScrollData scrollData = guiDataHelper.GetScrollData("Resources");
            scrollData.ScrollVector = GUILayout.BeginScrollView(scrollData.ScrollVector);

            var towerGoodToCount = new Dictionary<string, int>();
            var shrineGoodToCount = new Dictionary<string, int>();
            var availToCount = new Dictionary<string, int>();
            var poolSizes = new Dictionary<string, int>();
            var withShrines = new Dictionary<string, int>();
            var shrineCounts = new Dictionary<string, int>();
            var totemCounts = new Dictionary<string, int>();

            // Because of the else-if order, an object matching several types is counted only under
            // the first match: tower, totem, shrine, then harvestable.
            foreach (WorldObject wo in _game.WorldObjectsMgr.AllWorldObjects)
            {
                WOIceTower tower = wo as WOIceTower;
                WOAltar altar = wo as WOAltar;
                WOTotem totem = wo as WOTotem;
                WOHarvestable harvestable = wo as WOHarvestable;
                if (tower != null)
                {
                    string key = tower.DesiredGood;
                    GoodDescPackage goodDescPackage = _config.GoodDescMgr.LookupGoodsDescPackage(key);
                    // Every tower passes the same dictionary, so whatever GetResourcesRequired
                    // records for each one lands in a single table. Shrine offerings do the same
                    // with shrineGoodToCount.
                    goodDescPackage.GetResourcesRequired(_config, towerGoodToCount);
                }
                else if (totem != null)
                {
                    if (totemCounts.ContainsKey(totem.WODesc.DisplayName))
                    {
                        totemCounts[totem.WODesc.DisplayName]++;
                    }
                    else
                    {
                        totemCounts[totem.WODesc.DisplayName] = 1;
                    }
                }
                else if (altar != null)
                {
                    if (shrineCounts.ContainsKey(altar.WODesc.DisplayName))
                    {
                        shrineCounts[altar.WODesc.DisplayName]++;
                    }
                    else
                    {
                        shrineCounts[altar.WODesc.DisplayName] = 1;
                    }
                    foreach (AltarBlock blockDesc in altar.Offerings)
                    {
                        string key = blockDesc.GoodKey;
                        GoodDescPackage goodDescPackage = _config.GoodDescMgr.LookupGoodsDescPackage(key);
                        goodDescPackage.GetResourcesRequired(_config, shrineGoodToCount);
                        
                    }
                }
                else if (harvestable != null)
                {
                    if (!harvestable.WODesc.IsHarvestable)
                    {
                        continue;
                    }
                    string key = harvestable.WODesc.HarvestingDesc.GivesKey;
                    GoodDescPackage p = harvestable.WODesc.HarvestingDesc.GetGivesPackage(_config.GoodDescMgr);
                    // Gives with no good package, and crystal goods, are all pooled under the
                    // single "goodtype_crystal" key.
                    if (p == null || p.GoodType == GoodType.Crystal)
                    {
                        key = "goodtype_crystal";
                    }
                    if (!availToCount.ContainsKey(key)) availToCount[key] = 1;
                    else availToCount[key]++;
                    // Pool sizes come only from the first harvestable seen for a key; later ones
                    // only raise availToCount. The totals below therefore assume every node of a
                    // key has that pool.
                    if (!poolSizes.ContainsKey(key))
                    {
                        poolSizes[key] = harvestable.GetRemainingHarvests(_game);

                        // The second read runs with modifiers forced on to get the "With Shrines"
                        // size. GlobalModifierState is incremented after each toggle of the flag,
                        // and the flag is set back to false before the loop moves on.
                        Modifier.ForceModifiersActive = true;
                        _game.WorldObjectsMgr.GlobalModifierState++;
                        withShrines[key] = harvestable.GetRemainingHarvests(_game);
                        Modifier.ForceModifiersActive = false;
                        _game.WorldObjectsMgr.GlobalModifierState++;
                    }
                }
            }

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();
            GUILayout.Label("Tower goods");
            foreach (string s in towerGoodToCount.Keys.OrderBy(s => s))
            {
                // Shows only the part after the first underscore, so "goodtype_crystal" appears as
                // "crystal". Keys therefore need an underscore here.
                GUILayout.Label(string.Format(" {0}: {1}\n",s.Split('_')[1], towerGoodToCount[s]));
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            GUILayout.Label("Shrine goods");
            foreach (string s in shrineGoodToCount.Keys.OrderBy(s => s))
            {
                GUILayout.Label(string.Format(" {0}: {1}\n", s.Split('_')[1], shrineGoodToCount[s]));
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            GUILayout.Label("Avail At Start");
            foreach (string s in availToCount.Keys.OrderBy(s => s))
            {
                // The total is node count times pool size, so 3 nodes with a pool of 4 show "12
                // (3x4)". poolSizes and withShrines gain an entry whenever availToCount first gets
                // a key, so both lookups always find one.
                GUILayout.Label(string.Format(" {0}: {1} ({2}x{3})\n", s.Split('_')[1], availToCount[s] * poolSizes[s], availToCount[s], poolSizes[s]));
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            GUILayout.Label("With Shrines");
            foreach (string s in availToCount.Keys.OrderBy(s => s))
            {
                GUILayout.Label(string.Format(" {0}: {1} ({2}x{3})\n", s.Split('_')[1], availToCount[s] * withShrines[s], availToCount[s], withShrines[s]));
            }
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical();
            GUILayout.Label("Totems");
            foreach (string s in totemCounts.Keys.OrderBy(s => s))
            {
                GUILayout.Label(string.Format(" {0}: {1}\n", s, totemCounts[s]));
            }
            GUILayout.EndVertical();

            GUILayout.BeginVertical();
            GUILayout.Label("Shrines");
            foreach (string s in shrineCounts.Keys.OrderBy(s => s))
            {
                GUILayout.Label(string.Format(" {0}: {1}\n", s, shrineCounts[s]));
            }
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();

            GUILayout.EndScrollView();
        }
    }
}
