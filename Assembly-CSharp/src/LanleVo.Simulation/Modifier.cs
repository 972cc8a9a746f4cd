/*
 * Describes one configured effect that shifts a value, built either from a config XML node or read
 * back from a Serializer. AddModifier turns the modifier type into a property name, lets each
 * target description gather matching ValueModifiable instances, and registers itself on each of
 * them together with the terrain object that owns it. When a value is evaluated, ModifyValue
 * checks that the owner's modifiers are active and applies the scope rules. It then hands off to
 * DoActualModification, which adds Value to a running addend or Value/100 to a running factor.
 * Description text is built on first request from placeholders and cached.
 */
#region

using System;
using System.Collections.Generic;
using JetBrains.Annotations;

#endregion

namespace LanleVo.Simulation {
    public class Modifier {
        /// <summary>
        /// Raw operands from config; Value is derived from them, and both are saved and offered as
        /// description placeholders.
        /// </summary>
        private readonly int _value1;
        private readonly int _value2;
        /// <summary>
        /// Selects how _value1 and _value2 combine into Value in the XML constructor; it is
        /// otherwise only saved and reloaded.
        /// </summary>
        private readonly OperatorType _operatorType;
        private readonly string _rawDescription;
        /// <summary>
        /// Target descriptions decide which ValueModifiable instances AddModifier registers on; the
        /// constructors never leave it null.
        /// </summary>
        [NotNull] private readonly List<TargetDesc> _targetDescs;

        /// <summary>
        /// Static, so it affects every Modifier at once: it skips the active-cycle check, and
        /// modifiers with LocalPlayer scope then apply to nobody.
        /// </summary>
        public static bool ForceModifiersActive = false;


        // _cachedDescription isn't saved because it's cached (and constructed lazily)
        private string _cachedDescription;
        /// <summary>
        /// Combined amount applied by DoActualModification; for percent types it is a whole-number
        /// percent, so 25 means plus 0.25 on the factor.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// Read, saved and shown through the Duration placeholders here; nothing in this class
        /// counts it down.
        /// </summary>
        public int DurationInCycles { get; private set; }
        public ModifierScope ModifierScope { get; private set; }

        public enum Type {
            Unknown, //this should never generally happen; it would indicate a config error.

            IncreaseMaxHarvests, //is by addition
            ModifyCostByPercent,
            ModifyCostIncrementByPercent,
            ModifyNumTicksInMoveCycleByPercent,
            ModifyValueOfGoodByPercent,
        }

        public Type ModifierType { get; private set; }

        #region functions which modify values

        /// <summary>
        /// The returned name is what TargetDesc.FillWithValueModifiables matches against; Unknown
        /// gives null, and a value outside the enum throws ArgumentOutOfRangeException.
        /// </summary>
        [ContractAnnotation("type:null => halt")]
        private static string GetPropertyNameFromType(Type type) {
            switch (type) {
                case Type.Unknown:
                    return null;
                case Type.IncreaseMaxHarvests:
                    return "MaxHarvests";
                case Type.ModifyCostByPercent:
                    return "Cost";
                case Type.ModifyCostIncrementByPercent:
                    return "CostIncrement";
                case Type.ModifyNumTicksInMoveCycleByPercent:
                    return "NumTicksInMoveCycle";
                case Type.ModifyValueOfGoodByPercent:
                    return "Value";
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// IncreaseMaxHarvests is the only additive type; the four other known types are
        /// percent-based, and Unknown gives None, which changes nothing.
        /// </summary>
        private static ModifiableValueType GetModifiableValueType(Type type) {
            switch (type) {
                case Type.Unknown:
                    return ModifiableValueType.None;
                case Type.IncreaseMaxHarvests:
                    return ModifiableValueType.ByAddition;
                case Type.ModifyCostByPercent:
                    return ModifiableValueType.ByPercent;
                case Type.ModifyCostIncrementByPercent:
                    return ModifiableValueType.ByPercent;
                case Type.ModifyNumTicksInMoveCycleByPercent:
                    return ModifiableValueType.ByPercent;
                case Type.ModifyValueOfGoodByPercent:
                    return ModifiableValueType.ByPercent;
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Several modifiers share the same addend and factor, so percent modifiers add to each
        /// other rather than compound: two of 25 move the factor from 1 to 1.5, not 1.5625.
        /// </summary>
        private void DoActualModification(ref float addend, ref float factor) {
            switch (GetModifiableValueType(ModifierType)) {
                case ModifiableValueType.None:
                    break;
                case ModifiableValueType.ByAddition:
                    addend += Value;
                    break;
                case ModifiableValueType.ByPercent:
                    // Float division keeps fractions and signs, so a Value of -10 lowers the
                    // factor by 0.1.
                    factor += (Value / 100f);
                    break;
                case ModifiableValueType.ByDirect:
                    Assert.Test(false, "ByDirect not current supported in modifiers");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void ModifyValue(World world, TerrainObject terrainObject, int playerIndex, WorldLoc loc,
            int cycleIncrement, ref float addend, ref float factor) {
            // An owner whose modifiers are inactive for this cycle contributes nothing, unless the
            // static override is set.
            if (!ForceModifiersActive && !terrainObject.ModifiersActive(cycleIncrement)) {
                return;
            }

            // AllPlayers scope applies regardless of which player is asking.
            if (ModifierScope == global::LanleVo.Simulation.ModifierScope.AllPlayers) {
                DoActualModification(ref addend, ref factor);
            } else if (ModifierScope == global::LanleVo.Simulation.ModifierScope.LocalPlayer) {
                // Under the static override, per-player modifiers are dropped entirely instead of
                // being applied to everyone.
                if (ForceModifiersActive) {
                    return;
                }

                var altar = terrainObject as WOAltar;
                // For an altar in a game whose description version is 680 or higher, any
                // contributing player gets the effect; otherwise only the owning player does.
                if (altar != null && (int)world.Game.GameDescription.Version >= 680) {
                    // modern version: only contributing players get the modification
                    if (!altar.IsContributing(playerIndex)) {
                        return;
                    }
                } else {
                    // legacy version
                    if (terrainObject.PlayerIndex != playerIndex) {
                        // only the player owning the altar gets the modification
                        return;
                    }
                }

                DoActualModification(ref addend, ref factor);
            } else if (ModifierScope == global::LanleVo.Simulation.ModifierScope.Adjacent) {
                // Adjacent scope applies only when the location being evaluated borders the owning
                // object; any other scope, such as Unknown, changes nothing.
                if (!terrainObject.IsAdjacentToLocation(world, loc)) {
                    return;
                }

                DoActualModification(ref addend, ref factor);
            }
        }

        #endregion

        public void AddModifier(Config config, TerrainObject to) {
            // A HashSet of ValueModifiable, which overrides no equality here, so an instance
            // matched by several targets is registered once.
            var modifiables = new HashSet<ValueModifiable>();
            string propName = GetPropertyNameFromType(ModifierType);
            foreach (TargetDesc td in _targetDescs) {
                td.FillWithValueModifiables(config, propName, modifiables);
            }
            foreach (ValueModifiable vm in modifiables) {
                vm.AddModifier(to, this);
            }
        }

        /// <summary>
        /// Target descriptions are copied one by one, so the copy owns its own list; the cached
        /// description is not copied and is rebuilt on demand.
        /// </summary>
        public Modifier(Modifier other) {
            ModifierType = other.ModifierType;
            Value = other.Value;
            _value1 = other._value1;
            _value2 = other._value2;
            _operatorType = other._operatorType;
            _rawDescription = other._rawDescription;
            DurationInCycles = other.DurationInCycles;
            ModifierScope = other.ModifierScope;
            _targetDescs = new List<TargetDesc>(other._targetDescs.Count);
            foreach (TargetDesc td in other._targetDescs) {
                _targetDescs.Add(new TargetDesc(td));
            }
        }

        /// <summary>
        /// Reads fields in the same order Save writes them. Value is read as stored rather than
        /// recomputed from the operands.
        /// </summary>
        public Modifier(Serializer serializer) {
            try {
                // An unrecognised type name falls back to Unknown instead of failing the load,
                // while unknown scope or operator names below still make Enum.Parse throw.
                ModifierType = (Type)Enum.Parse(typeof(Type), serializer.GetString());
            } catch (Exception) {
                ModifierType = Type.Unknown;
            }
            ModifierScope = (ModifierScope)Enum.Parse(typeof(ModifierScope), serializer.GetString());
            Value = serializer.GetInt();
            _value1 = serializer.GetInt();
            _value2 = serializer.GetInt();
            _operatorType = (OperatorType)Enum.Parse(typeof(OperatorType), serializer.GetString());
            _rawDescription = serializer.GetString();
            DurationInCycles = serializer.GetInt();

            int numTargets = serializer.GetInt();
            _targetDescs = new List<TargetDesc>(numTargets);
            for (int i = 0; i < numTargets; ++i) {
                _targetDescs.Add(new TargetDesc(serializer));
            }
        }

        public Modifier(System.Xml.XmlNode node, int configSet) {
            Assert.Test(node != null);

            ModifierType = HelperFunctions.GetEnumValueInElement<Type>(node, "Function", Type.Unknown, configSet);
            _value1 = HelperFunctions.GetIntValueInElement(node, "Value1", 0, configSet);
            _value2 = HelperFunctions.GetIntValueInElement(node, "Value2", 0, configSet);
            _operatorType = HelperFunctions.GetEnumValueInElement(node, "Operator", OperatorType.None, configSet);
            // Example: Value1 3, Value2 4 with Multiply gives 12; Divide uses integer division, so
            // 7 and 2 give 3, and a Value2 of 0 throws DivideByZeroException. With no operator,
            // Value is just Value1.
            switch (_operatorType) {
                case OperatorType.Add:
                    Value = _value1 + _value2;
                    break;
                case OperatorType.Multiply:
                    Value = _value1 * _value2;
                    break;
                case OperatorType.Divide:
                    Value = _value1 / _value2;
                    break;
                default:
                    Value = _value1;
                    break;
            }
            DurationInCycles = HelperFunctions.GetIntValueInElement(node, "DurationInCycles", 0, configSet);
            _rawDescription = HelperFunctions.GetStringValueInElement(node, "Description", "No Description", configSet);
            ModifierScope = HelperFunctions.GetEnumValueInElement(node, "Scope", global::LanleVo.Simulation.ModifierScope.Unknown,
                configSet);

            // targets
            _targetDescs = new List<TargetDesc>();
            // Reads Target1, Target2 and so on until the first missing one, so with Target1 and
            // Target3 but no Target2 only Target1 is kept.
            for (int targetNum = 0;; ++targetNum) {
                string targetString = HelperFunctions.GetStringValueInElement(node, String.Format("Target{0}", targetNum + 1), null,
                    configSet);
                if (targetString == null) {
                    if (targetNum == 0) {
                        Log.LogWarning(LogCategory.Config, "No targets found for modifier");
                    }
                    break;
                }

                _targetDescs.Add(new TargetDesc(targetString));
            }
        }

        /// <summary>
        /// The order here is the contract with the Serializer constructor; types and scopes are
        /// stored as enum names, not numbers.
        /// </summary>
        public void Save(Serializer serializer) {
            serializer.Add(ModifierType.ToString());
            serializer.Add(ModifierScope.ToString());
            serializer.Add(Value);
            serializer.Add(_value1);
            serializer.Add(_value2);
            serializer.Add(_operatorType.ToString());
            // A null description is written as an empty string, so it reloads as empty rather than
            // null.
            serializer.Add(_rawDescription ?? string.Empty);
            serializer.Add(DurationInCycles);

            serializer.Add(_targetDescs.Count);
            foreach (TargetDesc td in _targetDescs) {
                td.Save(serializer);
            }
        }

        /// <summary>
        /// Lazily build the description as-needed and cache it.
        /// </summary>
        public string GetDescription() {
            if (_cachedDescription != null) {
                return _cachedDescription;
            }

            string raw = _rawDescription;
            _cachedDescription = BuildDescription(raw);
            return _cachedDescription;
        }

        /// <summary>
        /// Each recognised placeholder name is appended to indices, and every occurrence of that
        /// name in desc is replaced with its index, turning the text into a string.Format pattern.
        /// Text after a colon stays as the format spec. Example: "{Duration} cycles, +{Value:0}%"
        /// with DurationInCycles 3 and Value 20 becomes "{0} cycles, +{1:0}%", which formats to "3
        /// cycles, +20%".
        /// </summary>
        private string BuildDescription(string raw) {
            string desc = raw;
            // variables are in the form of (minus the quotes)
            // "{Name:whatever you want here}" or "{Name}"
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(desc,
                @"{([^{]*):[^{}]*}|{([^{]*)}");
            // Position in this list is the format index a placeholder was rewritten to, so entries
            // must be added in the same order as the replacements.
            var indices = new List<object>(2);
            // Matches come from the unmodified raw text, so later rewrites of desc don't change
            // which placeholders are visited.
            for (; match != System.Text.RegularExpressions.Match.Empty; match = match.NextMatch()) {
                // note: the first item is the whole match, then the groups which hold the variable name
                foreach (System.Text.RegularExpressions.Group group in match.Groups) {
                    // Group 0 is the whole match and never equals a known name, so only the
                    // captured name groups trigger a replacement.
                    bool success = true;
                    switch (group.Value) {
                        case "Value":
                            indices.Add(Value);
                            break;
                        case "Value1":
                            indices.Add(_value1);
                            break;
                        case "Value2":
                            indices.Add(_value2);
                            break;
                        case "DurationInCycles":
                        case "DurationInDays":
                        case "Duration":
                            indices.Add(DurationInCycles);
                            break;
                        default:
                            success = false;
                            break;
                    }
                    if (!success) {
                        continue;
                    }

                    desc = System.Text.RegularExpressions.Regex.Replace(desc, group.Value,
                        (indices.Count - 1).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            // A placeholder with an unrecognised name is left in place and is not a valid format
            // item, so string.Format throws FormatException for it.
            desc = string.Format(desc, indices.ToArray());
            return desc;
        }
    }
}
