// Stand-in for the analytics SDK: UMengSDK.EventReport only logs the event; the enum holds the events the game reports.
using UnityEngine;

public enum UMengStatisticsEnum
{
    UMengSE_AnswerAd,
    UMengSE_BoxShopAd_Com,
    UMengSE_BoxShopAd_Rare,
    UMengSE_BoxShopAd_Legend,
    UMengSE_DoubleIncomeAd,
    UMengSE_EventCoinAd,
    UMengSE_EventDiamondAd,
    UMengSE_EventRandomAd,
    UMengSE_FastChargePowerAd,
    UMengSE_OfflineAd,
    UMengSE_SigninRewardAd,
}

public static class UMengSDK
{
    public static void EventReport(UMengStatisticsEnum eventId)
    {
        Debug.Log("UMeng event " + eventId);
    }
}
