// Stand-in for Unity's ScrollRect: the scroll values are stored, nothing scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public bool horizontal = true;
        public bool vertical = true;

        private float m_VerticalNormalizedPosition;

        /// <summary>0 is the bottom, 1 the top; clamped to 0..1.</summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
