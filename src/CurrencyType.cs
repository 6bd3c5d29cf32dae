/// <summary>
/// The two currencies; reward tables number them from 1, so Gold is 0 and Diamond 1 after
/// subtracting one.
/// </summary>
public enum CurrencyType
{
    Gold = 0,
    Diamond = 1,
}
