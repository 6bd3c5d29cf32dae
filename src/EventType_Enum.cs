/// <summary>
/// Event kinds numbered from zero, with EventType_None as zero.
/// </summary>
public enum EventType_Enum
{
    EventType_None = 0,
    EventType_Random,
    EventType_Coin,
    EventType_Diamond,
    EventType_Double,
    /// <summary>
    /// Sentinel after the real entries; its value, 5, equals their count.
    /// </summary>
    EventType_Count
}
