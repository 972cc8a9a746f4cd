/*
 * Keeps a local copy of the user's vault (coins, items and the contents version) and updates it
 * from each service answer. Refresh, Debit, Consume and Buy each fill an ApiChannel caller whose
 * Convert picks the vault contents out of the answer; Then applies those contents to the cached
 * properties and only afterwards calls the user's callback. GetBuyCoinsInfo returns the provider's
 * key-value answer and leaves the cache alone. The static helpers convert vault values to and from
 * the message form recursively, and VaultItem and BuyItemInfo use them for their properties.
 */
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
		/// <summary>
		/// The version of the last contents received, sent by Refresh as LastVersion; it is null
		/// until a call returns contents.
		/// </summary>
		private string version;

		private class RefreshCaller : ApiChannel.PayVaultRefreshCaller<ApiChannel.PayVaultContents>
		{
			public override ApiChannel.PayVaultContents Convert(ApiChannel.PayVaultRefreshOutput output) { return output.VaultContents; }
		}

		private class ConsumeCaller : ApiChannel.PayVaultConsumeCaller<ApiChannel.PayVaultContents>
		{
			public override ApiChannel.PayVaultContents Convert(ApiChannel.PayVaultConsumeOutput output) { return output.VaultContents; }
		}

		private class DebitCaller : ApiChannel.Call_Msg_SpendCurrency<ApiChannel.PayVaultContents>
		{
			public override ApiChannel.PayVaultContents Convert(ApiChannel.Msg_ReceiveVaultContents output) { return output.VaultContents; }
		}

		private class BuyCaller : ApiChannel.BuyItemCaller<ApiChannel.PayVaultContents>
		{
			public override ApiChannel.PayVaultContents Convert(ApiChannel.BuyItemOutputInfo output) { return output.VaultContents; }
		}

		private class ProviderCaller : ApiChannel.ProviderCaller<Dictionary<string, string>>
		{
			/// <summary>
			/// Missing provider results give an empty dictionary; a repeated key keeps its last
			/// value.
			/// </summary>
			public override Dictionary<string, string> Convert(ApiChannel.CallOutput output)
			{
				Dictionary<string, string> results = new Dictionary<string, string>();
				if (output.ProviderResults != null)
					foreach (ApiChannel.KeyValue result in output.ProviderResults)
						results[result.Key] = result.Value;
				return results;
			}
		}

		internal PayVault(Client client)
		{
			this.client = client;
			// Items starts empty so that First and reads of Items work before any refresh.
			Items = new VaultItem[0];
		}

		public int Coins { get; private set; }
		public VaultItem[] Items { get; private set; }

		public VaultItem First(string itemKey)
		{
			// Returns the first item with the key, or null when no item has it.
			return Array.Find(Items, item => item.ItemKey == itemKey);
		}

		public void Refresh(Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			// When an answer carries no contents, Then keeps the cached coins and items and still
			// calls success.
			new RefreshCaller { Channel = client.Channel, LastVersion = version }.CallAsync(Then(successCallback), errorCallback);
		}

		public void Debit(uint coinAmount, string reason, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			new DebitCaller { Channel = client.Channel, Amount = coinAmount, Reason = reason }.CallAsync(Then(successCallback), errorCallback);
		}

		public void Consume(VaultItem[] items, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			// Only the items' ids are sent; the cache changes when the answer's contents are
			// applied, not here.
			new ConsumeCaller { Channel = client.Channel, Ids = new List<VaultItem>(items).ConvertAll(item => item.Id) }.CallAsync(Then(successCallback), errorCallback);
		}

		// Buys the items with the vault's coins.
		public void Buy(bool storeItems, BuyItemInfo[] items, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			// The provider is fixed to "coins", and each item is sent as its key with its values
			// wrapped by ToMessage.
			new BuyCaller { Channel = client.Channel, Provider = "coins", Items = new List<BuyItemInfo>(items).ConvertAll(item => item.ToMessage()) }
				.CallAsync(Then(successCallback), errorCallback);
		}

		// What the provider needs to take a payment for coins (e.g. the page to send the player to).
		public void GetBuyCoinsInfo(string provider, Dictionary<string, string> purchaseArguments, Callback<Dictionary<string, string>> successCallback, Callback<PlayerIOError> errorCallback)
		{
			new ProviderCaller { Channel = client.Channel, Provider = provider, ProviderArguments = purchaseArguments }.CallAsync(successCallback, errorCallback);
		}

		private Callback<ApiChannel.PayVaultContents> Then(Callback successCallback)
		{
			// Cached state is replaced before successCallback runs, so the callback already sees
			// the new Coins and Items; a missing item list becomes an empty array.
			return delegate(ApiChannel.PayVaultContents contents)
			{
				if (contents != null)
				{
					version = contents.Version;
					Coins = contents.Coins;
					Items = contents.Items == null ? new VaultItem[0] : contents.Items.ConvertAll(item => new VaultItem(item)).ToArray();
				}
				if (successCallback != null)
					successCallback();
			};
		}

		// A vault value as the messages carry it: its type, and the string, number or properties holding it.
		internal static ApiChannel.Msg_ValueObject ToValue(object value)
		{
			ApiChannel.Msg_ValueObject message = new ApiChannel.Msg_ValueObject();
			if (value is string) { message.ValueType = (int)ApiChannel.DatabaseValueType.String; message.String = (string)value; }
			else if (value is int) { message.ValueType = (int)ApiChannel.DatabaseValueType.Int; message.Int = (int)value; }
			else if (value is long) { message.ValueType = (int)ApiChannel.DatabaseValueType.Long; message.Long = (long)value; }
			else if (value is bool) { message.ValueType = (int)ApiChannel.DatabaseValueType.Bool; message.Bool = (bool)value; }
			else if (value is float) { message.ValueType = (int)ApiChannel.DatabaseValueType.Float; message.String = ((float)value).ToString("R", CultureInfo.InvariantCulture); }
			else if (value is DateTime) { message.ValueType = (int)ApiChannel.DatabaseValueType.DateTime; message.Long = ((DateTime)value).ToUniversalTime().Ticks; }
			else if (value is DatabaseObject)
			{
				message.ValueType = (int)ApiChannel.DatabaseValueType.Obj;
				message.Properties = ToProperties((DatabaseObject)value);
			}
			else if (value is DatabaseArray)
			{
				DatabaseArray array = (DatabaseArray)value;
				message.ValueType = (int)ApiChannel.DatabaseValueType.Array;
				message.Properties = new List<ApiChannel.ObjectProperty>();
				for (int i = 0; i < array.Count; i++)
					message.Properties.Add(new ApiChannel.ObjectProperty { Name = i.ToString(CultureInfo.InvariantCulture), Value = ToValue(array[i]) });
			}
			else
				throw new ArgumentException("The vault cannot hold a " + value.GetType().Name);
			return message;
		}

		internal static List<ApiChannel.ObjectProperty> ToProperties(DatabaseObject obj)
		{
			// Properties are listed in the object's enumeration order, and each value is converted
			// through ToValue, so nested objects and arrays recurse.
			List<ApiChannel.ObjectProperty> properties = new List<ApiChannel.ObjectProperty>();
			foreach (KeyValuePair<string, object> property in obj)
				properties.Add(new ApiChannel.ObjectProperty { Name = property.Key, Value = ToValue(property.Value) });
			return properties;
		}

		internal static object FromValue(ApiChannel.Msg_ValueObject message)
		{
			// Reverses ToValue: a null string reads as empty, a float is parsed back in the
			// invariant culture, ticks become a UTC DateTime, and an array's items are appended in
			// list order with their names ignored. Every other type, Obj included, falls to the
			// default case and becomes a DatabaseObject.
			switch ((ApiChannel.DatabaseValueType)message.ValueType)
			{
				case ApiChannel.DatabaseValueType.String: return message.String ?? string.Empty;
				case ApiChannel.DatabaseValueType.Int: return message.Int;
				case ApiChannel.DatabaseValueType.Long: return message.Long;
				case ApiChannel.DatabaseValueType.Bool: return message.Bool;
				case ApiChannel.DatabaseValueType.Float: return float.Parse(message.String, CultureInfo.InvariantCulture);
				case ApiChannel.DatabaseValueType.DateTime: return new DateTime(message.Long, DateTimeKind.Utc);
				case ApiChannel.DatabaseValueType.Array:
					DatabaseArray array = new DatabaseArray();
					if (message.Properties != null)
						foreach (ApiChannel.ObjectProperty item in message.Properties)
							array.Add(FromValue(item.Value));
					return array;
				default:
					return FromProperties(new DatabaseObject(), message.Properties);
			}
		}

		internal static DatabaseObject FromProperties(DatabaseObject obj, List<ApiChannel.ObjectProperty> properties)
		{
			// Fills the object passed in and returns it, so that VaultItem can load its own
			// properties; a null list leaves the object unchanged.
			if (properties != null)
				foreach (ApiChannel.ObjectProperty property in properties)
					obj.Set(property.Name, FromValue(property.Value));
			return obj;
		}
	}

	public class VaultItem : DatabaseObject
	{
		internal VaultItem(ApiChannel.PayVaultItem item)
		{
			Id = item.Id;
			ItemKey = item.ItemKey;
			// The purchase date arrives as ticks and is read as UTC.
			PurchaseDate = new DateTime(item.PurchaseDate, DateTimeKind.Utc);
			PayVault.FromProperties(this, item.Properties);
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

		internal ApiChannel.Msg_KeyValuePair ToMessage()
		{
			// The item's own values become a single Obj payload, the only entry in the payload
			// list.
			ApiChannel.Msg_ValueObject payload = new ApiChannel.Msg_ValueObject { ValueType = (int)ApiChannel.DatabaseValueType.Obj, Properties = PayVault.ToProperties(this) };
			return new ApiChannel.Msg_KeyValuePair { ItemKey = ItemKey, Payload = new List<ApiChannel.Msg_ValueObject> { payload } };
		}
	}
}
