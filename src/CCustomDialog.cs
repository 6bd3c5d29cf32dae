/*
 * The dialogs the game opens outside any screen, on the prompt layer of Canvas_AlwaysUI: a confirm
 * dialog showing a tip's text whose OK button closes it and calls back, and one wait dialog with
 * a message that stays until closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public static class CCustomDialog
{
    private static GameObject WaitDialogObject;

    /// <summary>
    /// Each call opens its own dialog; its OK closes it, then calls CallBack (with null) if given.
    /// </summary>
    public static void OpenCustomConfirmUI(uint TipsID, Action<object> CallBack = null)
    {
        GameObject DialogObject = InstantiatePromptUI("CustomConfirmDialog");
        DialogObject.transform.Find("Text").GetComponent<Text>().text = CGameDataMgr.Instance.TipsDataMgr.GetTipsText(TipsID);
        DialogObject.transform.Find("Btn_OK").GetComponent<Button>().onClick.AddListener(() =>
        {
            UnityEngine.Object.Destroy(DialogObject);
            if (CallBack != null)
            {
                CallBack(null);
            }
        });
    }

    /// <summary>
    /// Opens the wait dialog, or changes its text when it is already open.
    /// </summary>
    public static void OpenCustomWaitUI(string WaitText)
    {
        if (WaitDialogObject == null)
        {
            WaitDialogObject = InstantiatePromptUI("CustomWaitDialog");
        }
        WaitDialogObject.transform.Find("Text").GetComponent<Text>().text = WaitText;
    }

    public static void CloseCustomWaitUI()
    {
        if (WaitDialogObject != null)
        {
            UnityEngine.Object.Destroy(WaitDialogObject);
        }
        WaitDialogObject = null;
    }

    /// <summary>
    /// A copy of the UI bundle's prefab UIName under Canvas_AlwaysUI/PromptUI, on top of its siblings.
    /// </summary>
    internal static GameObject InstantiatePromptUI(string UIName)
    {
        Transform CanvasTransform = GameObject.Find("Canvas_AlwaysUI").transform;
        Transform ParentTransform = CanvasTransform.Find("PromptUI");
        GameObject NewUIObject = GameMain.instantiate(AssetBundleManager.GetAssetBundle(GameDefine.UIAssetBundle).LoadAsset<UnityEngine.Object>(UIName)) as GameObject;
        NewUIObject.transform.SetParent(ParentTransform != null ? ParentTransform : CanvasTransform, false);
        NewUIObject.transform.SetAsLastSibling();
        return NewUIObject;
    }
}
