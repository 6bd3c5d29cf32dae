/// <summary>
/// Where an income prompt on the main screen comes from: the hourly income or a returning fire truck.
/// </summary>
public enum CurrencyPromptType
{
    PerHour,
    FireTruck,
}
