/*
 * Ties a logged-in user's token to the service calls. Client stores the channel and token, hands
 * the token to the channel, and builds one of each service object around itself. PlainCall posts a
 * JSON body to PlayerIO.Endpoint plus a path, as a coroutine on PlayerIO.owner. It then passes the
 * answer's "result" to the success action, or turns a missing or "error" answer into a
 * PlayerIOError. ErrorLog and ClientPartnerPay build their requests on PlainCall, while GameFS
 * only builds URLs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using PlayerIOClient.Internal;

namespace PlayerIOClient
{
	// A connected user: the channel its token rides on, and the services reached through it.
	public class Client
	{
		internal readonly ApiChannel.UnityApiChannel Channel;
		internal readonly string Token;

		internal Client(ApiChannel.UnityApiChannel channel, string token, string userId)
		{
			Channel = channel;
			Token = token;
			ConnectUserId = userId;
			// The token is given to the channel before the services are made, so calls through the
			// channel carry this user's token.
			channel.SetToken(token);
			BigDB = new BigDB(this);
			PayVault = new PayVault(this);
			Multiplayer = new Multiplayer(this);
			GameFS = new GameFS();
			ErrorLog = new ErrorLog(this);
			PartnerPay = new ClientPartnerPay(this);
		}

		public string ConnectUserId { get; private set; }
		public BigDB BigDB { get; private set; }
		public PayVault PayVault { get; private set; }
		public Multiplayer Multiplayer { get; private set; }
		public GameFS GameFS { get; private set; }
		public ErrorLog ErrorLog { get; private set; }
		public PartnerPay PartnerPay { get; private set; }

		// A call in the plain form (see PlainForm), run as a coroutine of PlayerIO's owner like the API calls.
		internal void PlainCall(string path, JsonObject args, Action<JsonNode> success, Callback<PlayerIOError> error)
		{
			// PlayerIO.owner is the object the request coroutine runs on. Without it, the call
			// fails here at once by throwing, not through the error callback.
			if (PlayerIO.owner == null)
				throw new PlayerIOError(ErrorCode.GeneralError, "You have to call PlayerIO.UnityInit(..) before you can call any of the other methods.");
			PlayerIO.owner.StartCoroutine(plainCall(path, args, success, error));
		}

		private IEnumerator plainCall(string path, JsonObject args, Action<JsonNode> success, Callback<PlayerIOError> error)
		{
			// The token rides in the "playertoken" header, and args is sent as a UTF-8 JSON
			// request body.
			WWW www = new WWW(PlayerIO.Endpoint + "/" + path, Encoding.UTF8.GetBytes(args.ToJsonString()), new Hashtable { { "playertoken", Token } });
			yield return www;
			JsonObject answer = null;
			try
			{
				// Any text that is not a JSON object, including an empty or failed response,
				// leaves answer null instead of throwing.
				answer = JsonNode.Parse(www.text) as JsonObject;
			}
			catch (Exception)
			{
			}
			if (answer == null || answer["error"] != null)
			{
				// Without an answer, the error is GeneralError with WWW's own error text, or a
				// fixed message when there is none. With an answer, the service's number is cast
				// to ErrorCode, so 8 reads as StaleVersion.
				PlayerIOError failure = answer == null
					? new PlayerIOError(ErrorCode.GeneralError, www.error ?? "The service gave no answer")
					: new PlayerIOError((ErrorCode)(int)answer["error"], (string)answer["message"]);
				if (error != null)
					error(failure);
				else
					UnityEngine.Debug.LogError(failure);
				yield break;
			}
			// An exception thrown by success is not caught here.
			success(answer["result"]);
		}
	}

	// The game's files: served by the service under gamefs/.
	public class GameFS
	{
		public string GetUrl(string path)
		{
			// TrimStart removes every leading slash, so GetUrl("/maps/a.png") and
			// GetUrl("maps/a.png") both give Endpoint + "/gamefs/maps/a.png".
			return PlayerIO.Endpoint + "/gamefs/" + path.TrimStart('/');
		}
	}

	public class ErrorLog
	{
		private readonly Client client;

		internal ErrorLog(Client client)
		{
			this.client = client;
		}

		public void WriteError(string error)
		{
			WriteError(error, null, null, null);
		}

		public void WriteError(string error, string details, string stacktrace, Dictionary<string, string> extraData)
		{
			JsonObject extra = new JsonObject();
			// A null extraData is sent as an empty object; otherwise each pair is copied into it.
			if (extraData != null)
				foreach (KeyValuePair<string, string> pair in extraData)
					extra[pair.Key] = pair.Value;
			JsonObject args = new JsonObject { ["error"] = error, ["details"] = details, ["stacktrace"] = stacktrace, ["extraData"] = extra };
			// Neither callback is given, so a failed write only reaches the Unity log through
			// plainCall.
			client.PlainCall("errorlog/write", args, delegate(JsonNode result) { }, null);
		}
	}

	internal class ClientPartnerPay : PartnerPay
	{
		private readonly Client client;
		/// <summary>
		/// This is null until a SetTag call succeeds. Only SetTag's success handler sets it, so a
		/// failed call keeps the previous partner.
		/// </summary>
		private string currentPartner;

		public ClientPartnerPay(Client client)
		{
			this.client = client;
		}

		public override string CurrentPartner { get { return currentPartner; } }

		public override void Trigger(string key, uint count, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			client.PlainCall("partnerpay/trigger", new JsonObject { ["key"] = key, ["count"] = count }, delegate(JsonNode result)
			{
				if (successCallback != null)
					successCallback();
			}, errorCallback);
		}

		public override void SetTag(string partnerId, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			client.PlainCall("partnerpay/settag", new JsonObject { ["partnerId"] = partnerId }, delegate(JsonNode result)
			{
				currentPartner = partnerId;
				if (successCallback != null)
					successCallback();
			}, errorCallback);
		}
	}
}
