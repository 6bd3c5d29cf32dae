/*
 * Holds one instance of every table manager behind a single static Instance that is exposed to
 * Lua, and LoadAllCsv loads the tables one after another. The managers are created with the
 * singleton, before any load. Their getters return false, null or empty results until LoadAllCsv
 * has run.
 */
using UnityEngine;

using XLua;


//==================================================================Xlua配置 通用的
[LuaCallCSharp]
public class CGameDataMgr
{
    /// <summary>
    /// Created eagerly when the class is first used; the field is not readonly, so it can be
    /// reassigned.
    /// </summary>
    [LuaCallCSharp]
    public static CGameDataMgr Instance = new CGameDataMgr();

    /// <summary>
    /// 通用读取表数据
    /// </summary>
    public  void LoadAllCsv()
    {
        TipsDataMgr.LoadTipsCsvFile();
        AudioDataMgr.LoadAudioDataFile();
        MapDataMgr.LoadGameMapDataFile();
        BuildingDataMgr.LoadBuildingDataFile();
        ObjectDataMgr.LoadObjectDataFile();
        RoleDataMgr.LoadRoleDataFile();
        TaskDataMgr.LoadTaskDataFile();
        EventDataMgr.LoadEventDataFile();
        GuideDataMgr.LoadGuideDataFile();
        ShopDataMgr.LoadShopDataFile();
        CardDataMgr.LoadCardDataFile();
        RolePrefabDataMgr.LoadRolePrefabDataFile();
        FireRaidDataMgr.LoadFireRaidDataFile();
        MedalDataMgr.LoadMedalDataFile();
        LoginRewardDataMgr.LoadLoginRewardDataFile();
        TurntableDataMgr.LoadTurntableDataFile();
        QuestionDataMgr.LoadAnswerRewardDataFile();
        // The question manager loads two tables, rewards before questions.
        QuestionDataMgr.LoadQuestionDataFile();
        ObstacleDataMgr.LoadObstacleDataFile();
    }
    
    /// <summary>
    /// The two version managers are not loaded by LoadAllCsv.
    /// </summary>
    public CServerABVerDataMgr SerABVerDataMgr = new CServerABVerDataMgr();
    public CLocalABVerDataMgr LocalABVerDataMgr = new CLocalABVerDataMgr();
    public CTipsDataMgr TipsDataMgr = new CTipsDataMgr();
    public CAudioDataMgr AudioDataMgr = new CAudioDataMgr();
    public CMapDataMgr MapDataMgr = new CMapDataMgr();
    public CBuildingDataMgr BuildingDataMgr = new CBuildingDataMgr();
    public CObjectDataMgr ObjectDataMgr = new CObjectDataMgr();
    public CRoleDataMgr RoleDataMgr = new CRoleDataMgr();
    public CTaskDataMgr TaskDataMgr = new CTaskDataMgr();
    public CEventDataMgr EventDataMgr = new CEventDataMgr();
    public CGuideDataMgr GuideDataMgr = new CGuideDataMgr();
    public CShopDataMgr ShopDataMgr = new CShopDataMgr();
    public CCardDataMgr CardDataMgr = new CCardDataMgr();
    public CRolePrefabDataMgr RolePrefabDataMgr = new CRolePrefabDataMgr();
    public CFireRaidDataMgr FireRaidDataMgr = new CFireRaidDataMgr();
    public CMedalDataMgr MedalDataMgr = new CMedalDataMgr();
    public CLoginRewardDataMgr LoginRewardDataMgr = new CLoginRewardDataMgr();
    public CTurntableDataMgr TurntableDataMgr = new CTurntableDataMgr();
    public CQuestionDataMgr QuestionDataMgr = new CQuestionDataMgr();
    public CObstacleDataMgr ObstacleDataMgr = new CObstacleDataMgr();
}
