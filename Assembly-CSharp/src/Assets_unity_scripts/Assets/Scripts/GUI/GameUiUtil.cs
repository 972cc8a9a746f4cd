/*
 * Helpers that split a two-word player display name into its title and name, and turn a UTC
 * timestamp into a coarse "ago" phrase.
 */
using System;
using LanleVo.Simulation;
using UnityEngine;

public class GameUiUtil
{
	/// <summary>
	/// Example: "A B" gives "B". The assertion expects exactly one space, giving two words.
	/// </summary>
	public static string ExtractNameFromPlayerDisplayName(string displayName)
	{
        var split = displayName.Split(' ');

        Assert.Test(split.Length == 2);

	    var name = split[1];

        return name;
	}

    public static string ExtractPrinceTitleFromPlayerDisplayName(string displayName)
    {
        var split = displayName.Split(' ');

        Assert.Test(split.Length == 2);

        var princeTitle = split[0];

        return princeTitle;
    }

	/// <summary>
	/// Reports only the largest whole unit. 1 day 5 hours gives "1 day ago", and 0 hours 12 minutes
	/// gives "12 minutes ago". `when` is compared against UtcNow. A gap under a minute, or a time
	/// in the future (negative parts), gives "seconds ago".
	/// </summary>
	public static string ConvertTime(DateTime when)
	{
		var difference = DateTime.UtcNow - when;

		if (difference.Days > 0)
		{
			if (difference.Days == 1)
			{
				return "1 day ago";
			}

			return difference.Days + " days ago";
		}

		if (difference.Hours > 0)
		{
			if (difference.Hours == 1)
			{
				return "1 hour ago";
			}

			return difference.Hours + " hours ago";
		}

		if (difference.Minutes > 0)
		{
			if (difference.Minutes == 1)
			{
				return "1 minute ago";
			}

			return difference.Minutes + " minutes ago";
		}

		return "seconds ago";
	}
}
