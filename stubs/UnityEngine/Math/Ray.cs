// Stand-in for the Unity engine's Ray: it holds nothing, as the hit test (Physics.RaycastAll) does not follow it.
namespace UnityEngine
{
    public struct Ray { }
}
