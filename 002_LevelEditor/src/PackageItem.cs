/*
 * A package tile that shows either the locked UI with the required star count or the pack image,
 * chosen by pack.record.isLocked. Tapping an unlocked tile builds the pack's level meshes and then
 * opens LevelScene at the last played level. The lock image may open a lock popup. A successful
 * purchase, from the popup or a direct button, rebuilds packages and the package pager.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class PackageItem : BMRecycler
{
    [SerializeField]
    private tk2dBaseSprite packImage;

    [SerializeField]
    private GameObject lockedUIRoot;

    [SerializeField]
    private GameObject unlockedUIRoot;

    [SerializeField]
    private tk2dTextMesh needStarCount;

    int lastLevelNum;
    Data.Package pack;
    /// <summary>
    /// Stays -1 until Init; the asserts in UpdateItem and OnClickPackage check that Init ran.
    /// </summary>
    int packNum = -1;

    public void Init(int _packNum)
    {
        Debugger.Assert(_packNum >= 0);
        Debugger.Assert(_packNum < DataContainer<Data.Root>.Data.packages.Length);

        packNum = _packNum;

        pack = DataContainer<Data.Root>.Data.packages[_packNum];
        // Read only in Init, so UpdateItem keeps the older value; LevelScene opens at the index
        // read here.
        lastLevelNum = pack.record.lastLevelIndex;

        SetupItemByState(pack.record.isLocked);
    }

    public void UpdateItem()
    {
        Debugger.Assert(packNum >= 0);
        SetupItemByState(pack.record.isLocked);
    }

    private void SetupItemByState(bool isLocked)
    {
        Debugger.Assert(pack != null);

        if (isLocked)
        {
            unlockedUIRoot.SetActive(false);
            lockedUIRoot.SetActive(true);
            needStarCount.text = pack.needStarCount.ToString();
        }
        else
        {
            unlockedUIRoot.SetActive(true);
            lockedUIRoot.SetActive(false);
            // Pack 2, for example, uses packImage_2.
            packImage.SetSprite("packImage_" + packNum);
        }
    }

    private void OnClickLockImage(tk2dUIItem item)
    {
        // Pack 0 has no earlier pack, so it gets no popup. Other packs show it only when the
        // previous pack is not cleared and no popup is already open.
        if (packNum > 0)
        {
            if (Scene.IsPopupShowing)
                return;

            if (!DataContainer<Data.Root>.Data.packages[packNum - 1].record.isCleared)
            {
                Scene.ShowPopup("PackageLockPopup", packNum, OnCloseLockPopup);
            }
        }
    }

    private void OnClickUnlockPackage(tk2dUIItem item)
    {
		string productId = "package_" + pack.id;

		CommonFunc.PurchaseItem(productId, (bool success) => {
			if (success)
			{
				Director.SetupPackages();
				Scene.SendMessage<PackageSceneHandler>("SetupPackagePager", packNum);
			}
		});
    }

    private void OnClickPackage(tk2dUIItem item)
    {
        Debugger.Assert(pack != null);
        Debugger.Assert(packNum >= 0);
        Debugger.Assert(packNum < DataContainer<Data.Root>.Data.packages.Length);

        Debugger.Assert(lastLevelNum >= 0);
        Debugger.Assert(lastLevelNum < pack.levels.Length);

        if (item.IsPressed)
            return;

        BMSoundHelper.Play("button_common");

        // The scene change waits for the mesh build because LevelItem reads its thumbnails from
        // Director.levelMeshes.
        Director.BuildLevelMeshDic(packNum, delegate () 
        {
            Scene.ChangeTo("LevelScene", packNum, lastLevelNum);
        });
    }

    private void OnCloseLockPopup(object obj)
    {
        // The popup's result is cast to bool, so a result of any other type throws.
        bool isBuy = (bool)obj;

        string productId = "package_" + pack.id;

        if (isBuy)
        {
            CommonFunc.PurchaseItem(productId, (bool success) => {
                if (success)
                {
                    Director.SetupPackages();
                    Scene.SendMessage<PackageSceneHandler>("SetupPackagePager", packNum);
                }
            });
        }
    }
}
