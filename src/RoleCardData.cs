/*
 * Serializable card record holding id, level, count and fight times in small integer types.
 * UpdateLevel spends cards on level-ups, using costs from the card data manager, up to level 30,
 * and reports how many levels were gained.
 */
using UnityEngine;
using XLua;

[System.Serializable,Hotfix(HotfixFlag.Stateless)]
public class RoleCardData
{
    public byte nCardId;
    public byte nCardLv;
    public short nCardNum;
    public byte nCanFightTimes;

    public RoleCardData()
    {
        this.nCardId = 0;
        this.nCardLv = 0;
        this.nCardNum = 0;
        this.nCanFightTimes = 0;
    }

    public RoleCardData(byte Id, byte lv, short num, byte fighttimes = 0)
    {
        this.nCardId = Id;
        this.nCardLv = lv;
        this.nCardNum = num;
        this.nCanFightTimes = fighttimes;
    }

    public void addCardNum(short num = 1)
    {
        this.nCardNum += num;
    }
    //更新卡牌等级
    public byte UpdateLevel()
    {
        byte oldLv = nCardLv;
        // At level 30 or above nothing is spent and 0 is returned.
        if (nCardLv >= 30) 
        {
            return 0;
        }
        //获取升级所需要的卡片数量
        short needNum = (short)CGameDataMgr.Instance.CardDataMgr.GetCardUpLvNeedNum(nCardLv);
        // Keeps leveling while enough cards remain. At level 5 with 10 cards, costs 4 then 5 give
        // level 6 with 6 cards, then level 7 with 1 card, so 2 is returned.
        while (nCardNum >= needNum )
        {
            //卡片数量减去升级消耗的卡片数量
            nCardNum -= needNum;
            //升级
            nCardLv++;
            // Stops at the cap even if cards remain, leaving the surplus in nCardNum.
            if (nCardLv >= 30)
                break;

            //重新刷新升级所需卡片数量
            needNum = (short)CGameDataMgr.Instance.CardDataMgr.GetCardUpLvNeedNum(nCardLv);
        }
        //返回升级了几级
        return (byte)(nCardLv - oldLv);
    }
}
