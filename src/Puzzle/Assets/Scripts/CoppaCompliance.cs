/*
 * Stores the player's age once in PlayerPrefs, answers thirteen-or-over checks from it, and SetAge
 * also forwards the age through SetUserAge.
 */
using UnityEngine;
using Sony;

public static class CoppaCompliance
{
	const string playerPrefsAgeKey = "AgeGateKey";

	public static bool ageSet
	{
		get { return PlayerPrefs.HasKey (playerPrefsAgeKey); }
	}

	public static bool underThirteen
	{
		get
		{
			// With no saved age this reads -1, so an error is logged and the player counts as
			// under thirteen.
			var savedAge = PlayerPrefs.GetInt (playerPrefsAgeKey, -1);
			if (savedAge < 0) { LogIt.Error(typeof(CoppaCompliance).Name, "savedAge is less than zero."); }
			return (savedAge < 13);
		}
	}

	public static bool thirteenOrOver
	{
		get { return ! underThirteen; }
	}

	public static void SetAge (int age)
	{
		if (PlayerPrefs.HasKey (playerPrefsAgeKey)) { LogIt.Error(typeof(CoppaCompliance).Name, "Why are we setting age twice?"); }
		PlayerPrefs.SetInt (playerPrefsAgeKey, age);
		SonyGames.SetUserAge(age);
	}
}
