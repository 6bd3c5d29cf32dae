/*
 * Makes a non-player character wander between randomly chosen target objects using a NavMeshAgent.
 * Start snaps the agent onto its current position and launches a coroutine that picks a target,
 * sets the animator's "Spd" to the agent's speed while it travels, sets it to zero on arrival and
 * waits before choosing again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using XLua;
[Hotfix]
public class NpcController : MonoBehaviour
{
    Animator NpcAnimator;
    NavMeshAgent NpcNavMeshAgent;
    public float DayRandNextTargetTime = 1;

    public List<GameObject> TragetList = new List<GameObject>();

    void Start()
    {
        NpcAnimator = this.GetComponent<Animator>();
        NpcNavMeshAgent = this.GetComponent<NavMeshAgent>();
        // Warp places the agent at the transform's position so that path planning starts from
        // where the character actually stands.
        NpcNavMeshAgent.Warp(transform.position);
        StartCoroutine(BehaviorLogic());
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public bool IsMovingState()
    {
        if (NpcNavMeshAgent == null)
        {
            return false;
        }
        if(!NpcNavMeshAgent.enabled)
        {
            return false;
        }
        // The agent counts as moving while a path is still being computed or while it is farther
        // away than the stopping distance.
        bool State = (NpcNavMeshAgent.pathPending || NpcNavMeshAgent.remainingDistance > NpcNavMeshAgent.stoppingDistance) ? true : false;
        State = NpcNavMeshAgent.enabled ? State : false;
        return State;
    }

    IEnumerator BehaviorLogic()
    {
        yield return new WaitForSeconds(3);
        // The count is read once after the first 3 second wait, so the random picks use the list's
        // size at that moment.
        int TotalCount = TragetList.Count;
        if (TotalCount == 0 || NpcAnimator == null || NpcNavMeshAgent == null)
        {
            yield break;
        }

        GameObject CurTargetObject = null;
        while (true)
        {
            GameObject targetObject = TragetList[Random.Range(0, TotalCount)];
            // Repeating the current target, or hitting an empty slot, costs a 1 second wait; with
            // only one target, every pick after the first trip repeats it, so the loop only waits.
            if (targetObject == null || CurTargetObject == targetObject)
            {
                yield return new WaitForSeconds(1);
                continue;
            }
            CurTargetObject = targetObject;
            NpcNavMeshAgent.SetDestination(CurTargetObject.transform.position);
            NpcAnimator.SetFloat("Spd", NpcNavMeshAgent.speed);
            yield return new WaitUntil(() => !IsMovingState());
            NpcAnimator.SetFloat("Spd", 0);
            yield return new WaitForSeconds(DayRandNextTargetTime);
        }
    }
}
