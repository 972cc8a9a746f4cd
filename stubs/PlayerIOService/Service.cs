// Stands in for the PlayerIO service: authentication (simple users, guests, partner sign-ins), BigDB kept in files,
// a PayVault that answers unpaid and sells at the prices of the market items of the config it serves (a booster consumed
// puts what it draws in the vault), GameFS from local files, the error log appended to a file, and the game's rooms
// (Rooms). API calls come as 002's messages on the wire; BigDB and the rest in the plain form the client library shares
// (PlainForm).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using LanleVo.Simulation;
using PlayerIOClient;
using PlayerIOClient.Internal;
using PlayerIOClient.Internal.MPB;
using PlayerIOError = PlayerIOClient.PlayerIOError;

namespace PlayerIOService
{
	public class Service : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string dataDir;
		private readonly Dictionary<string, string> userByToken = new Dictionary<string, string>();
		private readonly Rooms rooms;
		private int answering;
		private readonly Random random = new Random();
		internal readonly object sync = new object();

		public Service(int port, string dataDir)
		{
			this.dataDir = dataDir;
			rooms = new Rooms(this);
			Directory.CreateDirectory(Path.Combine(dataDir, "bigdb"));
			Url = "http://127.0.0.1:" + port;
			listener.Prefixes.Add(Url + "/");
			listener.Start();
		}

		public string Url { get; private set; }

		public void Run()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				Interlocked.Increment(ref answering);
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try
					{
						Answer(context);
					}
					catch (Exception error) when (error is HttpListenerException || error is ObjectDisposedException)
					{
						// The caller went, or the service stopped, while the answer was made.
					}
					finally
					{
						Interlocked.Decrement(ref answering);
					}
				});
			}
		}

		internal string DataDir { get { return dataDir; } }

		// Stops, once the answers under way are made (a leave that closes its room saves its world), so that the data may go.
		public void Dispose()
		{
			rooms.Dispose();
			listener.Close();
			SpinWait.SpinUntil(() => Volatile.Read(ref answering) == 0);
		}

		private void Answer(HttpListenerContext context)
		{
			byte[] body;
			using (MemoryStream read = new MemoryStream())
			{
				context.Request.InputStream.CopyTo(read);
				body = read.ToArray();
			}
			string path = context.Request.Url.AbsolutePath.Trim('/');
			string userId;
			lock (sync)
				userByToken.TryGetValue(context.Request.Headers["playertoken"] ?? string.Empty, out userId);
			byte[] answer;
			try
			{
				if (path.StartsWith("api/"))
					answer = Api(int.Parse(path.Substring(4)), body, userId);
				else if (path.StartsWith("gamefs/"))
					answer = File.ReadAllBytes(GameFSFile(path.Substring(7)));
				else if (path.StartsWith("rooms/"))
					answer = Encoding.UTF8.GetBytes(RoomCall(path, (JsonObject)JsonNode.Parse(Encoding.UTF8.GetString(body)), userId).ToJsonString());
				else
					answer = Encoding.UTF8.GetBytes(Plain(path, (JsonObject)JsonNode.Parse(Encoding.UTF8.GetString(body)), userId).ToJsonString());
			}
			catch (FileNotFoundException)
			{
				context.Response.StatusCode = 404;
				answer = new byte[0];
			}
			catch (Exception error)
			{
				Console.Error.WriteLine(path + " failed: " + error);
				context.Response.StatusCode = 500;
				answer = new byte[0];
			}
			// Each answer ends its connection: a request sent on a kept-alive one was now and then never read by the listener,
			// and the client, waiting for its answer, sent and received nothing more.
			context.Response.KeepAlive = false;
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}

		// A GameFS file: only one under the data folder's gamefs/ (a rooted or climbing path is found nowhere).
		private string GameFSFile(string name)
		{
			string root = Path.GetFullPath(Path.Combine(dataDir, "gamefs")) + Path.DirectorySeparatorChar;
			string file = Path.GetFullPath(Path.Combine(root, name));
			if (!file.StartsWith(root, StringComparison.Ordinal))
				throw new FileNotFoundException(name);
			return file;
		}

		// ---- API calls: 002's messages. The answer: a token flag (and token), a success flag, then the output or an ApiError.
		private byte[] Api(int method, byte[] body, string userId)
		{
			try
			{
				switch (method)
				{
					case 400: return SimpleConnect(Read<ApiChannel.SimpleConnectRequest>(body));
					case 403: return Register(Read<ApiChannel.SimpleRegisterArgs>(body));
					case 415: return Ok(null, new ApiChannel.GetCaptchaOutput { CaptchaKey = Guid.NewGuid().ToString("N"), CaptchaImageUrl = Url + "/gamefs/captcha.png" });
					case 406: return Recover(Read<ApiChannel.SimpleRecoverPasswordArgs>(body));
					case 418: return Partner("facebook", Read<ApiChannel.AccessTokenConnectArgs>(body).AccessToken, m => new ApiChannel.AccessTokenConnectOutput { Token = m.Token, UserId = m.UserId });
					case 10: return Partner(Read<ApiChannel.ConnectArgs>(body).ConnectionId, Read<ApiChannel.ConnectArgs>(body).UserId, m => m);
				}
				if (userId == null)
					return Fail(ErrorCode.AccessDenied, "Not connected");
				switch (method)
				{
					case 163: return Ok(null, new ApiChannel.PayVaultRefreshOutput { VaultContents = Vault(userId) });
					case 160: return Ok(null, new ApiChannel.PayVaultReadHistoryOutput { Entries = new List<ApiChannel.PayVaultHistoryEntry>() });
					case 172: return Debit(userId, Read<ApiChannel.Msg_SpendCurrency>(body));
					case 166: return Consume(userId, Read<ApiChannel.PayVaultConsumeArgs>(body));
					case 181: return Buy(userId, Read<ApiChannel.BuyItemInput>(body));
					case 184: return Fail(ErrorCode.UnknownPayVaultProvider, "Not paid: no payment provider takes payments here");
					case 30: return Ok(null, rooms.List(Read<ApiChannel.ListRoomsArgs>(body)));
					case 27: return Ok(null, rooms.CreateJoin(Read<ApiChannel.CreateJoinRoomArgs>(body), userId));
				}
				return Fail(ErrorCode.GeneralError, "Unknown method " + method);
			}
			catch (PlayerIOError error)
			{
				return Fail(error.ErrorCode, error.Message);
			}
		}

		// The client sends an empty message as one zero byte (a web request has a body).
		private static T Read<T>(byte[] body) where T : IProtoMessage, new()
		{
			return MessageSerializer.Deserialize<T>(new MemoryStream(body.Length == 1 && body[0] == 0 ? new byte[0] : body));
		}

		private static byte[] Ok(string token, IProtoMessage output)
		{
			MemoryStream answer = new MemoryStream();
			if (token == null)
				answer.WriteByte(0);
			else
			{
				byte[] raw = Encoding.UTF8.GetBytes(token);
				answer.WriteByte(1);
				answer.WriteByte((byte)(raw.Length >> 8));
				answer.WriteByte((byte)raw.Length);
				answer.Write(raw, 0, raw.Length);
			}
			answer.WriteByte(1);
			byte[] message = MessageSerializer.Serialize(output);
			answer.Write(message, 0, message.Length);
			return answer.ToArray();
		}

		private static byte[] Fail(ErrorCode code, string message)
		{
			return Fail(new ApiChannel.ApiError { ErrorCode = (int)code, Message = message });
		}

		private static byte[] Fail(IProtoMessage error)
		{
			byte[] message = MessageSerializer.Serialize(error);
			byte[] answer = new byte[message.Length + 2];
			message.CopyTo(answer, 2);
			return answer;
		}

		private byte[] Connected(string userId, Func<ApiChannel.SimpleConnectOutput, IProtoMessage> output)
		{
			string token = Guid.NewGuid().ToString("N");
			lock (sync)
				userByToken[token] = userId;
			return Ok(token, output(new ApiChannel.SimpleConnectOutput { Token = token, UserId = userId }));
		}

		private byte[] SimpleConnect(ApiChannel.SimpleConnectRequest args)
		{
			DatabaseObject user = LoadObject("Users", "simple" + args.UsernameOrEmail) ?? FindByEmail(args.UsernameOrEmail);
			if (user == null)
				return Fail(ErrorCode.UnknownUser, "Unknown user");
			if (user.GetString("Password") != args.Password)
				return Fail(ErrorCode.InvalidPassword, "Wrong password");
			return Connected(user.GetString("UserId"), m => m);
		}

		private byte[] Register(ApiChannel.SimpleRegisterArgs args)
		{
			string usernameError = string.IsNullOrEmpty(args.Username) ? "A username is needed"
				: LoadObject("Users", "simple" + args.Username) != null ? "The username is taken" : null;
			string passwordError = string.IsNullOrEmpty(args.Password) ? "A password is needed" : null;
			string captchaError = !string.IsNullOrEmpty(args.CaptchaKey) && string.IsNullOrEmpty(args.CaptchaValue) ? "The captcha is not answered" : null;
			if (usernameError != null || passwordError != null || captchaError != null)
				return Fail(new ApiChannel.RegistrationError { ErrorCode = (int)ErrorCode.InvalidRegistrationData, Message = usernameError ?? passwordError ?? captchaError, UsernameError = usernameError });
			DatabaseObject user = new DatabaseObject();
			user.Set("UserId", "simple" + args.Username);
			user.Set("Password", args.Password);
			user.Set("Email", args.Email ?? string.Empty);
			SaveObject("Users", "simple" + args.Username, user, null);
			return Connected("simple" + args.Username, m => new ApiChannel.SimpleRegisterOutput { Token = m.Token, UserId = m.UserId });
		}

		private byte[] Recover(ApiChannel.SimpleRecoverPasswordArgs args)
		{
			DatabaseObject user = LoadObject("Users", "simple" + args.UsernameOrEmail) ?? FindByEmail(args.UsernameOrEmail);
			if (user == null)
				return Fail(ErrorCode.UnknownUser, "Unknown user");
			File.AppendAllText(Path.Combine(dataDir, "mail.log"), DateTime.UtcNow.ToString("o") + " password reminder to " + user.GetString("Email") + Environment.NewLine);
			return Ok(null, new ApiChannel.EmptyOutput());
		}

		private DatabaseObject FindByEmail(string email)
		{
			foreach (string file in Directory.GetFiles(TableDir("Users")))
			{
				DatabaseObject user = LoadObject("Users", Path.GetFileNameWithoutExtension(file));
				if (user.GetString("Email") == email && email != string.Empty)
					return user;
			}
			return null;
		}

		// A sign-in partner's user: the id or token it is given stands for that partner's user.
		private byte[] Partner(string partner, string partnerUserId, Func<ApiChannel.SimpleConnectOutput, IProtoMessage> output)
		{
			if (string.IsNullOrEmpty(partnerUserId))
				return Fail(ErrorCode.AccessDenied, "No " + partner + " user given");
			if ((partner + partnerUserId).StartsWith("simple"))
				return Fail(ErrorCode.AccessDenied, "A simple user signs in with its password only");
			return Connected(partner + partnerUserId, output);
		}

		// The vault: its coins, and its items each kept as the message it is handed out in.
		private ApiChannel.PayVaultContents Vault(string userId)
		{
			JsonObject stored = LoadStored("PayVault", userId);
			DatabaseObject vault = stored == null ? new DatabaseObject() : PlainForm.FromJson(stored);
			List<ApiChannel.PayVaultItem> items = new List<ApiChannel.PayVaultItem>();
			if (vault.Contains("Items"))
				foreach (KeyValuePair<string, object> item in vault.GetObject("Items"))
					items.Add(Read<ApiChannel.PayVaultItem>((byte[])item.Value));
			int coins = vault.Contains("Coins") ? vault.GetInt("Coins") : 0;
			return new ApiChannel.PayVaultContents { Version = stored == null ? "0" : (string)stored["version"], Coins = coins, Items = items };
		}

		// Buying with the vault's coins at the prices an administrator set (the PayVaultItems table), else at the price of the config's
		// market item that holds the item, nothing while it is free to try; any other provider is money, and unpaid. The config
		// is had before the BigDB lock, as the rooms take their lock first.
		private byte[] Buy(string userId, ApiChannel.BuyItemInput args)
		{
			if (args.Provider != "coins")
				return Fail(ErrorCode.UnknownPayVaultProvider, "Not paid: no payment provider takes payments here");
			List<MarketItem> market = rooms.Config.MarketItemMgr.MarketItems;
			lock (sync)
			{
				int price = 0;
				foreach (ApiChannel.Msg_KeyValuePair item in args.Items)
				{
					DatabaseObject priced = LoadObject("PayVaultItems", item.ItemKey);
					MarketItem forSale = market.Find(m => m.SubItems.Exists(sub => sub.Key == item.ItemKey));
					if (priced == null && forSale == null)
						return Fail(ErrorCode.VaultItemNotFound, "No item " + item.ItemKey + " is for sale");
					price += priced != null ? priced.GetInt("PriceCoins") : forSale.IsFree ? 0 : forSale.Price;
				}
				DatabaseObject vault = LoadObject("PayVault", userId) ?? new DatabaseObject();
				int coins = vault.Contains("Coins") ? vault.GetInt("Coins") : 0;
				if (coins < price)
					return Fail(ErrorCode.NotEnoughCoins, "Not paid: the vault has " + coins + " coins, the items cost " + price);
				vault.Set("Coins", coins - price);
				foreach (ApiChannel.Msg_KeyValuePair item in args.Items)
				{
					ApiChannel.PayVaultItem bought = NewItem(item.ItemKey);
					if (item.Payload != null && item.Payload.Count > 0)
						bought.Properties = item.Payload[0].Properties;
					vault.Set("Items." + bought.Id, MessageSerializer.Serialize(bought));
				}
				SaveObject("PayVault", userId, vault, null);
				return Ok(null, new ApiChannel.BuyItemOutputInfo { VaultContents = Vault(userId) });
			}
		}

		private static ApiChannel.PayVaultItem NewItem(string itemKey)
		{
			return new ApiChannel.PayVaultItem { Id = Guid.NewGuid().ToString("N"), ItemKey = itemKey, PurchaseDate = DateTime.UtcNow.Ticks };
		}

		// A booster consumed puts the blueprints it draws (the game's own draw, BoosterDesc.UnwrapBooster) in the vault, at no price.
		private byte[] Consume(string userId, ApiChannel.PayVaultConsumeArgs args)
		{
			Config config = rooms.Config;
			lock (sync)
			{
				DatabaseObject vault = LoadObject("PayVault", userId) ?? new DatabaseObject();
				DatabaseObject items = vault.GetObject("Items") ?? new DatabaseObject();
				List<string> ids = args.Ids ?? new List<string>();
				string missing = ids.Find(id => !items.Contains(id));
				if (missing != null)
					return Fail(ErrorCode.VaultItemNotFound, "The vault holds no item " + missing);
				DatabaseObject kept = new DatabaseObject();
				foreach (KeyValuePair<string, object> item in items)
				{
					if (!ids.Contains(item.Key))
					{
						kept.Set(item.Key, (byte[])item.Value);
						continue;
					}
					BoosterDesc booster = config.BoosterDescMgr.LookupBoosterDesc(Read<ApiChannel.PayVaultItem>((byte[])item.Value).ItemKey);
					if (booster != null)
						foreach (string drawn in booster.UnwrapBooster(config.WODescMgr, Array.ConvertAll(new int[booster.NumItems], _ => random.Next(0, 100))))
						{
							ApiChannel.PayVaultItem blueprint = NewItem(drawn);
							kept.Set(blueprint.Id, MessageSerializer.Serialize(blueprint));
						}
				}
				vault.Set("Items", kept);
				SaveObject("PayVault", userId, vault, null);
				return Ok(null, new ApiChannel.PayVaultConsumeOutput { VaultContents = Vault(userId) });
			}
		}

		private byte[] Debit(string userId, ApiChannel.Msg_SpendCurrency args)
		{
			lock (sync)
			{
				DatabaseObject vault = LoadObject("PayVault", userId) ?? new DatabaseObject();
				int coins = vault.Contains("Coins") ? vault.GetInt("Coins") : 0;
				if (coins < args.Amount)
					return Fail(ErrorCode.NotEnoughCoins, "Not paid: the vault has " + coins + " coins");
				SaveObject("PayVault", userId, vault.Set("Coins", coins - (int)args.Amount), null);
				return Ok(null, new ApiChannel.Msg_ReceiveVaultContents { VaultContents = ToPlayerObjectList(Vault(userId)) });
			}
		}

		private static ApiChannel.PlayerObjectList ToPlayerObjectList(ApiChannel.PayVaultContents vault)
		{
			return new ApiChannel.PlayerObjectList { Version = vault.Version, Coins = vault.Coins, Items = vault.Items };
		}

		// ---- The plain form: BigDB, ErrorLog, partner pay, rooms.
		private JsonObject Plain(string path, JsonObject args, string userId)
		{
			if (userId == null)
				return Error(ErrorCode.AccessDenied, "Not connected");
			lock (sync)
			{
				try
				{
					return new JsonObject { ["result"] = PlainCall(path, args, userId) };
				}
				catch (PlayerIOError error)
				{
					return Error(error.ErrorCode, error.Message);
				}
			}
		}

		// The tables the service keeps its users, vaults and prices in: no client reads or writes them.
		private static readonly string[] OwnTables = { "Users", "PayVault", "PayVaultItems" };

		private JsonNode PlainCall(string path, JsonObject args, string userId)
		{
			string table = (string)(args["table"] ?? args["object"]?["table"]);
			if (Array.IndexOf(OwnTables, table) >= 0)
				throw new PlayerIOError(ErrorCode.AccessDenied, "The table " + table + " is the service's own");
			switch (path)
			{
				case "bigdb/load":
				case "bigdb/loadorcreate":
					string key = (string)args["keys"][0];
					JsonObject found = LoadStored(table, key);
					if (found == null && path == "bigdb/loadorcreate")
					{
						SaveObject(table, key, new DatabaseObject(), null);
						found = LoadStored(table, key);
					}
					return new JsonArray(found);
				case "bigdb/save":
					JsonObject obj = (JsonObject)args["object"];
					DatabaseObject saved = PlainForm.FromJson(obj);
					return SaveObject(table, (string)obj["key"], saved, (bool)args["optimistic"] ? (string)obj["version"] : null);
				case "bigdb/delete":
					foreach (JsonNode deleted in (JsonArray)args["keys"])
						DeleteObject(table, (string)deleted);
					return true;
				case "bigdb/loadrange":
					return new JsonArray(LoadRange(table, (string)args["index"], (JsonArray)args["path"], args["start"] as JsonArray, args["stop"] as JsonArray, (int)args["limit"]).ToArray());
				case "errorlog/write":
					File.AppendAllText(Path.Combine(dataDir, "errorlog.txt"), DateTime.UtcNow.ToString("o") + " " + userId + " " + args.ToJsonString() + Environment.NewLine);
					return true;
				case "partnerpay/trigger":
				case "partnerpay/settag":
					return true;
			}
			throw new PlayerIOError(ErrorCode.GeneralError, "Unknown call " + path);
		}

		// Room calls wait for the room's messages, so they go outside the BigDB lock.
		private JsonObject RoomCall(string path, JsonObject args, string userId)
		{
			if (userId == null)
				return Error(ErrorCode.AccessDenied, "Not connected");
			try
			{
				return new JsonObject { ["result"] = rooms.Call(path, args, userId) };
			}
			catch (PlayerIOError error)
			{
				return Error(error.ErrorCode, error.Message);
			}
		}

		private static JsonObject Error(ErrorCode code, string message)
		{
			return new JsonObject { ["error"] = (int)code, ["message"] = message };
		}

		// A table is a folder under bigdb/ and an object a file in it: a name that is not one plain file name (a path, or one
		// that starts with a dot) is refused, so that no name reaches a table but its own, nor anything outside bigdb/.
		private static string Checked(string name, ErrorCode refusal)
		{
			if (string.IsNullOrEmpty(name) || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || name.StartsWith("."))
				throw new PlayerIOError(refusal, "Invalid name: " + name);
			return name;
		}

		private string TableDir(string table)
		{
			string dir = Path.Combine(dataDir, "bigdb", Checked(table, ErrorCode.AccessDenied));
			Directory.CreateDirectory(dir);
			return dir;
		}

		private string ObjectFile(string table, string key)
		{
			return Path.Combine(TableDir(table), Checked(key, ErrorCode.InvalidBigDBKey) + ".json");
		}

		// An object as it is kept: table, key, version and properties (PlainForm's form).
		private JsonObject LoadStored(string table, string key)
		{
			string file = ObjectFile(table, key);
			return File.Exists(file) ? (JsonObject)JsonNode.Parse(File.ReadAllText(file)) : null;
		}

		internal DatabaseObject LoadObject(string table, string key)
		{
			JsonObject stored = LoadStored(table, key);
			return stored == null ? null : PlainForm.FromJson(stored);
		}

		// Writes the object with a new version; with expectedVersion, only when the stored one is still that version.
		internal string SaveObject(string table, string key, DatabaseObject obj, string expectedVersion)
		{
			JsonObject stored = LoadStored(table, key);
			string current = stored == null ? null : (string)stored["version"];
			if (expectedVersion != null && expectedVersion != current)
				throw new PlayerIOError(ErrorCode.StaleVersion, "The object was changed since it was loaded");
			string version = ((current == null ? 0 : long.Parse(current)) + 1).ToString();
			JsonObject properties = PlainForm.PropertiesToJson(obj);
			JsonObject json = new JsonObject { ["table"] = table, ["key"] = key, ["version"] = version, ["properties"] = properties };
			File.WriteAllText(ObjectFile(table, key), json.ToJsonString());
			return version;
		}

		internal void DeleteObject(string table, string key)
		{
			File.Delete(ObjectFile(table, key));
		}

		internal List<JsonObject> LoadRange(string table, string index, JsonArray path, JsonArray start, JsonArray stop, int limit)
		{
			List<KeyValuePair<IComparable, JsonObject>> hits = new List<KeyValuePair<IComparable, JsonObject>>();
			foreach (string file in Directory.GetFiles(TableDir(table), "*.json"))
			{
				JsonObject json = LoadStored(table, Path.GetFileNameWithoutExtension(file));
				JsonArray value = (JsonArray)((JsonObject)json["properties"])[index];
				if (value == null)
					continue;
				IComparable indexed = (IComparable)PlainForm.ValueFromJson(value);
				bool matches = path.Count == 0 || indexed.CompareTo(PlainForm.ValueFromJson((JsonArray)path[0])) == 0;
				if (matches && start != null && indexed.CompareTo(PlainForm.ValueFromJson(start)) < 0) matches = false;
				if (matches && stop != null && indexed.CompareTo(PlainForm.ValueFromJson(stop)) > 0) matches = false;
				if (matches)
					hits.Add(new KeyValuePair<IComparable, JsonObject>(indexed, json));
			}
			hits.Sort((a, b) => a.Key.CompareTo(b.Key));
			return hits.GetRange(0, Math.Min(limit, hits.Count)).ConvertAll(hit => hit.Value);
		}
	}
}
