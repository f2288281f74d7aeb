/*
 * Builds one playable level from the data container. It reads the pack and level entry, fills the
 * face pool, missions and star scores, and then parses each encoded tile string into a Tile. Tiles
 * stored with face 0 get their faces here: first from copies of the level's fixed faces, then from
 * a generated set. That set comes from a pairing simulation on copies of the zero-face tiles. It
 * keeps taking two currently matchable copies, gives them one face from a shuffled list and marks
 * them matched, and it backs off whenever a single matchable copy would be left. The resulting
 * faces are copied back onto the real tiles by layer and position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using PriveLio.Diagnostics;

public class Level
{
  //*INSPECTOR
  #region PRIVATE_MEMBER_VARS
  private int topLayerIndex;
  private int packNum;
  private int levelNum;
  private int timeMileStone;
  private int totalTileCount;
  private int starCount;
  #endregion
  #region PUBLIC_MEMBER_VARS
  /// <summary>
  /// Chooses the daily pack table and the shorter daily tile string layout, which has no memorial
  /// field.
  /// </summary>
  private bool isDailyLevel;
  #endregion
  //*/
  //*RO
  #region PRIVATE_MEMBER_VARS
  private List<Tile> tiles = new List<Tile>();
  private List<Mission> missions = new List<Mission>();
  // List element (type:int) is real score of each star. (not data number)
  private List<int> starScores = new List<int>();

  /// <summary>
  /// Face index lists per suit. The first five lists form the default pool when the level data has
  /// no tile set. Seasons and flowers are only handed out as special faces by GetRandomTileIndices.
  /// </summary>
  private List<int> bambooTiles = new List<int>{1, 2, 3, 4, 5, 6, 6, 7, 8, 9};
  private List<int> numberTiles = new List<int>{10, 11, 12, 13, 14, 15, 16, 17, 18};
  private List<int> circleTiles = new List<int>{19, 20, 21, 22, 23, 24, 25, 26, 27};
  private List<int> directionTiles = new List<int>{28, 29, 30, 31};
  private List<int> dragonTiles = new List<int>{32, 33, 34};
  private List<int> seasonTiles = new List<int>{35, 36, 37, 38};
  private List<int> flowerTiles = new List<int>{39, 40, 41, 42};
  /// <summary>
  /// Faces to deal in pairs. It is filled by the constructor and read when faces are generated for
  /// zero-face tiles.
  /// </summary>
  private List<int> tilePool = new List<int>();
  /// <summary>
  /// Index 0 enables flower faces and index 1 enables season faces as special tiles. It is replaced
  /// from the data only when the level has its own tile set.
  /// </summary>
  private bool[] spTileEnables = {true, true};
  #endregion
  //*/
  //*CONSTRUCTOR
  public Level(int _packNum, int _levelNum, ITileListener _listener, bool isDaily = false)
  {
    Debugger.Assert(_packNum >= 0);
    Debugger.Assert(_levelNum >= 0);

    packNum = _packNum;
    levelNum = _levelNum;
    isDailyLevel = isDaily;

    starCount = 0;

    Data.Level dataLevel;
    if (isDaily)
      dataLevel = DataContainer<Data.Root>.Data.dailyPacks[_packNum].levels[_levelNum];
    else
      dataLevel = DataContainer<Data.Root>.Data.packages[_packNum].levels[_levelNum];
    if (tilePool.Count > 0)
      tilePool.Clear();

    if (dataLevel.tileSet != null)
    {
      tilePool.AddRange(dataLevel.tileSet);
      spTileEnables = dataLevel.spTileSet;
    }
    else
    {
      tilePool.AddRange(bambooTiles);
      tilePool.AddRange(numberTiles);
      tilePool.AddRange(circleTiles);
      tilePool.AddRange(directionTiles);
      tilePool.AddRange(dragonTiles);
    }

    if (dataLevel.missionTypes != null)
    {
      int[] types = dataLevel.missionTypes;
      int[] amounts = dataLevel.missionAmounts;
      Debugger.Assert(types.Length == amounts.Length, "Level init (data) - mission type, amount length is not same");

      // An empty type array leaves missions empty, which trips the assertion in the Missions
      // getter.
      if (types.Length > 0)
        SetMissions(types, amounts);
    }
    else
    {
      // Without mission data, one mission of type 0 is created, and its amount is the number of
      // tile strings in the level.
      SetMissions(new int[1], new int[]{dataLevel.tiles.Length});
    }

    if (dataLevel.starScores != null)
    {
      Debugger.Assert(dataLevel.starScores.Length == 3, "Level init (data) - starScore length != 3");
      starScores.AddRange(dataLevel.starScores);
    }
    else
    {
      // Missing star data gives three zero thresholds, keeping the three-entry shape.
      starScores.AddRange(new int[3]);
    }

    // Parsing must run after tilePool and spTileEnables are set, because zero-face tiles draw
    // their faces from them.
    tiles = GetTileFromData(dataLevel.tiles, _listener);

    totalTileCount = tiles.Count;
  }
  //*/

  //*ACCESSOR
  public List<Tile> TileData { get { return tiles; } }
  public int TopLayerIndex { get { return topLayerIndex; } }
  public int PackNumber { get { return packNum; } }
  public int LevelNumber { get { return levelNum; } }
  public int TimeMileStone { get { return timeMileStone; } }
  public int TotalTileCount { get { return totalTileCount; } }
  public int StarCount { get { return starCount; } set { starCount = value; } }

  public List<Mission> Missions
  {
    get
    {
      Debugger.Assert(missions.Count > 0, "Level.Missions - mission count <= 0");
      return missions;
    }
  }

  public List<int> StarScores { get { return starScores; } }
  //*/

  //*PRIVATE_METHOD
  private void SetMissions(int[] types, int[] amounts)
  {
    Debugger.Assert(types != null, "Level.SetMissions - types is null");
    Debugger.Assert(amounts != null, "Level.SetMissions - amounts is null");

    if (missions.Count > 0)
      missions.Clear();

    Mission mission = null;
    for (int i = 0; i < types.Length; i++)
    {
      mission = new Mission((Mission.MType)types[i], amounts[i]);
      missions.Add(mission);
    }
  }

  private List<Tile> GetTileFromData(string[] _data, ITileListener _listener)
  {
    List<Tile> tiles = new List<Tile>();
    List<Tile> bonusTiles = new List<Tile>();

    int bonusTileCount = 0;

    Tile tempTile = null;
    foreach (string tileQuery in _data)
    {
      tempTile = new Tile();

      // Regular strings are ten digits: face, memorial flag, x, y and layer, two digits each. For
      // example, "0501030402" gives face 5, memorial, x 3, y 4, layer 2. Daily strings drop the
      // flag and are eight digits.
      int imageIndex = int.Parse(tileQuery.Substring(0, 2));
      int x = -1;
      int y = -1;
      int layerIndex = -1;

      if (isDailyLevel)
      {
        x = int.Parse(tileQuery.Substring(2, 2));
        y = int.Parse(tileQuery.Substring(4, 2));
        layerIndex = int.Parse(tileQuery.Substring(6, 2));
        tempTile.IsMemorialTile = false;
      }
      else
      {
        int memorialData = int.Parse(tileQuery.Substring(2, 2));
        if (memorialData == 1)
          tempTile.IsMemorialTile = true;

        x = int.Parse(tileQuery.Substring(4, 2));
        y = int.Parse(tileQuery.Substring(6, 2));
        layerIndex = int.Parse(tileQuery.Substring(8, 2));
      }

      if (x == -1 || y == -1 || layerIndex == -1)
        Debug.LogError("Level.GetTileFromData :: x or y or layerIndex is -1.");

      tempTile.Init(imageIndex, new Point(x, y), layerIndex, _listener);

      // Face 0 marks a tile still to be filled. Nonzero faces below 90 are collected as fixed
      // faces, and faces of 90 and above are not counted.
      if (imageIndex == 0)
        ++bonusTileCount;
      else if (imageIndex < 90)
        bonusTiles.Add(tempTile);

      tiles.Add(tempTile);

      // topLayerIndex starts at 0 and only grows, ending as the highest layer seen.
      if (topLayerIndex < layerIndex)
        topLayerIndex = layerIndex;
    }

    // The number of zero-face tiles plus fixed faces must be even so that every one of them can be
    // paired.
    Debugger.Assert((bonusTileCount + bonusTiles.Count) % 2 == 0);
    if (bonusTileCount > 0)
    {
      // Put the fixed tiles.
      foreach (Tile tile in tiles)
      {
        if (tile.ImageIndex != 0)
          continue;

        if (bonusTiles.Count <= 0)
          continue;

        // Each fixed face is given to at most one zero-face tile and is then dropped from the
        // list, so that face now appears one more time. Once the list runs out, the remaining
        // tiles stay at 0 for the generated set.
        int randomness = UnityEngine.Random.Range(0, bonusTiles.Count);

        int imageIndex = bonusTiles[randomness].ImageIndex;
        tile.Init(imageIndex, tile.Ground, tile.LayerIndex, _listener);
        bonusTiles.Remove(bonusTiles[randomness]);
      }
      
      // bonusTileCount is still the original number of zero-face tiles, including those just
      // filled, and it sets how many faces are generated.
      List<Tile> randomTileSet = GenerateRandomTileSet(tiles, tilePool, bonusTileCount);

      foreach (Tile tile in tiles)
      {
        if (tile.ImageIndex != 0)
          continue;

        // Faces are copied back by layer and ground position, because the generated set holds
        // separate Tile objects.
        Tile matchTile = TileUtil.GetTileWithPos(randomTileSet, tile.LayerIndex, tile.Ground);
        Debugger.Assert(matchTile != null);
        tile.Init(matchTile.ImageIndex, tile.Ground, tile.LayerIndex, _listener);
      }
    }

    return tiles;
  }

  //*PUBLIC_METHOD
  public List<Tile> GetTilesWithLayerIndex(int index)
  {
    // Returns a new list of the tiles on that layer, which is empty when no tile uses the index.
    return tiles.FindAll(delegate(Tile t)
    {
      return t.LayerIndex == index;
    });
  }

  private List<Tile> GenerateRandomTileSet(List<Tile> _tiles, List<int> _tilePool, int randomTileCount)
  {
    Dictionary<Tile, Tile> matchedPair            = new Dictionary<Tile, Tile>();
    List<Tile> tempList                           = new List<Tile>();

    System.Random rnd = new System.Random();

    // Copy tile status from original List
    foreach (Tile tile in _tiles)
    {
      if (tile.State == Tile.TileState.MATCHED)
        continue;

      // Only unmatched zero-face tiles and GOLD or BABYBIRD tiles are copied. They become new Tile
      // objects with no listener, so state changes during the simulation stay off the level's
      // tiles.
      if(tile.ImageIndex != 0 && tile.Type != Tile.TileType.GOLD && tile.Type != Tile.TileType.BABYBIRD)
        continue;

      Tile newTile = new Tile();
      newTile.Init(tile.ImageIndex, tile.Ground, tile.LayerIndex, null);

      tempList.Add(newTile);
    }

    // Holds randomTileCount / 2 faces, one per pair, and i walks through them as pairs are
    // recorded.
    List<int> indices = GetRandomTileIndices(_tilePool, randomTileCount);
    List<Tile> availableTileList = new List<Tile>();
    UpdateTileList(tempList);
    List<int> idx = null;

    int i = 0;
    do
    {
      availableTileList = tempList.FindAll(delegate(Tile t)
      {
        return t.State == Tile.TileState.MATCHABLE;
      });

      Tile tile1 = null;
      Tile tile2 = null;

      try
      {
        do
        {
          // Picks two distinct positions in random order. With fewer than two matchable copies,
          // idx[1] throws, and the catch treats that as a dead end.
          idx = Enumerable.Range(0, availableTileList.Count).OrderBy(x => rnd.Next()).Take(2).ToList();
          tile1 = availableTileList[idx[0]];
          tile2 = availableTileList[idx[1]];

        } while (ContainMatchedTile(new Tile[]{tile1, tile2}, matchedPair));
      }
      catch (Exception)
      {
        // A dead end resets every copy and the pair record and starts over from the first face.
        // The continue jumps to the loop condition, which still sees unmatched copies.
        Debug.Log("Exception Detected : Reset Generator");

        foreach (Tile tile in tempList)
        {
          tile.Reset();
        }

        matchedPair.Clear();
        i = 0;

        UpdateTileList(tempList);
        continue;
      }

      Debugger.Assert(tile1 != null);
      Debugger.Assert(tile2 != null);
      Debugger.Assert(tile1 != tile2);

      // Both tiles normally get the face at indices[i]. For a season or flower face, the second
      // tile instead gets a random face of the same family, so season face 35 may pair with 37.
      int tile1ImageIdx = indices[i];
      int tile2ImageIdx = indices[i];

      if (IsSpecialIndex(tile1ImageIdx) == true)
      {
        if (seasonTiles.Contains(indices[i]))
        {
          tile2ImageIdx = seasonTiles[UnityEngine.Random.Range(0, seasonTiles.Count)];
        }
        else
        {
          tile2ImageIdx = flowerTiles[UnityEngine.Random.Range(0, flowerTiles.Count)];
        }
      }

      tile1.Shuffle(tile1ImageIdx);
      tile2.Shuffle(tile2ImageIdx);
      tile1.ForceMatched();
      tile2.ForceMatched();
      UpdateTileList(tempList);

      // A single matchable copy left over could never be paired. The new pair is undone, and
      // recorded pairs are popped, with i stepped back to reuse their faces, until the count is no
      // longer one. With no pairs left, the whole simulation restarts.
      if (tempList.FindAll(delegate(Tile t)
            {
              return t.State == Tile.TileState.MATCHABLE;
            }).Count == 1)
      {
        tile1.Reset();
        tile2.Reset();

        while (tempList.FindAll(delegate(Tile t)
                                  {
                                    return t.State == Tile.TileState.MATCHABLE;
                                  }).Count == 1)
        {
          if (matchedPair.Count > 0)
          {
            matchedPair.Last().Key.Reset();
            matchedPair.Last().Value.Reset();

            matchedPair.Remove(matchedPair.Last().Key);

            --i;
          }
          else
          {
            foreach (Tile tile in tempList)
              tile.Reset();
            matchedPair.Clear();
            i = 0;
          }

          UpdateTileList(tempList);
        }
      }
      else
      {
        // Recording the pair keeps its tiles from being picked again and lets backtracking undo
        // it.
        matchedPair.Add(tile1, tile2);
        ++i;
      }
    }
    // The loop runs until every copy is matched, either by pairing or by being forced matched in
    // UpdateTileList.
    while (tempList.FindAll(delegate(Tile t)
    {
      return t.State != Tile.TileState.MATCHED;
    }).Count > 0);

    return tempList;
  }

  // There is a bunch of Tile States, But what we need to check by using this method is just 'matched' or not
  private void UpdateTileList(List<Tile> tempList)
  {
    // Matchable GOLD and BABYBIRD copies are forced matched at once. They are never paired or
    // given a face here, yet they count as matched for the generator's end test.
    foreach (Tile tile in tempList)
    {
      tile.SetMatchable(TileUtil.IsTileMatchable(tempList, tile));
      // To seperate particular tiles from normal tiles
      if (tile.State == Tile.TileState.MATCHABLE)
      {
        if (tile.Type == Tile.TileType.GOLD || tile.Type == Tile.TileType.BABYBIRD)
        {
          tile.ForceMatched();
          continue;
        }
        else
          continue;
      }
    }
  }


  /// <summary>
  /// Returns true if either tile is a key or a value of any recorded pair.
  /// </summary>
  private bool ContainMatchedTile(Tile[] tiles, Dictionary<Tile, Tile> matchedPair)
  {
    bool ret = false;

    foreach (Tile tile in tiles)
    {
      if (matchedPair.ContainsKey(tile) || matchedPair.ContainsValue(tile))
      {
        ret = true;
        break;
      }
    }

    return ret;
  }

  private List<int> GetRandomTileIndices(List<int> _tilePool, int randomCount)
  {
    List<int> tempTileList  = new List<int>();
    
    // Special faces take 2% of randomCount, truncated, with a minimum of one while either family
    // is enabled. For example, with randomCount 60 and a 10-face pool: 1.2 gives 1 special face,
    // selectedTileCount is 30 - 1 = 29, giving 2 full passes (20 faces) plus 9 extras, for 30 = 60
    // / 2 faces in total.
    int needTileCount       = (int)(randomCount * 0.02f);
    if (spTileEnables[0] == false && spTileEnables[1] == false)
    {
      needTileCount = 0;
    }
    else
    {
      needTileCount = ((needTileCount < 1) ? 1 : needTileCount);
    }

    int selectedTileCount   = (randomCount / 2) - needTileCount;
    int fillTileCount       = (selectedTileCount / _tilePool.Count);
    int lastRoundTileCount  = (selectedTileCount % _tilePool.Count);

    for (int idx = 0; idx < fillTileCount; ++idx)
      tempTileList.AddRange(_tilePool);

    int currentIndex                = 0;
    int lastRoundTileCounter        = 0;
    List<int> lastRoundTiles        = new List<int>();
    List<int> sourceIndexes         = new List<int>();
    sourceIndexes.AddRange(_tilePool);
    // The extras are drawn without repeats while faces remain, so no face gets more than one pair
    // beyond the full passes; a pool of fewer faces than extras gives the rest from all its faces.
    while (lastRoundTileCounter < lastRoundTileCount)
    {
      currentIndex = sourceIndexes.Count > 0 ? sourceIndexes[UnityEngine.Random.Range(0, sourceIndexes.Count)]
                                             : _tilePool[UnityEngine.Random.Range(0, _tilePool.Count)];
      if (lastRoundTiles.Contains(currentIndex) == false || sourceIndexes.Count == 0)
      {
        lastRoundTiles.Add(currentIndex);
        ++lastRoundTileCounter;

        sourceIndexes = sourceIndexes.FindAll(delegate(int idx)
                                              {
                                                return lastRoundTiles.Contains(idx) == false;
                                              });
      }
    }
    tempTileList.AddRange(lastRoundTiles);

    // The starting family is random, and the families then alternate, with even meaning flowers
    // and odd meaning seasons.
    int spTileIdx                   = UnityEngine.Random.Range(0, 2);
    List<int> spTiles               = new List<int>();
    for (int idx = 0; idx < needTileCount; ++idx)
    {
      spTiles = ((spTileIdx % 2) == 0 ? flowerTiles : seasonTiles);
      // A disabled family is swapped for the other one. When both are disabled, needTileCount is 0
      // and this loop does not run.
      if (ReferenceEquals(spTiles, flowerTiles) == true
          && spTileEnables[0] == false)
      {
        spTiles = seasonTiles;
      }
      else if (ReferenceEquals(spTiles, seasonTiles) == true
          && spTileEnables[1] == false)
      {
        spTiles = flowerTiles;
      }

      currentIndex                = spTiles[UnityEngine.Random.Range(0, spTiles.Count)];
      tempTileList.Add(currentIndex);

      ++spTileIdx;
    }

    Debugger.Assert(tempTileList.Count == (randomCount / 2), String.Format("{0}-{1} : RandomCount({2}) != TileCount({3})", packNum, levelNum, (randomCount/2), tempTileList.Count));

    // Shuffle particular tile with TileList
    for (int i = 0; i < tempTileList.Count; i++)
    {
      // A Fisher–Yates shuffle, so that repeated faces and special faces land at random positions
      // in the pair order.
      int tempIndex = tempTileList[i];

      int randomIndex = UnityEngine.Random.Range(i, tempTileList.Count);
      tempTileList[i] = tempTileList[randomIndex];
      tempTileList[randomIndex] = tempIndex;
    }

    return tempTileList;
  }

  /// <summary>
  /// Returns true for any season or flower face. These are the faces whose partner is drawn from
  /// the same family.
  /// </summary>
  private bool IsSpecialIndex(int index)
  {
    if (seasonTiles.Contains(index) == true)
      return true;

    if (flowerTiles.Contains(index) == true)
      return true;

    return false;
  }
  //*/
}
