/*
 * Loads shop box rows from the CSV asset bundle into a dictionary keyed by a byte ID, and returns
 * one box per lookup. Each box stores card counts, three weights, a diamond price, an ad count and
 * an icon name, mostly as small integer types.
 */
using System.Collections.Generic;
using XLua;

[Hotfix]
public class CShopData
{
    public byte ID;
    public string Name;
    /// <summary>
    /// 本次抽奖卡牌数
    /// </summary>
    public byte CardTotalNum;
    /// <summary>
    /// 其中必出蓝卡数量
    /// </summary>
    public byte BlueCardNum;
    /// <summary>
    /// 其中必出紫卡数量
    /// </summary>
    public byte PurpleCardNum;
    public short BlueWeight;
    /// <summary>
    /// 紫色卡出现概率
    /// </summary>
    public short PurpleWeight;
    public short CommonWeight;
    /// <summary>
    /// 钻石开箱价格
    /// </summary>
    public short DiamondPrice;
    /// <summary>
    /// 广告次数
    /// </summary>
    public short AdvPrice;
    public string Icon;
}

[Hotfix]
public class CShopDataMgr
{
    /// <summary>
    /// Keys are bytes, so IDs must fit in 0 to 255.
    /// </summary>
    private readonly Dictionary<byte, CShopData> ShopDataDictionary = new Dictionary<byte, CShopData>();

    /// <summary>
    /// 读取商店数据
    /// </summary>
    public void LoadShopDataFile()
    {
        List<string[]> readerRet;

        CReadCsvBase.ReaderCsvDataFromAB(GameDefine.CsvAssetBundle, "ShopCsv.txt", out readerRet);

        int reaCount = readerRet.Count;

        CShopData ShopData = null;
        for (int i = 2; i < reaCount; i++)
        {
            ShopData = new CShopData();
            // byte and short parsing fail on out-of-range text, leaving the field 0. For example,
            // "300" cannot become a byte, and two such IDs then collide on key 0.
            byte.TryParse(readerRet[i][0], out ShopData.ID);
            ShopData.Name = readerRet[i][1];

            byte.TryParse(readerRet[i][2], out ShopData.CardTotalNum);

            byte.TryParse(readerRet[i][3], out ShopData.BlueCardNum);
            byte.TryParse(readerRet[i][4], out ShopData.PurpleCardNum);

            short.TryParse(readerRet[i][5], out ShopData.BlueWeight);
            short.TryParse(readerRet[i][6], out ShopData.PurpleWeight);
            short.TryParse(readerRet[i][7], out ShopData.CommonWeight);

            short.TryParse(readerRet[i][8], out ShopData.DiamondPrice);
            short.TryParse(readerRet[i][9], out ShopData.AdvPrice);
            ShopData.Icon = readerRet[i][10];

            // A repeated ID throws and stops the load.
            ShopDataDictionary.Add(ShopData.ID, ShopData);
        }
    }

    /// <summary>
    /// 据ID得到数据
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="OutshopData"></param>
    /// <returns></returns>
    public bool GetShopData(byte ID, out CShopData OutshopData)
    {
        OutshopData = null;

        // Returns true only for loaded IDs; otherwise OutshopData is null.
        if (ShopDataDictionary.ContainsKey(ID))
        {
            OutshopData = ShopDataDictionary[ID];
            return true;
        }

        return false;
    }
}
