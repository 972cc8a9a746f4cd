/*
 * Tracks a player's gold as a single integer, ActualGold, which is filled from XML config, save
 * data or network messages and adjusted by amounts from other CurrencySet objects. Arithmetic with
 * another set uses that set's GetGoldModified for the given player, whereas this class's own
 * GetGoldModified ignores the player index and returns ActualGold unchanged. Save clamps negative
 * balances to zero, and Load skips integers that older save versions stored after the gold value.
 */
using System;
using System.Xml;
using UnityEngine;
using PlayerIOClient;

namespace LanleVo.Simulation
{
	public class CurrencySetPlayer : CurrencySet
	{
		/// <summary>
		/// Largest gold excess another set may have over this one before IsDubiousCurrencySet flags
		/// it.
		/// </summary>
		private const int ClientGoldModCap = 5000;

		public int ActualGold { get; private set; }

		public CurrencySetPlayer()
		{ }

		public CurrencySetPlayer(XmlNode xml, int configSet)
		{
			if (xml == null)
			{
				return;
			}

			XmlNodeList xmlList = xml.SelectNodes("Currency");
			if (xmlList == null)
			{
				return;
			}

			// Each Currency node with a nonzero Num and a Type is applied; a later Gold entry
			// overwrites an earlier one, and zero counts are skipped, leaving any earlier value.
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
					case "Gold": ActualGold = num; break;
					default: Log.LogWarning(LogCategory.Config, "Unknown Value type specified for CurrencySetPlayer {0}", type); break;
				}
			}
		}

		public int GetGold()
		{
			return ActualGold;
		}

		public int GetGoldModified(int playerIndex)
		{
			return ActualGold;
		}

		public bool IsDubiousCurrencySet(CurrencySetPlayer other)
		{
			// Only an excess in the other set counts: with this at 1000 and other at 6001 the gap
			// is 5001 and the result is true; at 6000 the gap equals the cap and the result is
			// false.
			if (GetGold() < other.GetGold())
			{
				if (other.GetGold() - GetGold() > CurrencySetPlayer.ClientGoldModCap)
				{
					return true;
				}
			}

			return false;
		}

		public bool HasSufficient(CurrencySet other, int playerIndex)
		{
			Assert.Test(other != null, "other != null");
			if (GetGold() < other.GetGoldModified(playerIndex))
			{
				return false;
			}

			return true;
		}

		public void Add(CurrencySet other, int playerIndex)
		{
			Assert.Test(other != null, "No currency set for player " + playerIndex);
			ActualGold += other.GetGoldModified(playerIndex);
		}

		public void AddActualGold(int amount)
		{
			ActualGold += amount;
		}

		public void ClearActualGold()
		{
			ActualGold = 0;
		}

		public void Subtract(CurrencySet other, int playerIndex)
		{
			this.ActualGold -= other.GetGoldModified(playerIndex);
		}

		public void Sync(int gold)
		{
			ActualGold = gold;
		}

		public void Update(CurrencySetPlayer currencySet)
		{
			this.ActualGold = currencySet.ActualGold;
		}

		public void Save(Serializer serializer)
		{
			int gold = GetGold();
			// Negative balances are written as 0, so a reload never restores debt.
			serializer.Add(gold > 0 ? gold : 0);
		}

		public void Load(Serializer serializer)
		{
			ActualGold = serializer.GetInt();
			if (serializer.SaveVersion < SaveVersion.GoldQuantumS1800LF09)
			{
				serializer.GetInt();
			}

			if (serializer.SaveVersion < SaveVersion.ContextMenuOpenedV052)
			{
				serializer.GetInt();
				serializer.GetInt();
			}

			if (serializer.SaveVersion >= SaveVersion.DuplicateItemSaveBug)
			{
				if (serializer.SaveVersion < SaveVersion.EditorWoodcuttingNodeFix)
				{
					serializer.GetInt();
				}
			}
		}

		public void CopyToMessage(Message msg)
		{
			msg.Add(ActualGold);
		}

		public uint CopyFromMessage(Message msg, uint index)
		{
			ActualGold = msg.GetInt(index++);
			return index;
		}

		public CurrencySetPlayer Clone()
		{
			CurrencySetPlayer newSet = new CurrencySetPlayer()
			{
				ActualGold = this.ActualGold
			};
			return newSet;
		}

		public bool Equals(CurrencySet other)
		{
			return this.GetGold() == other.GetGold();
		}
	}
}
