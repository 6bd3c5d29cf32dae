/// <summary>
/// Tip ids (TipsCsv.txt) that screens name rather than write as numbers.
/// </summary>
public enum TipsTextType
{
    OfflineRevenueTips = 2014,//离线{0}小时{1}分钟
    OfflineRevenueMetTips = 2015,//离线时间已达上限
    OfflineMaxTimeTips = 2016,//最长离线时间
    MedalCoinEarnTips = 2017,//每枚勋章的收益加成
    CurGetMedalCoinRate = 2018,//当前勋章收益加成
}
