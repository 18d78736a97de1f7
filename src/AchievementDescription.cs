/// <summary>
/// An achievement from the game data: the platform id to report, the localization ids of its name
/// and description, the English name and the images for Facebook (an absolute URI) and VK shares.
/// </summary>
public class AchievementDescription
{
	public string id;
	public string androidId;
	public string nameStringId;
	public string descriptionStringId;
	public string NameEn;
	public string urlFbImage;
	public string urlVkImage;
}
