/// <summary>
/// Currencies a product can be priced in, stored in a byte.
/// </summary>
public enum CurrencyType : byte
{
	Experience,
	Charge,
	Essence,
	Coins,
	RewardedVideo,
	Real,
}
