using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using LanleVoHost;
using PlayerIOClient;
using PlayerIOClient.Internal;
using UnityEngine;

namespace LanleVo.Tests;
using Xunit;
using Assert = Xunit.Assert;

// The game online as the client plays it: ConnectionMgr in the host's scene, through the PlayerIO client, against
// the service stand-in on 127.0.0.1 (one for the tests that run the engine; each test signs up its own player).
[Collection("Engine")]
public class OnlineTests : IDisposable
{
	// The service stand-in as the host runs it: a process of its own, with its own data folder, which the test writes as
	// an administrator would (a player's crowns, an item's price).
	public class ServiceFixture : IDisposable
	{
		public readonly string Url;
		internal readonly string Data;
		private readonly Process _process;

		public ServiceFixture() : this(Path.Combine(AppContext.BaseDirectory, "playerio-host-test"))
		{
		}

		// A service of a test's own, with its data in that folder.
		internal ServiceFixture(string data)
		{
			Data = data;
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_process = Program.StartService(port.ToString(), data);
			Url = "http://127.0.0.1:" + port;
		}

		public void Dispose()
		{
			_process.Kill();
			_process.WaitForExit();
		}

		// Gives the user crowns in its vault.
		internal void Credit(string userId, int coins)
		{
			Write("PayVault", userId, vault => vault.Set("Coins", (vault.Contains("Coins") ? vault.GetInt("Coins") : 0) + coins));
		}

		// Sells the item at that price, over the config's.
		internal void SetPrice(string itemKey, int coins)
		{
			Write("PayVaultItems", itemKey, item => item.Set("PriceCoins", coins));
		}

		// Changes the service's object in its file, as the service keeps it, with a new version.
		private void Write(string table, string key, Action<DatabaseObject> change)
		{
			string file = Path.Combine(Data, "bigdb", table, key + ".json");
			JsonObject stored = File.Exists(file) ? (JsonObject)JsonNode.Parse(File.ReadAllText(file)) : null;
			DatabaseObject obj = stored == null ? new DatabaseObject() : PlainForm.FromJson(stored);
			change(obj);
			string version = ((stored == null ? 0 : long.Parse((string)stored["version"])) + 1).ToString();
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllText(file, new JsonObject { ["table"] = table, ["key"] = key, ["version"] = version, ["properties"] = PlainForm.PropertiesToJson(obj) }.ToJsonString());
		}
	}

	private readonly ServiceFixture service;
	private readonly string data;

	public OnlineTests(ServiceFixture fixture)
	{
		service = fixture;
		data = fixture.Data;
		Environment.SetEnvironmentVariable("PLAYERIO_URL", service.Url);
		if (GameObject.Find("Globals") != null)
			SceneBuilder.Quit();
		Program.Start(false);
		RunFramesUntil(() => Globals.ConnectionMgr.PlayerDescription != null);
	}

	// The client goes back to its guest, as logging out does, so that the next start is a guest's again.
	public void Dispose()
	{
		string[] guest = Await(completed => Globals.ConnectionMgr.BecomeGuest(completed));
		SceneBuilder.Quit();
		Assert.Equal("True", guest[0]);
	}

	private static void RunFramesUntil(Func<bool> done)
	{
		for (int frame = 0; frame < 6000 && !done(); frame++)
		{
			Engine.RunFrame(0.02f);
			Thread.Sleep(2);
		}
		Assert.True(done());
	}

	private static string[] Await(Action<Action<bool, string>> call)
	{
		string[] answer = null;
		call((success, message) => answer = new[] { success.ToString(), message });
		RunFramesUntil(() => answer != null);
		return answer;
	}

	private static string Register()
	{
		string email = Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.org";
		Assert.Equal("True", Await(completed => Globals.ConnectionMgr.Register(email, "secret", completed))[0]);
		return email;
	}

	[Fact]
	public void RegisterAndLogin()
	{
		string email = Register();
		Assert.Equal(email, Globals.ConnectionMgr.PlayerDescription.Email);
		Assert.False(Globals.ConnectionMgr.PlayerDescription.IsGuest);

		Assert.Equal(new[] { "False", "password is incorrect" }, Await(completed => Globals.ConnectionMgr.Login(email, "wrong", completed)));
		Assert.Equal("True", Await(completed => Globals.ConnectionMgr.Login(email, "secret", completed))[0]);
		Assert.Equal(email, Globals.ConnectionMgr.PlayerDescription.Email);
		Assert.Equal(9, Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions.Count);
	}

	// Two changes to one prince at once: both load the same version, the later save is stale and is made again on the newer one.
	[Fact]
	public void StaleSaveIsMadeAgain()
	{
		Register();
		PrinceDescription prince = Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0];
		string[] first = null, second = null;
		Globals.ConnectionMgr.RequestInventoryChange(prince.PrinceID, new List<InventoryItem> { new InventoryItem("wo_spirit_key") }, new List<string>(), (s, m) => first = new[] { s.ToString(), m });
		Globals.ConnectionMgr.RequestInventoryChange(prince.PrinceID, new List<InventoryItem> { new InventoryItem("wo_booster_standard") }, new List<string>(), (s, m) => second = new[] { s.ToString(), m });
		Thread.Sleep(300);
		RunFramesUntil(() => first != null && second != null);
		Assert.Equal("True", first[0]);
		Assert.Equal("True", second[0]);

		PrinceDescription stored = null;
		PrinceDescription.LoadPrinceDesc(Globals.ConnectionMgr.Client.BigDB, prince.PrinceID, (loaded, error) => stored = loaded);
		RunFramesUntil(() => stored != null);
		Assert.Equal(new[] { "wo_spirit_key", "wo_booster_standard" }, stored.ResourcesInGame.OrderByDescending(key => key));
	}

	// Market items bought with the crowns the vault holds: the price is taken and the item given; without the crowns, refused.
	[Fact]
	public void MarketItemIsBoughtWithHeldCrowns()
	{
		Register();
		service.SetPrice("wo_spirit_key", 30);
		service.Credit(Globals.ConnectionMgr.Client.ConnectUserId, 50);

		Assert.Equal("True", Await(completed => Globals.ConnectionMgr.BuyItem("market_spirit_key", completed))[0]);
		Assert.Equal(20, Globals.ConnectionMgr.PlayerDescription.NumGems);
		Assert.Contains(Globals.ConnectionMgr.PlayerDescription.Inventory, item => item.Key == "wo_spirit_key");

		Assert.Equal(new[] { "False", "You don't have enough crowns." }, Await(completed => Globals.ConnectionMgr.BuyItem("market_spirit_key", completed)));
		Globals.ConnectionMgr.RefreshPlayerDescription();
		RunFramesUntil(() => Globals.ConnectionMgr.PlayerDescription.NumGems == 20);
	}

	// A new world, launched as the main menu does: the room makes it and runs the game's server side; the client gets it
	// and plays the prince in it, its logged errors going to the service's ErrorLog. Left, the room saves it, and the next
	// launch goes on from the save.
	[Fact]
	public void WorldIsPlayedInARoom()
	{
		Register();
		PrinceDescription prince = Globals.ConnectionMgr.PlayerDescription.PrinceDescriptions[0];
		GameDescription[] found = null;
		Globals.ConnectionMgr.FindGames(prince, (games, error) => found = games);
		RunFramesUntil(() => found != null);
		Assert.NotEmpty(found);

		Connection connection = null;
		string failed = null;
		Globals.ConnectionMgr.LaunchGame(prince, found[0].GameID, (c, result, reason) => { connection = c; failed = reason; });
		RunFramesUntil(() => connection != null || failed != null);
		Assert.Equal(string.Empty, failed);
		Assert.Equal(found[0].GameID, Globals.GameInstance.Game.GameDescription.GameID);
		Assert.Equal(prince.PrinceID, Globals.GameInstance.LocalPlayer.PrinceID);

		// An error logged in the world goes to the service's ErrorLog (the scene's LogDisplay sends it), with the world's ID.
		string error = "Error: No ants for " + prince.PrinceID;
		Log.LogError(LogCategory.Game, error.Substring("Error: ".Length));
		RunFramesUntil(() => File.Exists(Path.Combine(data, "errorlog.txt")) && File.ReadAllLines(Path.Combine(data, "errorlog.txt")).Any(line => line.Contains(error) && line.Contains(found[0].GameID)));

		Globals.ConnectionMgr.ReturnToTopMenu();
		RunFramesUntil(() => !connection.Connected);
		prince = Globals.ConnectionMgr.PlayerDescription.GetPrinceDescriptionByID(prince.PrinceID);
		Assert.Equal(found[0].GameID, prince.GameID);
		DatabaseObject save = null;
		RunFramesUntil(() =>
		{
			Globals.ConnectionMgr.Client.BigDB.Load("GameSaves", found[0].GameID, obj => save = obj);
			Thread.Sleep(50);
			return save != null;
		});

		connection = null;
		failed = null;
		Globals.ConnectionMgr.LaunchGame(prince, prince.GameID, (c, result, reason) => { connection = c; failed = reason; });
		RunFramesUntil(() => connection != null || failed != null);
		Assert.Equal(string.Empty, failed);
		Assert.Equal(prince.PrinceID, Globals.GameInstance.LocalPlayer.PrinceID);
	}
}
