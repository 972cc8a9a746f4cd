/*
 * Sets up the client's link to the service and its sign-in calls. PlayerIO keeps the MonoBehaviour
 * given to UnityInit and makes a new API channel at the endpoint's /api path for each sign-in.
 * UnityQuickConnect fills a caller for each sign-in method, and its Convert wraps the answer's
 * token and user id into a Client bound to the same channel. Registration and password recovery
 * call the channel directly instead of going through a caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient.Internal;

namespace PlayerIOClient
{
	// The entry to the service: its calls run as coroutines of the owner, so their callbacks come on the frame loop.
	public static class PlayerIO
	{
		internal static MonoBehaviour owner;
		/// <summary>
		/// One shared instance backs the QuickConnect property.
		/// </summary>
		private static readonly QuickConnect quickConnect = new UnityQuickConnect();

		public static void UnityInit(MonoBehaviour owner)
		{
			PlayerIO.owner = owner;
		}

		public static QuickConnect QuickConnect { get { return quickConnect; } }

		// The service's address: the setting PLAYERIO_URL, else the stand-in's default on this machine.
		internal static string Endpoint
		{
			get { return (Environment.GetEnvironmentVariable("PLAYERIO_URL") ?? "http://127.0.0.1:8790").TrimEnd('/'); }
		}

		internal static ApiChannel.UnityApiChannel NewChannel()
		{
			// Each call makes a separate channel, and a Client built from a sign-in keeps the
			// channel it came on.
			return new ApiChannel.UnityApiChannel(Endpoint + "/api");
		}
	}

	public class SimpleGetCaptchaOutput
	{
		public readonly string CaptchaKey;
		public readonly string CaptchaImageUrl;

		internal SimpleGetCaptchaOutput(string captchaKey, string captchaImageUrl)
		{
			CaptchaKey = captchaKey;
			CaptchaImageUrl = captchaImageUrl;
		}
	}

	internal class UnityQuickConnect : QuickConnect
	{
		private class SimpleConnectCaller : ApiChannel.SimpleConnectCaller<Client>
		{
			/// <summary>
			/// The cast holds because every caller in this class gets its Channel from
			/// PlayerIO.NewChannel.
			/// </summary>
			public override Client Convert(ApiChannel.SimpleConnectResponse output) { return new Client((ApiChannel.UnityApiChannel)Channel, output.Token, output.UserId); }
		}

		private class CaptchaCaller : ApiChannel.GetCaptchaCaller<SimpleGetCaptchaOutput>
		{
			public override SimpleGetCaptchaOutput Convert(ApiChannel.GetCaptchaOutput output) { return new SimpleGetCaptchaOutput(output.CaptchaKey, output.CaptchaImageUrl); }
		}

		private class FacebookCaller : ApiChannel.AccessTokenConnectCaller<Client>
		{
			public override Client Convert(ApiChannel.AccessTokenConnectOutput output) { return new Client((ApiChannel.UnityApiChannel)Channel, output.Token, output.UserId); }
		}

		private class PartnerConnectCaller : ApiChannel.ConnectCall<Client>
		{
			public override Client Convert(ApiChannel.ConnectOutput output) { return new Client((ApiChannel.UnityApiChannel)Channel, output.Token, output.UserId); }
		}

		public override void SimpleConnect(string gameId, string usernameOrEmail, string password, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			new SimpleConnectCaller { Channel = PlayerIO.NewChannel(), GameId = gameId, UsernameOrEmail = usernameOrEmail, Password = password }
				.CallAsync(successCallback, errorCallback);
		}

		public override void SimpleGetCaptcha(string gameId, int width, int height, Callback<SimpleGetCaptchaOutput> successCallback, Callback<PlayerIOError> errorCallback)
		{
			new CaptchaCaller { Channel = PlayerIO.NewChannel(), GameId = gameId, Width = width, Height = height }.CallAsync(successCallback, errorCallback);
		}

		public override void SimpleRegister(string gameId, string username, string password, string email,
			string captchaKey, string captchaValue, Dictionary<string, string> extraData, string partnerId,
			Callback<Client> successCallback, Callback<PlayerIORegistrationError> errorCallback)
		{
			// The channel is kept in a local variable so that the new Client is bound to the
			// channel the registration ran on.
			ApiChannel.UnityApiChannel channel = PlayerIO.NewChannel();
			ApiChannel.SimpleRegisterArgs args = new ApiChannel.SimpleRegisterArgs
			{
				GameId = gameId, Username = username, Password = password, Email = email,
				CaptchaKey = captchaKey, CaptchaValue = captchaValue, ExtraData = KeyValueEntryConverter.Convert(extraData), PartnerId = partnerId,
			};
			// Calls the channel directly, naming the call by number, with
			// PlayerIORegistrationError as the error type to match errorCallback.
			channel.Call<ApiChannel.SimpleRegisterArgs, ApiChannel.SimpleRegisterOutput, PlayerIORegistrationError>(403, args, delegate(ApiChannel.SimpleRegisterOutput output)
			{
				// With a null successCallback, a registration can succeed without any Client being
				// made.
				if (successCallback != null)
					successCallback(new Client(channel, output.Token, output.UserId));
			}, errorCallback);
		}

		public override void SimpleRecoverPassword(string gameId, string usernameOrEmail, Callback successCallback, Callback<PlayerIOError> errorCallback)
		{
			ApiChannel.SimpleRecoverPasswordArgs args = new ApiChannel.SimpleRecoverPasswordArgs { GameId = gameId, UsernameOrEmail = usernameOrEmail };
			// The answer carries nothing, so success gets no value; a fresh channel is used
			// because no Client comes of this call.
			PlayerIO.NewChannel().Call<ApiChannel.SimpleRecoverPasswordArgs, ApiChannel.EmptyOutput, Internal.PlayerIOError>(406, args, delegate(ApiChannel.EmptyOutput output)
			{
				if (successCallback != null)
					successCallback();
			}, errorCallback);
		}

		public override void FacebookOAuthConnect(string gameId, string access_token, string partnerId, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			// Signs in with an access token, sending the partner id along with it.
			new FacebookCaller { Channel = PlayerIO.NewChannel(), GameId = gameId, AccessToken = access_token, PartnerId = partnerId }.CallAsync(successCallback, errorCallback);
		}

		// Kongregate signs in through the general connect, as the connection "kongregate".
		public override void KongregateConnect(string gameId, string userId, string gameAuthToken, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
		{
			// The user id and the game's auth token travel as the general connect's UserId and
			// Auth.
			new PartnerConnectCaller { Channel = PlayerIO.NewChannel(), GameId = gameId, ConnectionId = "kongregate", UserId = userId, Auth = gameAuthToken }
				.CallAsync(successCallback, errorCallback);
		}
	}
}
