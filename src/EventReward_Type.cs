/// <summary>
/// Reward kinds an event can grant: none, coins, diamonds or a doubled item.
/// </summary>
public enum EventReward_Type
{
    EventReward_None,//奖励类型无
    EventReward_Coin,//金币
    EventReward_Diamond,//钻石
    EventRewatr_Double,//道具双倍
}
