/// <summary>
/// A player attribute that cards raise, as numbered in column 15 of CardCsv.txt. Only values
/// strictly between BEGIN and END count; PropertyType_None (0) is a card without one.
/// </summary>
public enum PropertyType_Enum
{
    PropertyType_None = 0,
    BEGIN = 0,
    ShowerITType = 1,//淋浴交互时间减少
    RestaurantITType = 2,//餐厅交互时间减少
    HotlineTimeType = 3,//接警时间减少
    FireTruckATType = 4,//出警时间减少
    ConstructionRevenueType = 5,//建筑收益增加
    BuildingConsumptionType = 6,//建造花费减少
    DoubleMoneyType = 7,//随机事件双倍概率
    MoneyGainsType = 8,//事件金币收益增加
    FireTruckRewardType = 9,//出警钻石奖励概率
    OfflineTimeType = 10,//离线时长增加
    OfflineRevenueType = 11,//离线收益增加
    END,
}
