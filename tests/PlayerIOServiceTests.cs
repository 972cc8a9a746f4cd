using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using PlayerIOClient;
using PlayerIOClient.Internal;
using PlayerIOClient.Internal.MPB;
using PlayerIOError = PlayerIOClient.PlayerIOError;
using UnityEngine;

// In a namespace with its own using, so that Assert is xunit's and not the game's (global) Assert.
namespace LanleVo.Tests;
using Xunit;

// The PlayerIO client library against the service stand-in on 127.0.0.1, through the real wire format.
[Collection("Engine")]
public class PlayerIOServiceTests : IDisposable
{
	private readonly string data = Path.Combine(Path.GetTempPath(), "playerio-test-" + Guid.NewGuid().ToString("N"));
	private readonly OnlineTests.ServiceFixture service;

	public PlayerIOServiceTests()
	{
		service = new OnlineTests.ServiceFixture(data);
		Environment.SetEnvironmentVariable("PLAYERIO_URL", service.Url);
		PlayerIO.UnityInit(new GameObject("PlayerIO").AddComponent<MonoBehaviour>());
	}

	public void Dispose()
	{
		service.Dispose();
		Directory.Delete(data, true);
	}

	// Runs frames until the callbacks set the result (the calls answer on the frame loop).
	private static T Await<T>(Func<T> result) where T : class
	{
		for (int frame = 0; frame < 500 && result() == null; frame++)
		{
			Engine.RunFrame(0.02f);
			System.Threading.Thread.Sleep(5);
		}
		return result();
	}

	private Client Register(string name)
	{
		Client client = null;
		PlayerIO.QuickConnect.SimpleRegister("lanlevo", name, "secret", name + "@example.org", null, null, null, null, c => client = c, e => Assert.Fail(e.ToString()));
		return Await(() => client);
	}

	// The service's answer to a request as no call of the library makes it, or null when it finds nothing there.
	private byte[] Raw(string path, byte[] body, string token)
	{
		using HttpClient http = new HttpClient();
		HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, service.Url + "/" + path);
		if (body != null)
			request.Content = new ByteArrayContent(body);
		request.Headers.Add("playertoken", token ?? string.Empty);
		HttpResponseMessage response = http.Send(request);
		return response.IsSuccessStatusCode ? response.Content.ReadAsByteArrayAsync().Result : null;
	}

	[Fact]
	public void SimpleConnectAndVaultRefresh()
	{
		Register("ann");
		Client client = null;
		PlayerIOError refused = null;
		PlayerIO.QuickConnect.SimpleConnect("lanlevo", "ann", "wrong", c => client = c, e => refused = e);
		Assert.Equal(ErrorCode.InvalidPassword, Await(() => refused).ErrorCode);
		PlayerIO.QuickConnect.SimpleConnect("lanlevo", "ann", "secret", c => client = c, e => Assert.Fail(e.ToString()));
		Assert.Equal("simpleann", Await(() => client).ConnectUserId);

		service.Credit("simpleann", 7);
		// The tables the service keeps vaults, prices and users in are not the client's: it can neither load nor make them,
		// by their names or by any path to them or out of the service's BigDB.
		foreach (string table in new[] { "PayVault", "PayVaultItems", "Users", "./PayVault", "PlayerObjects/../Users", "../gamefs" })
		{
			PlayerIOError denied = null;
			client.BigDB.LoadOrCreate(table, "simpleann", o => Assert.Fail(table), e => denied = e);
			Assert.Equal(ErrorCode.AccessDenied, Await(() => denied).ErrorCode);
		}
		// Nor by a request made by hand: a save that names another table than its object's is made in the one named, the
		// GameFS serves no file outside its folder, and a partner's sign-in is never a simple user's.
		string token = (string)typeof(Client).GetField("Token", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
		JsonObject vault = new JsonObject { ["table"] = "PayVault", ["key"] = "simpleann", ["properties"] = PlainForm.PropertiesToJson(new DatabaseObject().Set("Coins", 5000)) };
		Assert.NotNull(Raw("bigdb/save", Encoding.UTF8.GetBytes(new JsonObject { ["table"] = "PlayerObjects", ["object"] = vault, ["optimistic"] = false }.ToJsonString()), token));
		Assert.Null(Raw("gamefs/" + Path.GetFullPath(Path.Combine(data, "bigdb", "Users", "simpleann.json")), null, null));
		byte[] connect = Raw("api/10", MessageSerializer.Serialize(new ApiChannel.ConnectArgs { ConnectionId = "simple", UserId = "ann" }), null);
		Assert.Equal((int)ErrorCode.AccessDenied, MessageSerializer.Deserialize<ApiChannel.ApiError>(new MemoryStream(connect, 2, connect.Length - 2)).ErrorCode);
		string refreshed = null;
		client.PayVault.Refresh(() => refreshed = "done", e => Assert.Fail(e.ToString()));
		Await(() => refreshed);
		Assert.Equal(7, client.PayVault.Coins);
	}
}
