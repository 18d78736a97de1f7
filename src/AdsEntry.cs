/// <summary>
/// Interstitial settings from the game data. TimeInterval is the number of seconds between
/// interstitials; every ChoseADSType-th one (index % ChoseADSType == 1) is a video, so it must not
/// be 0.
/// </summary>
public class AdsEntry
{
	public double TimeInterval;
	public int ChoseADSType;
}
