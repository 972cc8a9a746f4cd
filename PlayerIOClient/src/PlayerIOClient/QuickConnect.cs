/*
 * Declares the abstract entry points for signing in, registering, fetching a captcha and
 * recovering a password, each taking a success and an error callback. Subclasses implement only
 * the six abstract methods, and each of the six concrete overloads supplies null as the error
 * callback and forwards every other argument unchanged to the abstract method of the same name.
 */
using System.Collections.Generic;

namespace PlayerIOClient {
	public abstract class QuickConnect {
		public abstract void SimpleConnect(string gameId, string usernameOrEmail, string password, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback);
		public abstract void SimpleGetCaptcha(string gameId, int width, int height, Callback<SimpleGetCaptchaOutput> successCallback, Callback<PlayerIOError> errorCallback);
		/// <summary>
		/// Unlike the other abstract methods, registration reports failure through a
		/// Callback&lt;PlayerIORegistrationError&gt; rather than a Callback&lt;PlayerIOError&gt;,
		/// so its error handler must accept that type.
		/// </summary>
		public abstract void SimpleRegister(string gameId, string username, string password, string email,
			string captchaKey, string captchaValue, Dictionary<string, string> extraData, string partnerId,
			Callback<Client> successCallback, Callback<PlayerIORegistrationError> errorCallback);
		public abstract void SimpleRecoverPassword(string gameId, string usernameOrEmail, Callback successCallback, Callback<PlayerIOError> errorCallback);
		public abstract void FacebookOAuthConnect(string gameId, string access_token, string partnerId, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback);
		public abstract void KongregateConnect(string gameId, string userId, string gameAuthToken, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback);
		
		/// <summary>
		/// Passing null leaves error handling to whatever the implementation does with a missing
		/// error callback, so callers that need failures reported should use the five-argument
		/// form.
		/// </summary>
		public void SimpleConnect(string gameId, string usernameOrEmail, string password, Callback<Client> successCallback) {
			SimpleConnect(gameId, usernameOrEmail, password, successCallback, null);
		}
		
		public void SimpleGetCaptcha(string gameId, int width, int height, Callback<SimpleGetCaptchaOutput> successCallback) {
			SimpleGetCaptcha(gameId, width, height, successCallback, null);
		}
		
		public void SimpleRegister(string gameId, string username, string password, string email,
			string captchaKey, string captchaValue, Dictionary<string, string> extraData, string partnerId,
			Callback<Client> successCallback) {
			SimpleRegister(gameId, username, password, email, captchaKey, captchaValue, extraData, partnerId, successCallback, null);
		}
		
		public void SimpleRecoverPassword(string gameId, string usernameOrEmail, Callback successCallback) {
			SimpleRecoverPassword(gameId, usernameOrEmail, successCallback, null);
		}
		
		public void FacebookOAuthConnect(string gameId, string access_token, string partnerId, Callback<Client> successCallback) {
			FacebookOAuthConnect(gameId, access_token, partnerId, successCallback, null);
		}
		
		/// <summary>
		/// Like the other overloads, the Kongregate user id and game auth token pass through
		/// untouched, and only the error callback is defaulted.
		/// </summary>
		public void KongregateConnect(string gameId, string userId, string gameAuthToken, Callback<Client> successCallback) {
			KongregateConnect(gameId, userId, gameAuthToken, successCallback, null);
		}
	}
}
