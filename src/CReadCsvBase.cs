/*
 * Reads a CSV table shipped as a text asset in a bundle: one row a line (empty lines skipped), the
 * cells split on ','. Every row is returned, the two header rows included; the loaders skip them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class CReadCsvBase
{
    /// <summary>
    /// Rows is never null: a missing bundle or file gives an empty list and false.
    /// </summary>
    public static bool ReaderCsvDataFromAB(string BundleName, string FileName, out List<string[]> Rows)
    {
        Rows = new List<string[]>();
        AssetBundle CurAssetBundle = AssetBundleManager.GetAssetBundle(BundleName);
        TextAsset CurTextAsset = CurAssetBundle == null ? null : CurAssetBundle.LoadAsset<TextAsset>(FileName);
        if (CurTextAsset == null || string.IsNullOrEmpty(CurTextAsset.text))
        {
            DebugLog.LogError(string.Format("table {0}/{1} not found or empty", BundleName, FileName));
            return false;
        }
        foreach (string RawLine in CurTextAsset.text.Split('\n'))
        {
            string Line = RawLine.TrimEnd('\r').TrimStart('\uFEFF');
            if (Line.Length == 0)
            {
                continue;
            }
            Rows.Add(Line.Split(','));
        }
        return true;
    }
}
