// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: components on a GameObject, enabled state, coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Transform, tag, name and GetComponent all go through m_GameObject, so they throw when it is
    /// null. Setting enabled to a new value on a MonoBehaviour that has a GameObject calls
    /// StubEngine.Refresh, and coroutines start and stop through StubEngine.
    /// </summary>
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }

        internal virtual void ResetEngineState() { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null) StubEngine.Refresh(mb);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_Live;

        internal override void ResetEngineState() { m_Awoken = m_Started = m_Live = false; }

        /// <summary>Runs the routine up to its first yield now, then once a frame after Update.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return StubEngine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(IEnumerator routine) { if (routine != null) StubEngine.StopCoroutines(this, routine, null); }
        public void StopAllCoroutines() { StubEngine.StopCoroutines(this, null, null); }
    }
}
