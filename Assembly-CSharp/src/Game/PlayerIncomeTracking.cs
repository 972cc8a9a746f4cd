/*
 * Tracks each good's income over repeated cycles. Sales and trade bonuses add to current
 * dictionaries keyed by good, and EndCycle swaps current with last so the finished cycle can be
 * read through the Last properties. BeginCycle clears only the current dictionaries, so each cycle
 * must run BeginCycle, then the adds, then EndCycle. BuildReportString formats the last cycle as
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanleVo.Simulation
{
	/// <summary>
	/// Used to track the amount of income a player has made
	/// </summary>
	public class PlayerIncomeTrackingEntry
	{
		public int NumSold;
		public int Value;
		public int UnmodifiedValue;
	}

	public class PlayerIncomingTracking
	{
		/// <summary>
		/// Each Last dictionary is paired with a current one, and EndCycle exchanges the two in
		/// each pair.
		/// </summary>
		public Dictionary<string, PlayerIncomeTrackingEntry> LastTrackingDictionary { get; private set; }
		private Dictionary<string, PlayerIncomeTrackingEntry> _currTrackingDictionary;
		public Dictionary<string, PlayerIncomeTrackingEntry> LastTradeDictionary { get; private set; }
		private Dictionary<string, PlayerIncomeTrackingEntry> _currTradeDictionary;

		public PlayerIncomingTracking()
		{
			LastTrackingDictionary = new Dictionary<string, PlayerIncomeTrackingEntry>();
			_currTrackingDictionary = new Dictionary<string, PlayerIncomeTrackingEntry>();

			LastTradeDictionary = new Dictionary<string, PlayerIncomeTrackingEntry>();
			_currTradeDictionary = new Dictionary<string, PlayerIncomeTrackingEntry>();
		}

		public void BeginCycle()
		{
			_currTrackingDictionary.Clear();
			_currTradeDictionary.Clear();
		}

		/// <summary>
		/// Swaps the dictionaries rather than copying them. Afterwards the current dictionaries
		/// hold the cycle before last until BeginCycle clears them, and a caller still holding the
		/// old Last dictionary will see it emptied.
		/// </summary>
		public void EndCycle()
		{
			var temp = LastTrackingDictionary;
			LastTrackingDictionary = _currTrackingDictionary;
			_currTrackingDictionary = temp;

			temp = LastTradeDictionary;
			LastTradeDictionary = _currTradeDictionary;
			_currTradeDictionary = temp;
		}

		/// <summary>
		/// Creates an entry the first time a good appears; e.g. two sales of value 12 and 10, each
		/// with unmodified value 10, give Value 22, UnmodifiedValue 20 and NumSold 2.
		/// </summary>
		public void AddGoodSold(string good, int value, int unmodifiedValue)
		{
			if (!_currTrackingDictionary.ContainsKey(good))
				_currTrackingDictionary[good] = new PlayerIncomeTrackingEntry();

			_currTrackingDictionary[good].Value += value;
			_currTrackingDictionary[good].UnmodifiedValue += unmodifiedValue;
			_currTrackingDictionary[good].NumSold++;
		}

		/// <summary>
		/// Adds the same way as AddGoodSold, but into the trade dictionary, so NumSold counts trade
		/// calls.
		/// </summary>
		public void AddTradeValue(string good, int value, int unmodifiedValue)
		{
			if (!_currTradeDictionary.ContainsKey(good))
				_currTradeDictionary[good] = new PlayerIncomeTrackingEntry();

			_currTradeDictionary[good].Value += value;
			_currTradeDictionary[good].UnmodifiedValue += unmodifiedValue;
			_currTradeDictionary[good].NumSold++;
		}

		public string BuildReportString(GoodDescMgr goodDescMgr, int playerIndex)
		{
			string reportString = "Goods sold:\n";
			// Goods are listed in the reverse of the dictionary's enumeration order.
			IEnumerable<string> reversedGoods = LastTrackingDictionary.Keys.Reverse();
			bool goodHasSales = false;

			foreach (string good in reversedGoods)
			{
				PlayerIncomeTrackingEntry entry = LastTrackingDictionary[good];
				if (entry.NumSold == 0)
					continue;

				GoodDescPackage goodDesc = goodDescMgr.LookupGoodsDescPackage(good);
				// Goods with no description package are left out and do not prevent the NONE line.
				if (goodDesc != null)
				{
					// The difference is shown as a signed suffix: Value 22 with UnmodifiedValue 20
					// gives "  2 X Name: 22 (+2)", and a zero difference adds no suffix.
					int neighborBonus = entry.Value - entry.UnmodifiedValue;
					string neighborBonusString = string.Empty;
					if (neighborBonus < 0)
						neighborBonusString = string.Format(" (-{0})", -neighborBonus);
					else if (neighborBonus > 0)
						neighborBonusString = string.Format(" (+{0})", neighborBonus);

					reportString += string.Format("  {2} X {0}: {1}{3}\n", goodDesc.DisplayName, entry.Value, entry.NumSold, neighborBonusString);
					goodHasSales = true;
				}
			}

			if (!goodHasSales)
				reportString += "  NONE\n";

			reportString += "\n";

			reversedGoods = LastTradeDictionary.Keys.Reverse();
			goodHasSales = false;

			// Unlike the sales section, the trade section prints its header only when a good
			// qualifies, and prints nothing at all otherwise.
			if (reversedGoods.Count<string>() > 0)
			{
				foreach (string good in reversedGoods)
				{
					PlayerIncomeTrackingEntry entry = LastTradeDictionary[good];
					if (entry.NumSold == 0)
						continue;

					GoodDescPackage goodDesc = goodDescMgr.LookupGoodsDescPackage(good);
					if (goodDesc != null)
					{
						if (!goodHasSales)
						{
							reportString += "Trade Bonus:\n";
							goodHasSales = true;
						}

						int neighborBonus = entry.Value - entry.UnmodifiedValue;
						string neighborBonusString = string.Empty;
						if (neighborBonus < 0)
							neighborBonusString = string.Format(" (-{0})", -neighborBonus);
						else if (neighborBonus > 0)
							neighborBonusString = string.Format(" (+{0})", neighborBonus);

						reportString += string.Format("  {2} X {0}: {1}{3}\n", goodDesc.DisplayName, entry.Value, entry.NumSold, neighborBonusString);
					}
				}
			}
				
			return reportString;
		}
	}
}
