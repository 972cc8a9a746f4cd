/*
 * Mirrors one player's record in the BigDB Mentors table. The constructor reads each field with
 * defaults. Each public mutator changes fields, writes them to the backing DatabaseObject,
 * recomputes the sort metric and saves. On a StaleVersion save error, the record is reloaded, this
 * instance's state is replaced, and the mutator runs again on the fresh data. The callbacks passed
 * to StartMentoring and StopMentoring run once a save either succeeds or fails with another error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;

public class MentorEntry
{
	/// <summary>
	/// Backing database object that every mutator writes to before saving; RefreshFrom swaps in a
	/// reloaded one.
	/// </summary>
	private DatabaseObject _obj;
	private readonly BigDB _bigDB;

	public MentorEntry(BigDB bigDB, DatabaseObject obj)
	{
		_obj = obj;
		_bigDB = bigDB;
		
		// A missing key falls back to a default: 0, an empty string, DateTime.MinValue, an empty
		// list or false. SortMetric is taken as stored, not recomputed.
		PlayerID = obj.Key;
		SortMetric = obj.Contains("SortMetric") ? obj.GetInt("SortMetric") : 0;
		PlayerLevel = obj.Contains("PlayerLevel") ? obj.GetInt("PlayerLevel") : 0;
		CurrentVersion = obj.Contains("CurrentVersion") ? obj.GetString("CurrentVersion") : string.Empty;
		CustomPreference = obj.Contains("CustomPreference") ? obj.GetInt("CustomPreference") : 0;
		CooldownExpirationTime = obj.Contains("CooldownExpirationTime") ? obj.GetDateTime("CooldownExpirationTime") : DateTime.MinValue;
		CooldownCounter = obj.Contains("CooldownCounter") ? obj.GetInt("CooldownCounter") : 0;
		// Ratings are read into a new list; StopMentoring later writes them back as a fresh array.
		if (!obj.Contains("MentorRatings"))
		{
			MentorRatings = new List<int>();
		}
		else
		{
			var dbArray = obj.GetArray("MentorRatings");
			MentorRatings = new List<int>(dbArray.Count);
			for (var i = 0; i < dbArray.Count; i++)
			{
				MentorRatings.Add(dbArray.GetInt(i));
			}
		}
		
		LastMentorTime = obj.Contains("LastMentorTime") ? obj.GetDateTime("LastMentorTime") : DateTime.MinValue;
		if (!obj.Contains("MentoringGameIds"))
		{
			MentoringGameIds = new List<string>();
		}
		else
		{
			var dbArray = obj.GetArray("MentoringGameIds");
			MentoringGameIds = new List<string>(dbArray.Count);
			for (var i = 0; i < dbArray.Count; i++)
			{
				MentoringGameIds.Add(dbArray.GetString(i));
			}
		}
		
		IsOnline = obj.Contains("IsOnline") && obj.GetBool("IsOnline");
	}

	public string PlayerID { get; private set; }
	public string CurrentVersion { get; private set; }
	public int CustomPreference { get; private set; }
	public int SortMetric { get; private set; }
	public int PlayerLevel { get; private set; }
	public List<int> MentorRatings { get; private set; }
	public DateTime LastMentorTime { get; private set; }
	public int CooldownCounter { get; private set; }
	public DateTime CooldownExpirationTime { get; private set; }
	public List<string> MentoringGameIds { get; private set; }
	public bool IsOnline { get; private set; }
	/// <summary>
	/// PopSeg is set only by SetOnline; the constructor never reads it.
	/// </summary>
	public string PopSeg { get; private set; }

	/// <summary>
	/// Computes the mentor ranking value and sets it on the object without saving, so each caller
	/// saves afterward.
	/// </summary>
	private void RecomputeSortMetric()
	{
		// Players below level 7 always score 0, and so does anyone whose cooldown has not yet
		// expired.
		if (PlayerLevel < 7)
		{
			SortMetric = 0;
		}
		else if (DateTime.UtcNow < CooldownExpirationTime)
		{
			SortMetric = 0;
		}
		else
		{
			// With no ratings the average defaults to 5; otherwise it is an integer average, so
			// ratings 7 and 8 give 15 / 2 = 7.
			var averageRating = 5;
			if (MentorRatings.Count > 0)
			{
				averageRating = MentorRatings.Sum() / MentorRatings.Count;
			}
			
			// The time since the last mentoring is capped at 21 days, and the MinValue default
			// also ends at that cap.
			var lastMentorAge = DateTime.UtcNow.Subtract(LastMentorTime);
			if (lastMentorAge.TotalDays > 21)
			{
				lastMentorAge = new TimeSpan(21, 0, 0, 0);
			}
			
			// The level is clamped to 7..14 and shifted to 0..7, so level 10 gives 3 and level 20
			// gives 7.
			var levelFit = Math.Min(Math.Max(7, PlayerLevel), 14) - 7;
			
			var numGamesMentoring = MentoringGameIds.Count;
			// Three or more games being mentored gives 0, which is set before returning and skips
			// the weighted sum.
			if (numGamesMentoring >= 3)
			{
				SortMetric = 0;
				_obj.Set("SortMetric", SortMetric);
				return;
			}
			
			// Each term is added and then the running total is multiplied, so earlier terms carry
			// more weight. With CustomPreference 3, no games, average 10, 21 days and level 14,
			// every term is 16, and the total runs 16, 384, 400, 4800, 4816, 57792, 57808, 693696,
			// 693712, 8324544.
			SortMetric = 0;
			SortMetric += (int)((CustomPreference / 3f) * 16);
			SortMetric *= 24;
			// One game gives (2/3)*16 = 10 and two games give 5, after truncation.
			SortMetric += (int)(((3 - numGamesMentoring) / 3f) * 16);
			SortMetric *= 12;
			SortMetric += (int)((averageRating / 10f) * 16);
			SortMetric *= 12;
			SortMetric += (int)((lastMentorAge.TotalDays / 21d) * 16);
			SortMetric *= 12;
			SortMetric += (int)((levelFit / 7f) * 16);
			SortMetric *= 12;
		}
		
		_obj.Set("SortMetric", SortMetric);
	}

	/// <summary>
	/// Adds count to the counter and sets the expiry that many hours from now: a counter of 2 and a
	/// count of 3 give 5, expiring 5 hours ahead.
	/// </summary>
	public void SetCooldown(int count)
	{
		CooldownCounter += count;
		CooldownExpirationTime = DateTime.UtcNow + new TimeSpan(CooldownCounter, 0, 0);
		_obj.Set("CooldownCounter", CooldownCounter);
		_obj.Set("CooldownExpirationTime", CooldownExpirationTime);

		RecomputeSortMetric();

		// A stale save has already reloaded the entry, so the increment is applied again to the
		// fresh counter; other outcomes end the call.
		AttemptSave(result =>
		{
			if (result == MentorEntrySaveResult.NeedsRetry)
			{
				SetCooldown(count);
			}
		});
	}

	public void SetOnline(bool onoff, int playerLevel, int customPreference, string popSeg)
	{
		IsOnline = onoff;
		_obj.Set("IsOnline", IsOnline);

		// CurrentVersion is always overwritten with a fixed string.
		CurrentVersion = "0.209.140117.1";
		_obj.Set("CurrentVersion", CurrentVersion);
            
		PopSeg = popSeg;
		_obj.Set("PopSeg", PopSeg);

		// A value of -1 for customPreference or playerLevel leaves the stored value unchanged.
		if (customPreference != -1)
		{
			CustomPreference = customPreference;
			_obj.Set("CustomPreference", CustomPreference);
		}
		if (playerLevel != -1)
		{
			PlayerLevel = playerLevel;
			_obj.Set("PlayerLevel", PlayerLevel);
		}

		RecomputeSortMetric();

		AttemptSave(result =>
		{
			if (result == MentorEntrySaveResult.NeedsRetry)
			{
				SetOnline(onoff, playerLevel, customPreference, popSeg);
			}
		});
	}

	public void StartMentoring(string gameId, Action completed)
	{
		// Clearing the counter means the next SetCooldown starts again from count hours.
		CooldownCounter = 0;
		_obj.Set("CooldownCounter", CooldownCounter);
		
		MentoringGameIds.Add(gameId);
		// The whole id list is written as a new DatabaseArray rather than appended to the stored
		// one.
		var gameIdsArray = new DatabaseArray();
		_obj.Set("MentoringGameIds", gameIdsArray);
		foreach (var gid in MentoringGameIds)
		{
			gameIdsArray.Add(gid);
		}

		RecomputeSortMetric();
            
		// On a retry, the id is added again to the reloaded list; completed runs only after
		// success or a non-stale error.
		AttemptSave(result =>
		{
			if (result == MentorEntrySaveResult.NeedsRetry)
			{
				StartMentoring(gameId, completed);
			}
			else
			{
				completed();
			}
		});
	}

    public void StopMentoring(string gameId, int rating, Action completed)
    {
        LastMentorTime = DateTime.UtcNow;
        // Remove drops the first matching id, and an id that is not present changes nothing.
        MentoringGameIds.Remove(gameId);

        MentorRatings.Add(rating);
        // Only the ten most recent ratings are kept, so an eleventh pushes out the oldest.
        if (MentorRatings.Count > 10)
        {
	        MentorRatings.RemoveAt(0);
        }

        _obj.Set("LastMentorTime", LastMentorTime);
        var gameIdsArray = new DatabaseArray();
        _obj.Set("MentoringGameIds", gameIdsArray);
        foreach (var gid in MentoringGameIds)
        {
            gameIdsArray.Add(gid);
        }
        var ratingsArray = new DatabaseArray();
        _obj.Set("MentorRatings", ratingsArray);
        foreach (var mentorRating in MentorRatings)
        {
            ratingsArray.Add(mentorRating);
        }

        RecomputeSortMetric();
            
        AttemptSave(result =>
        {
	        if (result == MentorEntrySaveResult.NeedsRetry)
	        {
		        StopMentoring(gameId, rating, completed);
	        }
	        else
	        {
		        completed();
	        }
        });
    }

	enum MentorEntrySaveResult
	{
		Success,
		NeedsRetry,
		Error
	}
	
	/// <summary>
	/// Reuses the constructor's parsing on the reloaded object, then copies its values so this same
	/// instance stays in use. PlayerID and PopSeg are not copied.
	/// </summary>
	private void RefreshFrom(DatabaseObject obj)
	{
		var fresh = new MentorEntry(_bigDB, obj);
		_obj = obj;
		SortMetric = fresh.SortMetric;
		PlayerLevel = fresh.PlayerLevel;
		CurrentVersion = fresh.CurrentVersion;
		CustomPreference = fresh.CustomPreference;
		CooldownExpirationTime = fresh.CooldownExpirationTime;
		CooldownCounter = fresh.CooldownCounter;
		MentorRatings = fresh.MentorRatings;
		LastMentorTime = fresh.LastMentorTime;
		MentoringGameIds = fresh.MentoringGameIds;
		IsOnline = fresh.IsOnline;
	}

	/// <summary>
	/// Reports Success, NeedsRetry or Error to the caller's callback. A StaleVersion error means
	/// the stored record changed since it was loaded.
	/// </summary>
	private void AttemptSave(Action<MentorEntrySaveResult> completed)
	{
		_obj.Save(true, false, () => 
		{
			completed(MentorEntrySaveResult.Success);
		}, 
		error =>
		{
			// Any error other than StaleVersion is reported as Error, with no reload.
			if (error.ErrorCode != ErrorCode.StaleVersion)
			{
				completed(MentorEntrySaveResult.Error);
				return;
			}
			
			// Reloads the record by the same key, refreshes this entry and asks the caller to
			// retry; a failed load reports Error.
			_bigDB.Load("Mentors", _obj.Key, 
			newObj => 
			{
				RefreshFrom(newObj);
				completed(MentorEntrySaveResult.NeedsRetry);
			}, 
			a =>
			{
				completed(MentorEntrySaveResult.Error);
			});
		});
	}
}
