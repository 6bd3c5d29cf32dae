// Stand-in for the Unity engine's Vector4, as handed to a material (which does not keep it).
namespace UnityEngine
{
    public struct Vector4
    {
        public Vector4(float x, float y, float z, float w) { }
    }
}
