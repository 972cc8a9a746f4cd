/*
 * TargetDesc names what an effect applies to with a single string key and derives a TargetType
 * from its prefix or exact value; only the key is saved, and the type is recomputed whenever an
 * instance is built. FillWithValueModifiables turns the target into the ValueModifiable objects
 * for one property name, looking on the game config, on one or all world object or good packages,
 * or on every package of a type. Each package adds the modifiables of the descriptions in its
 * current dictionary, and the caller's HashSet keeps each one once.
 */
using PlayerIOClient;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LanleVo.Simulation
{
    public class TargetDesc
    {
        /// <summary>
        /// Copies by parsing the other instance's key again, so the type is derived rather than
        /// copied.
        /// </summary>
        public TargetDesc(TargetDesc other)
        {
            InitWithKey(other.Key);
        }


        public TargetDesc(Serializer serializer)
        {
            InitWithKey(serializer.GetString());
        }


        public TargetDesc(string key)
        {
            InitWithKey(key);
        }


        public TargetType TargetType { get; private set; }
        public string Key { get; private set; }


        public void Save(Serializer serializer)
        {
            serializer.Add(Key);
        }


        /// <summary>
        /// Prefixes do not overlap, since wotype_ does not start with wo_ and goodtype_ does not
        /// start with good_, so the order of tests does not change the result. A key matching none
        /// leaves TargetType at its default, and a null key throws on StartsWith.
        /// </summary>
        void InitWithKey(string key)
        {
            Key = key;
            if (key.StartsWith("wo_"))
                TargetType = TargetType.WOKey;
            else if (key.StartsWith("good_"))
                TargetType = TargetType.GoodKey;
            else if (key.StartsWith("wotype_"))
                TargetType = TargetType.WOType;
            else if (key.StartsWith("goodtype_"))
                TargetType = TargetType.GoodType;
            else if (key == "player")
                TargetType = TargetType.Player;
            else if (key == "game")
                TargetType = TargetType.Game;
            else if (key == "all_goods")
                TargetType = TargetType.AllGoods;
        }


        /// <summary>
        /// Adds to valueModifiablesSet and never clears it, so several targets can be gathered into
        /// one set. A Player target adds nothing, and a TargetType without a case throws.
        /// </summary>
        public void FillWithValueModifiables(Config config, string propertyName, System.Collections.Generic.HashSet<ValueModifiable> valueModifiablesSet)
        {
            switch (TargetType)
            {
                case TargetType.Player: // there are no modifiables attached to players.
                    break;

                case TargetType.Game:
                    ValueModifiable valueModifiableOnGame = config.GetValueModifiable(propertyName);
                    if (valueModifiableOnGame != null)
                        valueModifiablesSet.Add(valueModifiableOnGame);
                    break;

                case TargetType.WOType:
                {
                    // Every package of the type is scanned, and each non-null description in its
                    // current dictionary is asked for the property.
                    var packages = config.WODescMgr.GetWODescsOfType(Key);
                    foreach (var package in packages)
                    {
                        var dict = package.GetCurrentWODescsDictionary();
                        foreach (var kvp in dict)
                        {
                            ModifiableProvider modifiableProvider = kvp.Value;
                            if (modifiableProvider != null)
                            {
                                ValueModifiable valueModifiable = modifiableProvider.GetValueModifiable(propertyName);
                                if (valueModifiable != null)
                                    valueModifiablesSet.Add(valueModifiable);
                            }
                        }
                    }
                }
                    break;

                case TargetType.GoodType:
                    // The key is converted to a good type before lookup; a null result is passed
                    // to Assert.Test and then skipped.
                    var goodDescs = config.GoodDescMgr.GetGoodDescsOfType(GoodDesc.GoodTypeFromString(Key));
                    Assert.Test(goodDescs != null, "no goodtype packages for "+Key);

                    if (goodDescs != null)
                    {
                        foreach (var goodPackage in goodDescs)
                        {
                            var descs = goodPackage.GetCurrentGoodDescsDictionary();
                            foreach (var kvp in descs)
                            {
                                ModifiableProvider modifiableProvider = kvp.Value;
                                if (modifiableProvider != null)
                                {
                                    ValueModifiable valueModifiable = modifiableProvider.GetValueModifiable(propertyName);
                                    if (valueModifiable != null)
                                        valueModifiablesSet.Add(valueModifiable);
                                }
                            }
                        }
                    }
                    break;

                case TargetType.WOKey:
                {
                    // Looks up one package by key; an unknown key adds nothing.
                    WODescPackage package = config.WODescMgr.GetWODescPackage(Key);
                    if (package != null)
                    {
                        var dict = package.GetCurrentWODescsDictionary();

                        foreach (var kvp in dict)
                        {
                            ModifiableProvider modifiableProvider = kvp.Value;
                            if (modifiableProvider != null)
                            {
                                ValueModifiable valueModifiable = modifiableProvider.GetValueModifiable(propertyName);
                                if (valueModifiable != null)
                                    valueModifiablesSet.Add(valueModifiable);
                            }
                        }
                    }
                }
                    break;

                case TargetType.GoodKey:
                {
                    // Looks up one good package by key; an unknown key adds nothing.
                    GoodDescPackage good = config.GoodDescMgr.LookupGoodsDescPackage(Key);
                    if (good != null)
                    {
                        var dict = good.GetCurrentGoodDescsDictionary();

                        foreach (var kvp in dict)
                        {
                            var modifiableProvider = kvp.Value;
                            if (modifiableProvider != null)
                            {
                                var valueModifiable = modifiableProvider.GetValueModifiable(propertyName);
                                if (valueModifiable != null)
                                    valueModifiablesSet.Add(valueModifiable);
                            }
                        }
                    }
                }
                    break;

                case TargetType.AllWOs:
                {
                    // Walks every world object package with no filter on type or tier.
                    var allPackages = config.WODescMgr.AllWODescPackages;
                    foreach (WODescPackage package in allPackages)
                    {
                        var dict = package.GetCurrentWODescsDictionary();
                        foreach (var kvp in dict)
                        {
                            ModifiableProvider modifiableProvider = kvp.Value;
                            if (modifiableProvider != null)
                            {
                                ValueModifiable valueModifiable = modifiableProvider.GetValueModifiable(propertyName);
                                if (valueModifiable != null)
                                    valueModifiablesSet.Add(valueModifiable);
                            }
                        }
                    }
                }
                    break;

                case TargetType.AllGoods:
                {
                    // Walks every good package, the target chosen by the all_goods key.
                    var allPackages = config.GoodDescMgr.AllGoodPackages;
                    foreach (var package in allPackages)
                    {
                        var dict = package.GetCurrentGoodDescsDictionary();
                        foreach (var kvp in dict)
                        {
                            var modifiableProvider = kvp.Value;
                            if (modifiableProvider != null)
                            {
                                var valueModifiable = modifiableProvider.GetValueModifiable(propertyName);
                                if (valueModifiable != null)
                                    valueModifiablesSet.Add(valueModifiable);
                            }
                        }
                    }
                }
                    break;

                default:
                    // Reached for any TargetType value without a case above.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
