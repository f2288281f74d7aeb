using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// Starts the game, and keeps what the scenes share: the packages' lock state and the level
/// thumbnails.
/// </summary>
public static class Director
{
	public static Dictionary<string, Mesh> levelMeshes = new Dictionary<string, Mesh>();

	/// <summary>
	/// Works out which packages are open. The first always is; one that was bought is; a premium
	/// package opens only by purchase; any other opens once the package before it is cleared and
	/// enough stars are earned. The first level of an open package is opened.
	/// </summary>
	public static void SetupPackages()
	{
		Root root = DataContainer<Root>.Data;
		for (int i = 0; i < root.packages.Length; i++)
		{
			Package pack = root.packages[i];
			bool bought = Wallet.GetItemCount("package_" + pack.id) > 0 || Wallet.GetItemCount(pack.id + "_package") > 0;
			bool earned = i == 0 || (!pack.isPremiumPack && root.packages[i - 1].record.isCleared
				&& root.TotalEarnedStarCount >= pack.needStarCount);

			pack.record.isLocked = !(bought || earned);
			if (!pack.record.isLocked && pack.levels.Length > 0)
			{
				pack.levels[0].record.isOpened = true;
			}
		}
	}

	/// <summary>
	/// Makes the thumbnail mesh of every level of the package, then calls back.
	/// </summary>
	public static void BuildLevelMeshDic(int packNum, Action onComplete)
	{
		levelMeshes.Clear();
		Package pack = DataContainer<Root>.Data.packages[packNum];
		for (int i = 0; i < pack.levels.Length; i++)
		{
			string key = "lv_thumb_" + packNum + "_" + i;
			levelMeshes[key] = new Mesh { name = key };
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
