using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
	/// Starts the game: loads the shipped data through DataBuilder, brings back the player's saved
	/// records, starts the managers and the quests, shows the menu bar and the quest banner's overlay
	/// and opens the main scene.
	/// </summary>
	public static void Start()
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", "GameData" + DataContainer<Root>.GetPostfix() + ".bytes");
		using (FileStream stream = File.OpenRead(path))
		{
			DataContainer<Root>.Data = (Root)new DataBuilder().Deserialize(stream, null, typeof(Root));
		}
		LoadRecords(DataContainer<Root>.Data);

		Setting setting = DataContainer<Root>.Data.gameData.record.setting;
		BMSoundHelper.EnableBGM = setting.isMusicOn;
		BMSoundHelper.EnableSFX = setting.isSoundOn;

		HeartManager.Initialize();
		GiftManager.Initialize();
		ThemeManager.Initialize();

		// The starter pack is offered for its time from the first start on.
		if (!CommonFunc.HasStarterPackExposed())
		{
			CommonFunc.SetStarterPackExpireTime();
		}

		foreach (Type type in typeof(MahjongQuest).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MahjongQuest)) && !t.IsAbstract))
		{
			QuestManager.Register((Quest)Activator.CreateInstance(type));
		}

		Scene.ShowOverlay("MenuOverlay");
		Scene.ShowOverlay("QuestBanner");
		Scene.ChangeTo("MainScene");
	}

	static void LoadRecords(Root root)
	{
		root.gameData.LoadContext();
		root.character.LoadContext();
		foreach (Data.CharacterItem item in root.characterItems) item.LoadContext();
		foreach (Package pack in root.packages)
		{
			pack.LoadContext();
			foreach (Data.Level level in pack.levels) level.LoadContext();
		}
		foreach (DailyPack pack in root.dailyPacks)
		{
			pack.LoadContext();
			foreach (Data.Level level in pack.levels) level.LoadContext();
		}
	}

	/// <summary>
	/// Works out which packages are open. The first always is; one that was bought is; a premium
	/// package opens only by purchase; any other opens once the stars earned reach its
	/// needStarCount. The first level of an open package is opened.
	/// </summary>
	public static void SetupPackages()
	{
		Root root = DataContainer<Root>.Data;
		for (int i = 0; i < root.packages.Length; i++)
		{
			Package pack = root.packages[i];
			bool bought = Wallet.GetItemCount("package_" + pack.id) > 0 || Wallet.GetItemCount(pack.id + "_package") > 0;
			bool earned = i == 0 || (!pack.isPremiumPack && root.TotalEarnedStarCount >= pack.needStarCount);

			pack.record.isLocked = !(bought || earned);
			if (!pack.record.isLocked && pack.levels.Length > 0)
			{
				pack.levels[0].record.isOpened = true;
			}
		}
	}

	// A thumbnail's tile (ThumbTile) is a tenth of the board's, so a board about 28 cells wide
	// fills LevelItem's 2.1 units, and a smaller one is zoomed up to them.
	const float THUMB_SCALE = 0.1f;

	/// <summary>
	/// Makes the thumbnail mesh of every level of the package, then calls back. The tiles are laid
	/// out as UIController.InitTiles lays out the board, centred on its middle, each layer nudged by
	/// the shadow gap; each is a quad over its 2x2 cells.
	/// </summary>
	public static void BuildLevelMeshDic(int packNum, Action onComplete)
	{
		levelMeshes.Clear();
		Package pack = DataContainer<Root>.Data.packages[packNum];
		Vector3 half = new Vector3(UIController.TILE_GAP_X, UIController.TILE_GAP_Y) * THUMB_SCALE;
		for (int i = 0; i < pack.levels.Length; i++)
		{
			// x, y and layer: a tile's string is image, memorial flag, x, y and layer, two digits
			// each, as Level reads it.
			int[][] tiles = pack.levels[i].tiles.Select(t => new[] { int.Parse(t.Substring(4, 2)),
				int.Parse(t.Substring(6, 2)), int.Parse(t.Substring(8, 2)) }).ToArray();
			float centerX = (tiles.Min(t => t[0]) + tiles.Max(t => t[0])) / 2f;
			float centerY = (tiles.Min(t => t[1]) + tiles.Max(t => t[1])) / 2f;

			List<Vector3> vertices = new List<Vector3>();
			List<int> triangles = new List<int>();
			foreach (int[] t in tiles)
			{
				Vector3 pos = new Vector3((t[0] - centerX) * UIController.TILE_GAP_X + t[2] * UIController.SHADOW_GAP_X,
					(t[1] - centerY) * UIController.TILE_GAP_Y + t[2] * UIController.SHADOW_GAP_Y) * THUMB_SCALE;

				int first = vertices.Count;
				vertices.AddRange(new[] { pos - half, pos + new Vector3(half.x, -half.y), pos + new Vector3(-half.x, half.y), pos + half });
				triangles.AddRange(new[] { first, first + 2, first + 1, first + 1, first + 2, first + 3 });
			}

			string key = "lv_thumb_" + packNum + "_" + i;
			Mesh mesh = new Mesh { name = key, vertices = vertices.ToArray(), triangles = triangles.ToArray() };
			mesh.RecalculateBounds();
			levelMeshes[key] = mesh;
		}

		if (onComplete != null)
		{
			onComplete();
		}
	}
}
