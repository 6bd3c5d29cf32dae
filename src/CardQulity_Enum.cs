/// <summary>
/// Card quality, the card table's 1..3 minus one; CardQulity_Num sizes the per-quality lists.
/// </summary>
public enum CardQulity_Enum
{
    CardQulity_First = 0,
    CardQulity_Common = 0,
    CardQulity_Rare = 1,
    CardQulity_Legend = 2,
    CardQulity_Num = 3,
}
