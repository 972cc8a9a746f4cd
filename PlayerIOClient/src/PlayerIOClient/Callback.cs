using System;

namespace PlayerIOClient
{
	public delegate void Callback();
	public delegate void Callback<in T>(T value);

	public enum ErrorCode
	{
		GeneralError = 0,
		AccessDenied = 1,
		InvalidArgument = 2,
		UnknownUser = 3,
		InvalidPassword = 4,
		InvalidRegistrationData = 5,
		InvalidBigDBKey = 6,
		BigDBObjectDoesNotExist = 7,
		// An optimistic save of an object that changed since it was loaded; the game's code checks it under both names.
		StaleVersion = 8,
		StaleData = StaleVersion,
		NotEnoughCoins = 9,
		UnknownPayVaultProvider = 10,
		VaultItemNotFound = 11,
		UnknownRoom = 12,
	}

	public class PlayerIOError : Exception
	{
		public readonly ErrorCode ErrorCode;

		public PlayerIOError(ErrorCode errorCode, string message) : base(message)
		{
			ErrorCode = errorCode;
		}

		public override string ToString()
		{
			return "PlayerIOError[" + ErrorCode + "]: " + Message;
		}
	}

	public class PlayerIORegistrationError : PlayerIOError
	{
		public readonly string UsernameError;
		public readonly string PasswordError;
		public readonly string EmailError;
		public readonly string CaptchaError;

		public PlayerIORegistrationError(ErrorCode errorCode, string message, string usernameError, string passwordError, string emailError, string captchaError)
			: base(errorCode, message)
		{
			UsernameError = usernameError;
			PasswordError = passwordError;
			EmailError = emailError;
			CaptchaError = captchaError;
		}
	}
}

namespace PlayerIOClient.Internal
{
	// The error the library's internal callers name; the public one under the internal namespace.
	public class PlayerIOError : PlayerIOClient.PlayerIOError
	{
		public PlayerIOError(ErrorCode errorCode, string message) : base(errorCode, message)
		{
		}
	}
}
