/*
 * Wraps one spawned character built from a CPlayerData. CreatePlayer loads its prefab from the
 * building asset bundle, parents it to a spawn point and caches its NavMeshAgent and Animator.
 * Movement goes through the agent, and its speed also drives the Animator's "spd" float. Building
 * paths are assigned through a delegate bound to CBuildingPathManager, and virtual hooks for
 * behaviour, ticking and action state are left for subclasses. Most methods that use the object,
 * agent or animator return early or a default while those are null, as they are before
 * CreatePlayer.
 */
using System.Collections;
using System.Collections.Generic;
using XLua;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using System.Globalization;

[Hotfix(HotfixFlag.Stateless)]
public class CPlayerBase
{
    protected PlayerActionState CurPlayerAction ;
    protected NavMeshAgent PlayerNavMeshAgent;
    protected Animator PlayerAnimator;
    protected CPlayerData RoleData;
    protected GameObject PlayerObject;

    public CPlayerData PlayerData { get{ return RoleData; } }
    public PlayerActionState PlayerAction { get { return CurPlayerAction; } }

    protected IEnumerator BehaviourLogicIEnumerator;

    protected UnityAction<int, NavMeshAgent, int> AssignBuildingAgentAction;
    public CPlayerBase(CPlayerData playerData)
    {
        RoleData = playerData;
        PlayerNavMeshAgent = null;
        // Bound once here. InvokeNavMeshAgent passes it this character's agent along with the
        // building ID and target index.
        AssignBuildingAgentAction = CBuildingPathManager.GetInstance().RegisterPlayerBuildingPathNavMeshAgent;
    }
    public virtual void CreatePlayer(Transform SpawnPointTransform, int BuildingID = -1)
    {
        AssetBundle DataAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        PlayerObject = GameMain.instantiate(DataAssetBundle.LoadAsset<GameObject>(RoleData.RolePrefabData.PrefabName)) as GameObject;
        // Passing false for worldPositionStays keeps the prefab's local transform relative to the
        // spawn point.
        PlayerObject.transform.SetParent(SpawnPointTransform, false);
        PlayerNavMeshAgent = PlayerObject.transform.GetComponent<NavMeshAgent>();
        // Warp places the agent at the spawn position without computing a path.
        PlayerNavMeshAgent.Warp(SpawnPointTransform.position);
        PlayerAnimator = PlayerObject.GetComponent<Animator>();
    }
    public Vector3 GetPlayerPosition()
    {
        if(null == PlayerObject)
        {
            return Vector3.zero;
        }
        return PlayerObject.transform.position;
    }
    protected virtual IEnumerator ExecuteBehaviourLogic()
    {
        yield break;
    }
    public virtual void InvokeNavMeshAgent(int BuildingID, bool WorkState = true, int TargetIndex = 0)
    {
        if (null == AssignBuildingAgentAction)
        {
            return ;
        }
        AssignBuildingAgentAction(BuildingID, PlayerNavMeshAgent, TargetIndex);
    }
    public virtual void InitPlayerData()
    {

    }
    public virtual void SetPlayerAction(PlayerActionState PlayerAction, params object[] args)
    {
        CurPlayerAction = PlayerAction;
    }
    public virtual bool ProcessTick(float timedelta)
    {
        return true;
    }
    public bool IsMovingState()
    {
        if (null == PlayerNavMeshAgent || PlayerNavMeshAgent.enabled == false)
        {
            return false;
        }
        // The character counts as moving while a path is still being computed or while the
        // remaining distance exceeds the stopping distance.
        bool MoveState = (PlayerNavMeshAgent.pathPending || (PlayerNavMeshAgent.remainingDistance > PlayerNavMeshAgent.stoppingDistance));
        MoveState = PlayerNavMeshAgent.enabled ? MoveState : false;
        return MoveState;
    }
    public void SetPlayerActiveState(bool activeState = true)
    {
        if (null == PlayerObject)
        {
            return;
        }
        PlayerObject.SetActive(activeState);
    }
    public bool IsPlayerActiveState()
    {
        if (null == PlayerObject)
        {
            return false;
        }
        return PlayerObject.activeSelf;
    }
    float SetPlayerSpeed(float Speed, bool BreakState = false)
    {
        float DurationTime = 0;
        // For example, a stopping distance of 0.5 at speed 2 gives 0.25, which is returned as 0.35
        // with the 0.1 pad. Starting a move returns only 0.1.
        if (PlayerNavMeshAgent)
        {
            float RoleSpeed = PlayerNavMeshAgent.speed;
            // A zero agent speed falls back to the configured role speed for this estimate.
            if (RoleSpeed == 0)
            {
                RoleSpeed = PlayerData.RoleData.Speed;
            }
            DurationTime = PlayerNavMeshAgent.stoppingDistance / RoleSpeed;
            PlayerNavMeshAgent.speed = Speed;
            // Captured before the agent may be disabled on the next line.
            Vector3 RoleDestination = PlayerNavMeshAgent.destination;
            // Zero speed disables the agent. When stopping without BreakState, the object is then
            // tweened over the estimated time to the destination it was heading for.
            PlayerNavMeshAgent.enabled = (Speed > 0);
            if (BreakState == false && PlayerNavMeshAgent.enabled == false)
            {
                PlayerObject.transform.DOMove(RoleDestination, DurationTime);
            }
            else
            {
                DurationTime = 0;
            }
        }
        if (PlayerAnimator)
        {
            PlayerAnimator.SetFloat("spd", Speed);
        }
        return DurationTime + 0.1f;
    }
    public float StartPlayerMove(bool bRunState = false)
    {
        float Speed = PlayerData.RoleData.Speed;
        if (bRunState)
        {
            Speed = PlayerData.RoleData.RunSpeed;
        }
        return SetPlayerSpeed(Speed);
    }

    public float StopPlayerMove(bool BreakState = false)
    {
        return SetPlayerSpeed(0, BreakState);
    }
    protected void SetNavMeshAgent(Vector3 Destination)
    {
        if (null == PlayerNavMeshAgent)
        {
            return;
        }
        PlayerNavMeshAgent.SetDestination(Destination);
    }
    public void SetNavMeshAgentEnable(bool bEnabled = true)
    {
        if (null == PlayerNavMeshAgent)
        {
            return;
        }
        PlayerNavMeshAgent.enabled = bEnabled;
    }
    public void PlayInteractionAction(string AnimatorName)
    {
        if (string.IsNullOrEmpty(AnimatorName))
        {
            return;
        }
        // The format is name|type|value. For example, "Sit|bool|false" calls SetBool("Sit",
        // false), and "Wave|trigger" calls SetTrigger("Wave"). Unknown types are ignored.
        string[] AnimatorData = AnimatorName.Split('|');
        if (AnimatorData.Length < 2)
        {
            return;
        }
        bool BoolValue = true;
        int IntegerValue = 0;
        float FloatValue = 0;
        switch (AnimatorData[1])
        {
            case "bool":
                // A missing value keeps the default true, while a value that is present but
                // unparsable becomes false; the numeric cases fall back to 0.
                if (AnimatorData.Length > 2) bool.TryParse(AnimatorData[2], out BoolValue);
                PlayAnimation(AnimatorData[0], BoolValue);
                break;
            case "integer":
                if (AnimatorData.Length > 2) int.TryParse(AnimatorData[2], out IntegerValue);
                PlayAnimation(AnimatorData[0], IntegerValue);
                break;
            case "float":
                // Parsing with the invariant culture reads "1.5" the same on every device locale.
                if (AnimatorData.Length > 2) float.TryParse(AnimatorData[2], NumberStyles.Float, CultureInfo.InvariantCulture, out FloatValue);
                PlayAnimation(AnimatorData[0], FloatValue);
                break;
            case "trigger":
                PlayAnimation(AnimatorData[0]);
                break;
        }
    }
    public void PlayAnimation(string Name, bool Value)
    {
        if (null == PlayerAnimator)
        {
            return;
        }
        PlayerAnimator.SetBool(Name, Value);
    }
    public void PlayAnimation(string Name, int Value)
    {
        if (null == PlayerAnimator)
        {
            return;
        }
        PlayerAnimator.SetInteger(Name, Value);
    }

    public void PlayAnimation(string Name, float Value)
    {
        if (null == PlayerAnimator)
        {
            return;
        }
        PlayerAnimator.SetFloat(Name, Value);
    }

    public void PlayAnimation(string Name)
    {
        if (null == PlayerAnimator)
        {
            return;
        }
        PlayerAnimator.SetTrigger(Name);
    }

    public float GetAnimationLength()
    {
        // This fallback length is returned when there is no Animator; otherwise the length of
        // layer 0's current state is used.
        float length = 0.1f;
        if (null == PlayerAnimator)
        {
            return length;
        }
        return PlayerAnimator.GetCurrentAnimatorStateInfo(0).length;
    }
    public void SetPlayerApparel(string ApparelName, bool ActiveState = true)
    {
        if (PlayerObject == null)
        {
            return;
        }
        // Find takes a child name or a slash-separated path, and a missing child is ignored.
        Transform ApparelTransform = PlayerObject.transform.Find(ApparelName);
        if (ApparelTransform == null)
        {
            return;
        }
        ApparelTransform.gameObject.SetActive(ActiveState);
    }
    public void SetPlayerMainTexture(string TextureName)
    {
        if (null == PlayerObject || string.IsNullOrEmpty(TextureName))
        {
            return;
        }
        Transform BodyTransform = PlayerObject.transform.Find("body");
        AssetBundle DataAssetBundle = AssetBundleManager.GetAssetBundle(GameDefine.BuildingAssetBundle);
        // Renderer.material gives this renderer its own material instance, so other characters
        // made from the same prefab keep their texture.
        BodyTransform.GetComponent<Renderer>().material.mainTexture = DataAssetBundle.LoadAsset<Texture>(TextureName);
    }
    public virtual void DestroyPlayer()
    {
        if (null != BehaviourLogicIEnumerator)
        {
            GameMain.ST(BehaviourLogicIEnumerator);
        }
        GameObject.Destroy(PlayerObject);
    }
}
