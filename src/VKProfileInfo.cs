using System;

/// <summary>
/// The player's VK profile; kept in the save (GlobalStat.vkProfile).
/// </summary>
[Serializable]
public class VKProfileInfo
{
	public enum Gender
	{
		Male,
		Female,
		Unknown
	}

	public string vkId;
	public string firstName;
	public string lastName;
	public string country;
	public string town;
	public int age;
	public Gender gender;
}
