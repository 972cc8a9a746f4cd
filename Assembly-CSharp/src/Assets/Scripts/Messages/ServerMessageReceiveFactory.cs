/*
 * Turns a server message's type string into a new, empty receive-message object; only Type is read
 * here. Unknown types return null, so callers must handle a null result.
 */
using System;


internal class ServerMsgReceiveFactory
{
	public static ServerMessageReceive CreateServerMessage(PlayerIOClient.Message message)
	{
		Assert.Test(message != null);

		switch (message.Type)
		{
			case "GAMEINIT":
				return new SMRGameInit();

			case "GAMEINITFAILED":
				return new SMRGameInitFailed();

			case "ACTION":
				return new SMRPlayerAction();

			case "ACTIONREFUSED":
				return new SMRPlayerActionRefused();

			case "VERSIONMISMATCH":
				return new SMRVersionMismatch();

			case "JOINFAILED":
				return new SMRJoinFailed();

			case "OBSERVERURLUPDATE":
				return new SMRObserverUrlUpdate();

			case "RECIPEUPGRADE":
				return new SMRRecipeUpgrade();
		}

		return null;
	}
}
