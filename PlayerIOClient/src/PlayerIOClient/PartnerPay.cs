/*
 * Gives partner-pay calls convenience overloads that fill in defaults and forward to two abstract
 * methods, so a subclass implements only the full Trigger and SetTag.
 */
namespace PlayerIOClient {
	public abstract class PartnerPay {
		public abstract string CurrentPartner { get; }
		
		public abstract void Trigger(string key, uint count, Callback successCallback, Callback<PlayerIOError> errorCallback);
		public abstract void SetTag(string partnerId, Callback successCallback, Callback<PlayerIOError> errorCallback);
		
		/// <summary>
		/// Defaults count to 1 and both callbacks to null; the abstract Trigger decides what a null
		/// callback means.
		/// </summary>
		public void Trigger(string key) {
			Trigger(key, 1, null, null);
		}
		public void Trigger(string key, Callback successCallback) {
			Trigger(key, 1, successCallback, null);
		}
		public void Trigger(string key, Callback successCallback, Callback<PlayerIOError> errorCallback) {
			Trigger(key, 1, successCallback, errorCallback);
		}
		public void Trigger(string key, uint count, Callback successCallback) {
			Trigger(key, count, successCallback, null);
		}
		 
		public void SetTag(string partnerId) {
			SetTag(partnerId, null, null);
		}
		public void SetTag(string partnerId, Callback successCallback) {
			SetTag(partnerId, successCallback, null);
		}
	}
}
