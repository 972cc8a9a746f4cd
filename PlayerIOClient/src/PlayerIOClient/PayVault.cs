using System;
using System.Collections.Generic;
using System.Globalization;
using PlayerIOClient.Internal;

namespace PlayerIOClient
{
	// The user's vault: coins and items, refreshed from the service; buying goes through it.
	public class PayVault
	{
		private readonly Client client;
		private string version;

		private class RefreshCaller : identifier12.identifier413<identifier12.identifier404>
		{
			public override identifier12.identifier404 Convert(identifier12.identifier402 output) { return output.identifier403; }
		}

		private class ConsumeCaller : identifier12.identifier418<identifier12.identifier404>
		{
			public override identifier12.identifier404 Convert(identifier12.identifier416 output) { return output.identifier417; }
		}

		private class DebitCaller : identifier12.Call_Msg_SpendCurrency<identifier12.identifier404>
		{
			public override identifier12.identifier404 Convert(identifier12.Msg_ReceiveVaultContents output) { return output.VaultContents; }
		}

		private class BuyCaller : identifier12.BuyItemCaller<identifier12.identifier404>
		{
			public override identifier12.identifier404 Convert(identifier12.BuyItemOutputInfo output) { return output.identifier403; }
		}

		private class ProviderCaller : identifier12.ProviderCaller<Dictionary<string, string>>
		{
			public override Dictionary<string, string> Convert(identifier12.CallOutput output)
			{
				Dictionary<string, string> results = new Dictionary<string, string>();
				if (output.ProviderResults != null)
					foreach (identifier12.KeyValue result in output.ProviderResults)
						results[result.Key] = result.Value;
				return results;
			}
		}

		internal PayVault(Client client)
		{
			this.client = client;
			Items = new VaultItem[0];
		}

		public int Coins { get; private set; }
		public VaultItem[] Items { get; private set; }

		public VaultItem First(string itemKey)
		{
			return Array.Find(Items, item => item.ItemKey == itemKey);
		}

		public void Refresh(Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			new RefreshCaller { Channel = client.Channel, LastVersion = version }.CallAsync(Then(successCallback), errorCallback);
		}

		public void Debit(uint coinAmount, string reason, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			new DebitCaller { Channel = client.Channel, Amount = coinAmount, Reason = reason }.CallAsync(Then(successCallback), errorCallback);
		}

		public void Consume(VaultItem[] items, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			new ConsumeCaller { Channel = client.Channel, Ids = new List<VaultItem>(items).ConvertAll(item => item.Id) }.CallAsync(Then(successCallback), errorCallback);
		}

		// Buys the items with the vault's coins.
		public void Buy(bool storeItems, BuyItemInfo[] items, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			new BuyCaller { Channel = client.Channel, Provider = "coins", Items = new List<BuyItemInfo>(items).ConvertAll(item => item.ToMessage()) }
				.CallAsync(Then(successCallback), errorCallback);
		}

		// What the provider needs to take a payment for coins (e.g. the page to send the player to).
		public void GetBuyCoinsInfo(string provider, Dictionary<string, string> purchaseArguments, Callback<Dictionary<string, string>> successCallback, Callback<PlayerIOError> errorCallback)
		{
			new ProviderCaller { Channel = client.Channel, Provider = provider, ProviderArguments = purchaseArguments }.CallAsync(successCallback, errorCallback);
		}

		private Callback<identifier12.identifier404> Then(Callback successCallback)
		{
			return delegate(identifier12.identifier404 contents)
			{
				if (contents != null)
				{
					version = contents.identifier405;
					Coins = contents.identifier406;
					Items = contents.identifier407 == null ? new VaultItem[0] : contents.identifier407.ConvertAll(item => new VaultItem(item)).ToArray();
				}
				if (successCallback != null)
					successCallback();
			};
		}

		// A vault value as the messages carry it: its type, and the string, number or properties holding it.
		internal static identifier12.Msg_ValueObject ToValue(object value)
		{
			identifier12.Msg_ValueObject message = new identifier12.Msg_ValueObject();
			if (value is string) { message.ValueType = (int)identifier12.identifier330.String; message.String = (string)value; }
			else if (value is int) { message.ValueType = (int)identifier12.identifier330.Int; message.Int = (int)value; }
			else if (value is long) { message.ValueType = (int)identifier12.identifier330.Long; message.Long = (long)value; }
			else if (value is bool) { message.ValueType = (int)identifier12.identifier330.Bool; message.Bool = (bool)value; }
			else if (value is float) { message.ValueType = (int)identifier12.identifier330.Float; message.String = ((float)value).ToString("R", CultureInfo.InvariantCulture); }
			else if (value is DateTime) { message.ValueType = (int)identifier12.identifier330.DateTime; message.Long = ((DateTime)value).ToUniversalTime().Ticks; }
			else if (value is DatabaseObject)
			{
				message.ValueType = (int)identifier12.identifier330.Obj;
				message.Properties = ToProperties((DatabaseObject)value);
			}
			else if (value is DatabaseArray)
			{
				DatabaseArray array = (DatabaseArray)value;
				message.ValueType = (int)identifier12.identifier330.Array;
				message.Properties = new List<identifier12.identifier304>();
				for (int i = 0; i < array.Count; i++)
					message.Properties.Add(new identifier12.identifier304 { identifier305 = i.ToString(CultureInfo.InvariantCulture), identifier306 = ToValue(array[i]) });
			}
			else
				throw new ArgumentException("The vault cannot hold a " + value.GetType().Name);
			return message;
		}

		internal static List<identifier12.identifier304> ToProperties(DatabaseObject obj)
		{
			List<identifier12.identifier304> properties = new List<identifier12.identifier304>();
			foreach (KeyValuePair<string, object> property in obj)
				properties.Add(new identifier12.identifier304 { identifier305 = property.Key, identifier306 = ToValue(property.Value) });
			return properties;
		}

		internal static object FromValue(identifier12.Msg_ValueObject message)
		{
			switch ((identifier12.identifier330)message.ValueType)
			{
				case identifier12.identifier330.String: return message.String ?? string.Empty;
				case identifier12.identifier330.Int: return message.Int;
				case identifier12.identifier330.Long: return message.Long;
				case identifier12.identifier330.Bool: return message.Bool;
				case identifier12.identifier330.Float: return float.Parse(message.String, CultureInfo.InvariantCulture);
				case identifier12.identifier330.DateTime: return new DateTime(message.Long, DateTimeKind.Utc);
				case identifier12.identifier330.Array:
					DatabaseArray array = new DatabaseArray();
					if (message.Properties != null)
						foreach (identifier12.identifier304 item in message.Properties)
							array.Add(FromValue(item.identifier306));
					return array;
				default:
					return FromProperties(new DatabaseObject(), message.Properties);
			}
		}

		internal static DatabaseObject FromProperties(DatabaseObject obj, List<identifier12.identifier304> properties)
		{
			if (properties != null)
				foreach (identifier12.identifier304 property in properties)
					obj.Set(property.identifier305, FromValue(property.identifier306));
			return obj;
		}
	}

	public class VaultItem : DatabaseObject
	{
		internal VaultItem(identifier12.identifier408 item)
		{
			Id = item.identifier409;
			ItemKey = item.identifier410;
			PurchaseDate = new DateTime(item.identifier411, DateTimeKind.Utc);
			PayVault.FromProperties(this, item.identifier412);
		}

		public string Id { get; private set; }
		public string ItemKey { get; private set; }
		public DateTime PurchaseDate { get; private set; }
	}

	// An item to buy, with the values it is to carry in the vault.
	public class BuyItemInfo : DatabaseObject
	{
		public BuyItemInfo(string itemKey)
		{
			ItemKey = itemKey;
		}

		public string ItemKey { get; private set; }

		internal identifier12.Msg_KeyValuePair ToMessage()
		{
			identifier12.Msg_ValueObject payload = new identifier12.Msg_ValueObject { ValueType = (int)identifier12.identifier330.Obj, Properties = PayVault.ToProperties(this) };
			return new identifier12.Msg_KeyValuePair { ItemKey = ItemKey, Payload = new List<identifier12.Msg_ValueObject> { payload } };
		}
	}
}
