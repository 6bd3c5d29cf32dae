/*
 * Names and places the game shares: the asset bundle names (each a folder of the data shipped
 * beside the program), where bundles and the account file are kept, and the map a new player
 * starts on.
 */
using UnityEngine;

public static class GameDefine
{
    public const string CsvAssetBundle = "csv";
    public const string UIAssetBundle = "ui";
    public const string BuildingAssetBundle = "building";
    public const string SceneAssetBundle = "scene";

    /// <summary>
    /// The map id of MapCsv.txt that a new player starts on.
    /// </summary>
    public const byte DefaultMapID = 1;

    /// <summary>
    /// The account INI file, under AppPersistentDataPath.
    /// </summary>
    public const string AccountInfoFile = "AccountInfo.ini";

    /// <summary>
    /// Folder of the asset bundles, ending in "/"; read each time, so it follows the engine's setting.
    /// </summary>
    public static string AssetBundleSavePath
    {
        get { return Application.streamingAssetsPath + "/"; }
    }

    /// <summary>
    /// Folder of the files the game writes, ending in "/".
    /// </summary>
    public static string AppPersistentDataPath
    {
        get { return Application.persistentDataPath + "/"; }
    }
}
