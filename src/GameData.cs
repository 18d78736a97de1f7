using System.Collections.Generic;

/// <summary>
/// Balance data loaded by GameDataLoader: 24 slots in each upgrade table, the interstitial
/// settings and the achievements by id.
/// </summary>
public class GameData
{
	public UpgradeEntry[] billUpgrades;
	public UpgradeEntry[] passiveUpgrades;
	public UpgradeEntry[] safeUpgrades;
	public AdsEntry adsData;
	public Dictionary<string, AchievementDescription> achievements;
}
