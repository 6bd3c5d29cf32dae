/*
 * Singleton that holds outdoor and indoor spawn-point transforms taken from the loaded scene, plus
 * a map from building ID to a target transform. RegisterSpawnPointTransformList must run before
 * GetRandSpawnPointTransform can return anything but null. RegisterBuildingPath fills the map that
 * RegisterPlayerBuildingPathNavMeshAgent reads to set an agent's destination.
 * DestroyBuildingPathManager empties all three collections.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using XLua;

[Hotfix(HotfixFlag.Stateless)]
public class CBuildingPathManager
{
    //出生点数据列表
    private List<Transform> SpawnPointTransformList = new List<Transform>();
    private List<Transform> SpawnPointInsideMapTransformList = new List<Transform>();

    /// <summary>
    /// Building ID to target transform; the target's children act as sub-points chosen by index.
    /// </summary>
    private Dictionary<int, Transform> BuildingPathDictionary = new Dictionary<int, Transform>(); 
    private static readonly CBuildingPathManager BuildingPathManager = new CBuildingPathManager();

    private CBuildingPathManager()
    {
    }

    public static CBuildingPathManager GetInstance()
    {
        return BuildingPathManager;
    }

    //获得随机出生点
    public Transform GetRandSpawnPointTransform(bool InsideState = false)
    {
        int TotalSpawnPoint = InsideState ? SpawnPointInsideMapTransformList.Count : SpawnPointTransformList.Count;
        if (TotalSpawnPoint == 0)
        {
            return null;
        }

        // The integer Range excludes its upper bound, so 3 points give an index of 0, 1 or 2.
        int RandIndexValue = UnityEngine.Random.Range(0, TotalSpawnPoint);
        return InsideState ? SpawnPointInsideMapTransformList[RandIndexValue] : SpawnPointTransformList[RandIndexValue];
    }

    public void RegisterSpawnPointTransformList()
    {
        // The lists are only appended to, so calling this twice without DestroyBuildingPathManager
        // adds every point again.
        Transform SceneBuildingRoot = GameObject.Find("BuildingRoot").transform;
        foreach (Transform SceneBuildingRoot_Child in SceneBuildingRoot.Find("BornPoint"))
        {
            SpawnPointTransformList.Add(SceneBuildingRoot_Child);
        }

        foreach (Transform SceneInsideBuildingRoot_Child in SceneBuildingRoot.Find("BornPointInside"))
        {
            SpawnPointInsideMapTransformList.Add(SceneInsideBuildingRoot_Child);
        }

    }

    //寻路相关的api 注册
    public void RegisterPlayerBuildingPathNavMeshAgent(int BuildingID, NavMeshAgent PlayerAgent,int TargetIndex = 0)
    {

        //异常检测
        if (PlayerAgent == null)
        {
            return;
        }
        if (!BuildingPathDictionary.ContainsKey(BuildingID))
        {
            return;
        }


        Vector3 TargetPosition = BuildingPathDictionary[BuildingID].position;
        // An index past the last child falls back to the building's own position; for example,
        // with 2 children, index 2 uses the parent.
        if (BuildingPathDictionary[BuildingID].childCount > TargetIndex)
        {
            TargetPosition = BuildingPathDictionary[BuildingID].GetChild(TargetIndex).position;
        }

        //在此设置寻路目标点
        PlayerAgent.SetDestination(TargetPosition);
    }

    public void RegisterBuildingPath(int BuildingID, Transform BuildingTargetTransform)
    {
        // Registering an existing ID replaces its transform, so the last call wins.
        if (!BuildingPathDictionary.ContainsKey(BuildingID))
        {
            BuildingPathDictionary.Add(BuildingID, BuildingTargetTransform);
        }
        else
        {
            BuildingPathDictionary[BuildingID] = BuildingTargetTransform;
        }

    }

    public void RemoveBuildingPath(int BuildingID)
    {
        if (BuildingPathDictionary.ContainsKey(BuildingID))
        {
            BuildingPathDictionary.Remove(BuildingID);
        }

    }

    /// <summary>
    /// Clears every collection; spawn points must be registered again before use.
    /// </summary>
    public void DestroyBuildingPathManager()
    {
        BuildingPathDictionary.Clear();
        SpawnPointTransformList.Clear();
        SpawnPointInsideMapTransformList.Clear();
    }
}
