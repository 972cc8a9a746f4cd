/*
 * Represents a gold amount held in a ValueModifiable, so GetGold returns the stored base value
 * while GetGoldModified asks the ValueModifiable for the current value for a player. Instances
 * come from defaults, copies, XML config, save data, or cost formulas built from a base cost and a
 * per-step cost.
 */
using System;
using System.Xml;
using UnityEngine;
using PlayerIOClient;

namespace LanleVo.Simulation
{
	public class CurrencySetWO : CurrencySet
	{
		private readonly ValueModifiable _goldModifiable;

		public CurrencySetWO()
		{
			_goldModifiable = new ValueModifiable(0);
		}

		public CurrencySetWO(CurrencySetWO other)
		{
			// Only the source's OrigValue is passed to the new ValueModifiable.
			_goldModifiable = new ValueModifiable(other._goldModifiable.OrigValue);
		}

		public CurrencySetWO(Serializer serializer)
		{
			_goldModifiable = new ValueModifiable(serializer);
			if (serializer.SaveVersion < SaveVersion.GoldQuantumS1800LF09)
			{
				serializer.GetInt();
			}
		}

		public CurrencySetWO(XmlNode xml, int configSet)
		{
			if (xml == null)
			{
				_goldModifiable = new ValueModifiable(0);
				return;
			}

			XmlNodeList xmlList = xml.SelectNodes("Currency");
			if (xmlList == null)
			{
				_goldModifiable = new ValueModifiable(0);
				return;
			}

			foreach (XmlNode node in xmlList)
			{
				string numStr = HelperFunctions.GetStringValueInElement(node, "Num", null, configSet);
				if (string.IsNullOrEmpty(numStr))
				{
					continue;
				}

				int num = Convert.ToInt32(numStr);
				if (num == 0)
				{
					continue;
				}

				string type = HelperFunctions.GetStringValueInElement(node, "Type", null, configSet);
				if (string.IsNullOrEmpty(type))
				{
					continue;
				}

				switch (type)
				{
					case "Gold":
						_goldModifiable = new ValueModifiable(num);
						break;

					default:
						break;
				}
			}

			// Reached when no node had a nonzero Gold entry; the field is readonly, so the
			// constructor is the last place it can be given a value.
			if (_goldModifiable == null)
			{
				_goldModifiable = new ValueModifiable(0);
			}
		}

		public CurrencySetWO(ValueModifiable baseCost, ValueModifiable incrementCost, int numIncrements, int playerIndex)
		{
			// Cost is base plus increment times step count; for example, base 100, increment 20
			// and 3 increments give 160.
			_goldModifiable = new ValueModifiable(baseCost.GetCurrValue(null, playerIndex) + incrementCost.GetCurrValue(null, playerIndex) * numIncrements);
		}

		public CurrencySetWO(ValueModifiable baseCost, ValueModifiable incrementCost, int numIncrements, int playerIndex, int numExtra)
		{
			// Sums the price of numExtra+1 consecutive purchases starting at step numIncrements:
			// with base 100, increment 20, numIncrements 3 and numExtra 1, the cost is 200 + 20*3
			// + 20*4 = 340.
			int cost = baseCost.GetCurrValue(null, playerIndex) * (numExtra + 1);
			for (int i = 0; i <= numExtra; i++)
			{
				cost += incrementCost.GetCurrValue(null, playerIndex) * (numIncrements + i);
			}

			_goldModifiable = new ValueModifiable(cost);
		}

		public int GetGold()
		{
			return _goldModifiable.OrigValue;
		}

		public int GetGoldModified(int playerIndex)
		{
			return _goldModifiable.GetCurrValue(null, playerIndex, null, 0);
		}

		public ValueModifiable GoldModifiable
		{
			get { return _goldModifiable; }
		}

		public void ResetModifiables()
		{
		}

		public void Save(Serializer serializer)
		{
			_goldModifiable.Save(serializer);
		}

		public void Modify(Modifier modifier)
		{
		}
	}
}
