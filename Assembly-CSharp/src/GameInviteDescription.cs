using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PlayerIOClient;

public class GameInviteDescription
{
	// the game invite ID. This is always set from the database, so as long as you create invite descriptions
	// based on deserialized database objects then ID will be set properly. We only want the server to create invite IDs
	// and we RELY on this in the CopyToDatabaseObject method below.
	public string InviteID
	{
		get;
		private set;
	}

	// the game we're inviting to
	public string GameID
	{
		get;
		private set;
	}

	// the player ID of the inviter
	public string InviterPlayerID
	{
		get;
		private set;
	}

	// the name of the inviter (so we can nag them if we don't see a response
	// quickly).
	public string InviterName
	{
		get;
		private set;
	}

	// the player ID of the invitee.
	public string InviteePlayerID
	{
		get;
		private set;
	}

	// when the invite expires. This is required because we don't delete invites
	// when somebody does a batch invite; we need them to remain
	// for a period of time so that we can accept/decline a response from the
	// invited player should they choose to respond (which, by the way, might be
	// long after we send it - be it hours, days, weeks or even months!).
	//
	// When the invite expires it is silently deleted the next time the player tries
	// to respond (or perhaps on login). This date is UTC.
	public DateTime InviteExpires
	{
		get;
		private set;
	}

	// whether the invite is accepted or declined or still open.
	public enum InviteStatus
	{
		UNDECIDED,		// still waiting for a reponse
		ACCEPTED,		// accepted by the recipient
		DECLINED,		// declined by the recipient
	}

	public InviteStatus Status
	{
		get;
		private set;
	}

	// invite by email constructor
	public GameInviteDescription()
	{
	}

	// invite by player ID constructor
	public GameInviteDescription(string gameID, string inviterID, string inviterName, string inviteeID)
	{
		InviteID = "Unset";			// the invite service will fill this in when it saves us in the database.
		GameID = gameID;
		InviterPlayerID = inviterID;
		InviterName = inviterName;
		InviteePlayerID = inviteeID;
		InviteExpires = DateTime.UtcNow + TimeSpan.FromHours(24);
		Status = InviteStatus.UNDECIDED;
	}

	public void CopyToDatabaseObject(DatabaseObject obj)
	{
		// by convention we never set the InviteID because we want PlayerIO
		// to generate a RANDOM id for utmost security.
		obj.Set("GameID", GameID);
		obj.Set("InviterPlayerID", InviterPlayerID);
		obj.Set("InviterName", InviterName);
		obj.Set("InviteePlayerID", InviteePlayerID);
		obj.Set("InviteExpires", InviteExpires);
		obj.Set("Status", Status.ToString());
	}

	public void CopyFromDatabaseObject(DatabaseObject databaseObject)
	{
		InviteID = databaseObject.Key;
		GameID = databaseObject.GetString("GameID");
		InviterPlayerID = databaseObject.GetString("InviterPlayerID");
		InviterName = databaseObject.GetString("InviterName");
		InviteePlayerID = databaseObject.GetString("InviteePlayerID");
		InviteExpires = databaseObject.GetDateTime("InviteExpires");
		Status = (InviteStatus)Enum.Parse(typeof(InviteStatus), databaseObject.GetString("Status"));
	}

	public void CopyToMessage(Message message)
	{
		message.Add(InviteID);
		message.Add(GameID);
		message.Add(InviterPlayerID);
		message.Add(InviterName);
		message.Add(InviteePlayerID);
		message.Add(InviteExpires.Ticks);
		message.Add(Status.ToString());
	}

	public uint CopyFromMessage(Message message, uint offset)
	{
		InviteID = message.GetString(offset++);
		GameID = message.GetString(offset++);
		InviterPlayerID = message.GetString(offset++);
		InviterName = message.GetString(offset++);
		InviteePlayerID = message.GetString(offset++);
		InviteExpires = new DateTime(message.GetLong(offset++));
		Status = (InviteStatus)Enum.Parse(typeof(InviteStatus), message.GetString(offset++));

		return offset;
	}

	public void AcceptInvite()
	{
		Assert.Test(Status == InviteStatus.UNDECIDED, "Accepted but Status != InviteStatus.UNDECIDED");
		Status = InviteStatus.ACCEPTED;
	}

	public void DeclineInvite()
	{
		Assert.Test(Status == InviteStatus.UNDECIDED, "Declined by Status != InviteStatus.UNDECIDED");
		Status = InviteStatus.DECLINED;
	}

	// actualID can be a player ID.
	public void UpdateInvite(string actualID)
	{
		Assert.Test(InviteePlayerID.Contains("@"), "invite by email",
			delegate(Dictionary<string, string> details, List<string> dumpList)
			{
				details["actualID"] = actualID;
				details["InviteID"] = InviteID;
				details["GameID"] = GameID;
				details["InviterPlayerID"] = InviterPlayerID;
				details["InviterName"] = InviterName;
				details["InviteePlayerID"] = InviteePlayerID;
				details["Status"] = Status.ToString();
			}
		);

		InviteePlayerID = actualID;
	}
}
