// Stand-in for the Unity engine's assets and asset bundles: a bundle is a folder; text files load as TextAssets, anything else as a blank placeholder named as asked.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_Bytes;
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_Bytes); } }
    }

    public sealed class Sprite : Object { }

    public class Texture : Object { }

    public class Material : Object
    {
        internal Material(string name) { this.name = name; }

        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) { }
        public void SetVector(string name, Vector4 value) { }
    }

    public sealed class AssetBundle : Object
    {
        string m_Folder;
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

        /// <summary>A bundle over the folder at path (it may not exist: every asset then is a placeholder).</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return new AssetBundle { m_Folder = path, name = Path.GetFileName(path.TrimEnd('/', '\\')) };
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }

        /// <summary>The file of that name (with any extension) as a TextAsset; for other types, a blank placeholder (the same one each time).
        /// A file "name.prefab" lists, a path a line, the children that prefab holds ready-made (rows the code fills, not makes), a tag after '#'.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string key = (type == typeof(Object) ? "GameObject" : type.Name) + ":" + name;
            Object asset;
            if (m_Loaded.TryGetValue(key, out asset) && asset != null) return asset;
            string prefab = Directory.Exists(m_Folder) ? Path.Combine(m_Folder, name + ".prefab") : null;
            if ((type == typeof(Object) || type == typeof(GameObject)) && File.Exists(prefab))
            {
                GameObject made = GameObject.MakeAsset(name);
                foreach (string line in File.ReadAllLines(prefab))
                {
                    string[] pathAndTag = line.Split('#');
                    Transform child = pathAndTag[0].Trim().Length > 0 ? made.transform.Find(pathAndTag[0].Trim()) : null;
                    if (child != null && pathAndTag.Length > 1) child.tag = pathAndTag[1].Trim();
                }
                m_Loaded[key] = made;
                return made;
            }
            string file = FindFile(name);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset))) asset = new TextAsset { name = name, m_Bytes = File.ReadAllBytes(file) };
            else if (type == typeof(TextAsset)) return null;
            else if (type == typeof(Sprite)) asset = new Sprite { name = name };
            else if (type == typeof(Material)) asset = new Material(name);
            else if (type == typeof(Texture)) asset = new Texture { name = name };
            else if (type == typeof(Object) || type == typeof(GameObject)) asset = GameObject.MakeAsset(name);
            else return null;
            m_Loaded[key] = asset;
            return asset;
        }

        string FindFile(string name)
        {
            if (string.IsNullOrEmpty(name) || !Directory.Exists(m_Folder)) return null;
            string exact = Path.Combine(m_Folder, name);
            if (File.Exists(exact)) return exact;
            string[] found = Directory.GetFiles(m_Folder, name + ".*");
            return found.Length > 0 ? found[0] : null;
        }
    }
}
