/// <summary>
/// The running discount. The payer discounts are 4 to 8 (GameController picks one with
/// Random.Range(4, 9)); the non-payer ones lie outside that range.
/// </summary>
public enum DiscountType
{
	None = 0,
	CutAmelon_NonPayer = 1,
	Lottery_NonPayer = 2,
	LotsOfMoney = 4,
	CutAmelon = 5,
	Lottery = 6,
	Blessing = 7,
	Hillary = 8
}
