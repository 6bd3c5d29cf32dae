/*
 * Keeps every asset bundle loaded so far by name. A bundle asked for before anyone loaded it is
 * loaded from GameDefine.AssetBundleSavePath.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AssetBundleManager
{
    private static readonly Dictionary<string, AssetBundle> AssetBundleDictionary = new Dictionary<string, AssetBundle>();

    /// <summary>
    /// Loads the bundle at Path + BundleName once; later calls return the loaded one. Null when the
    /// file can't be loaded (nothing is kept then, so a later call tries again).
    /// </summary>
    public static AssetBundle LoadAssetBundleFromLocal(string Path, string BundleName)
    {
        AssetBundle CurAssetBundle;
        if (AssetBundleDictionary.TryGetValue(BundleName, out CurAssetBundle) && CurAssetBundle != null)
        {
            return CurAssetBundle;
        }
        CurAssetBundle = AssetBundle.LoadFromFile(Path + BundleName);
        if (CurAssetBundle == null)
        {
            DebugLog.LogError(string.Format("AssetBundle {0}{1} failed to load", Path, BundleName));
            return null;
        }
        AssetBundleDictionary[BundleName] = CurAssetBundle;
        return CurAssetBundle;
    }

    public static AssetBundle GetAssetBundle(string BundleName)
    {
        return LoadAssetBundleFromLocal(GameDefine.AssetBundleSavePath, BundleName);
    }
}
