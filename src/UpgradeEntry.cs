/// <summary>
/// One slot of an upgrade table in the game data. Bill: amount is the bill value at level 1.
/// Passive: amount is income per second per level. Safe: amount is added per level to the
/// capacity (isCapacity) or to the income per hour.
/// </summary>
public class UpgradeEntry
{
	public double price;
	public double amount;
	public string stringID;
	public bool isCapacity;
}
