/*
 * Runs one tile-matching game for a level. It builds one TileLayer per layer from the Level, keeps
 * a flat list of all tiles, and after each change recomputes which tiles are free to match.
 * Matches, bombs, hints and shuffles flow through OnMatchTile or listener callbacks, which refresh
 * the board, advance missions and then settle the GameState. Tiles call back through the
 * ITileListener methods, and each change reaches the listener as a Vector3 of ground x, ground y
 * and layer index. The game ends as WIN when the board is cleared or every target mission is met,
 * and as LOSE, FAIL or STUCK when no free pair is left, unless bomb mode is on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PriveLio.Diagnostics;

public class Mahjong : ITileListener
{   
    /// <summary>
    /// Layers are in z order: SetupGame adds layer 0 first, so a layer's list position equals its
    /// layer index, which GetLayer, the indexer and GetTileWithPos rely on.
    /// </summary>
    List<TileLayer> layers = new List<TileLayer>();
    /// <summary>
    /// Every tile from every layer, in layer order; matchability checks take this whole list
    /// because a tile's freedom depends on tiles in other layers.
    /// </summary>
    List<Tile> tiles = new List<Tile>();
    
    /// <summary>
    /// Left at its default READY until SetupGame finishes, so the PLAY-only checks in UpdateMission
    /// and CheckGameState do nothing during setup.
    /// </summary>
    GameState state;
    IMahjongInterface listener;
    
    Level currentLevel;
    /// <summary>
    /// The used-counters below are zeroed in SetupGame and otherwise change only through their
    /// public setters.
    /// </summary>
    int hintUsed;
    int shuffleUsed;
    int bombUsed;
    int timerUsed;
    bool isHintOn;
    bool isShuffleOn;
    bool isBombOn;
    int score;
    const float MATCH_SCORE = 10f;
    /// <summary>
    /// The Level is built before SetupGame runs, because SetupGame reads its layer count and tiles.
    /// </summary>
    public Mahjong(int _packNum, int _levelNum, IMahjongInterface _listener, bool isDaily = false)
    {
        this.listener = _listener;
        this.currentLevel = new Level(_packNum, _levelNum, this, isDaily);
        IsDailyGame = isDaily;
        SetupGame();
    }
    
    public GameState State
    {
        get
        {
            return this.state;
        }
    }

    public TileLayer GetLayer( int index )
	{
        Debugger.Assert(this.layers != null, "Mahjong.GetLayer - Layer List is null");
		Debugger.Assert(index >= 0, "Mahjong.GetLayer - index is < 0");
		Debugger.Assert(index < this.layers.Count, "Mahjong.GetLayer - index is > Layers.Count");
		
        return this.layers[index];
    }

    public List<Tile> Tiles
    {
        get
        {
            return this.tiles;
        }
    }

    /// <summary>
    /// Only the lower bounds of x and y are asserted here; the lookup is handed to the layer's own
    /// indexer.
    /// </summary>
    public Tile this[ int x, int y, int z ]
    {
        get 
        {
            Debugger.Assert(x >= 0);
            Debugger.Assert(y >= 0);
            Debugger.Assert(z >= 0 && z < this.layers.Count);
            
            return this.layers[z][x, y];
        }
    }

    public Level CurrentLevel
    {
        get {
            return this.currentLevel;
        }
    }

    public int HintUsed
    {
        get { return hintUsed; }
        set { hintUsed = value; }
    }
    public int ShuffleUsed
    {
        get { return shuffleUsed; }
        set { shuffleUsed = value; }
    }
    public int BombUsed
    {
        get { return bombUsed; }
        set { bombUsed = value; }
    }
    public int TimerUsed
    {
        get { return timerUsed; }
        set { timerUsed = value; }
    }
    public int HasContinue { get; set; }
    public bool IsHintOn
    {
        get { return isHintOn; }
        set { isHintOn = value; }
    }
    public bool IsShuffleOn
    {
        get { return isShuffleOn; }
        set { isShuffleOn = value; }
    }
    public bool IsBombOn
    {
        get { return isBombOn; }
        set { isBombOn = value; }
    }

    /// <summary>
    /// The setter replaces the score silently; UpdateScore adds to it and notifies the listener.
    /// </summary>
    public int Score {
        get { return score; }
        set { score = value; }
    }

    public bool IsDailyGame { get; private set; }
    // ----------------------------------------------

    // Methods------------------------------
    void SetupGame()
    {
        if (this.layers.Count > 0)
        {
            this.layers.Clear();
        }
        score = 0;
        HasContinue = 0;
        hintUsed = 0;
        shuffleUsed = 0;
        bombUsed = 0;
        timerUsed = 0;
        isHintOn = false;
        isShuffleOn = false;
        isBombOn = false;
        // The bound is inclusive, so a TopLayerIndex of 2 builds three layers, 0, 1 and 2.
        for( int z = 0; z <= this.currentLevel.TopLayerIndex; ++z )
		{
			TileLayer layer = new TileLayer();
            layer.Init(z, this.currentLevel.GetTilesWithLayerIndex(z));
            this.layers.Add(layer);
		}
        
        foreach(TileLayer layer in this.layers)
        {
            this.tiles.AddRange(layer.Tiles);
        }

        if(listener != null)
            listener.OnSetup(this);

        // Matchability needs the whole tile list, so it is set only after every layer has added
        // its tiles, and after the listener is set up, as a baby bird free from the start is
        // collected through it.
        foreach(Tile t in Tiles)
        {
            t.SetMatchable( TileUtil.IsTileMatchable(Tiles, t) );
        }

        this.state = GameState.PLAY;
    }
    
    /// <summary>
    /// Only the layers are reset; score, the used-counters and the game state keep their values.
    /// </summary>
    public void ResetGame()
	{
        foreach(TileLayer layer in this.layers)
        {
            layer.Reset();
        }
	}
    
    /// <summary>
    /// While paused, CheckGameState and the win check in UpdateMission return early, so no end of
    /// game is declared.
    /// </summary>
    public void PauseGame()
    {
        this.state = GameState.PAUSE;
    }
    
    public void ResumeGame()
    {
        this.state = GameState.PLAY;
    }

    public void TimeOver()
    {
        this.state = GameState.TIMEOVER;
        if(listener != null)
            listener.OnGameOver(state);
    }

    public void ForceGameOver()
    {
        this.state = GameState.LOSE;
        if(listener != null)
            listener.OnGameOver(state);
    }

    /// <summary>
    /// The listener receives the delta, not the new total.
    /// </summary>
    public void UpdateScore(int amount)
    {
        this.score += amount;
        if(listener != null)
            listener.OnUpdateScore(amount);
    }

    /// <summary>
    /// Uses Tile.Match, where Bomb uses ForceMatched; both then go through the same OnMatchTile
    /// bookkeeping.
    /// </summary>
    public void Match( Tile t1, Tile t2 )
	{
		t1.Match();
		t2.Match();
		OnMatchTile(t1, t2);
	}

    public void Hint()
	{
        // GetMatchablePair needs a free pair, which a board that is ending may lack; then there
        // is nothing to show.
        if (GetMatchablePairCount() == 0)
            return;

        Tile[] matches = GetMatchablePair();
		Debugger.Assert(matches.Length == 2);	

        if(listener != null)
            listener.OnUseHint(GetTilePos(matches[0]), GetTilePos(matches[1]));
	}

    /// <summary>
    /// Deals new images without changing tile positions. A shadow board of new Tile copies is built
    /// and play is simulated on it: two free copies get a matching pair of images from a pool and
    /// are marked matched, which frees the copies beneath them. This repeats until no free copy is
    /// left, and the images are then written back to the real tiles. Each pair is dealt only to
    /// tiles that are free at that point of the simulation, so the resulting board can be cleared
    /// pair by pair in the order it was dealt.
    /// </summary>
    public void Shuffle()
    {
        List<Tile> shuffleTiles = new List<Tile>();
        List<int> imgIndices = new List<int>(); 

        List<Tile> matchables = new List<Tile>();

        foreach(Tile tile in this.Tiles)
        {
            if (tile.State == Tile.TileState.MATCHED)
                continue;
            
            // Gold copies get 99 and baby bird copies keep their image; normal copies start at 0,
            // and the loop below gives each one its real image.
            int imgIndex = 0;
            if (tile.Type == Tile.TileType.GOLD)
                imgIndex = 99;
            else if (tile.Type == Tile.TileType.BABYBIRD)
                imgIndex = tile.ImageIndex;
            else
                imgIndex = 0;

            Tile newTile = new Tile();
            newTile.Init(imgIndex, tile.Ground, tile.LayerIndex, null);

            shuffleTiles.Add(newTile);
            // The pool holds one image per unmatched normal tile, so each dealt pair removes two
            // entries, which keeps it in step with the normal copies.
            if (tile.Type != Tile.TileType.GOLD &&
                tile.Type != Tile.TileType.BABYBIRD)
                imgIndices.Add(tile.ImageIndex);
        }

        // Gold and baby bird copies that are free at the start are set aside as matched and never
        // take pool images; removing them can free the copies under them.
        foreach(Tile tile in shuffleTiles)
        {
            tile.SetMatchable( TileUtil.IsTileMatchable(shuffleTiles, tile) );
            if (tile.State == Tile.TileState.MATCHABLE)
            {
                if (tile.Type == Tile.TileType.GOLD ||
                    tile.Type == Tile.TileType.BABYBIRD)
                {
                    tile.ForceMatched();
                }
                else
                {
                    matchables.Add(tile);
                }
            }
        }

        // A lone free tile gets the first still-blocked tile as its partner, as after each pair.
        if (matchables.Count == 1)
        {
            matchables.Add(shuffleTiles.Find((t) => { return t.State == Tile.TileState.UNMATCHABLE; }));
        }

        // Paired copies are chosen with System.Random, and the image drawn from the pool uses
        // UnityEngine.Random.
        System.Random rnd = new System.Random();
        List<Tile> layeredTiles = null;
        List<Tile> layeredMatchables = null;
        List<int> randomOrder = null;
        do
        {
            // Free copies that sit above other copies are paired first, so lower copies become
            // free in later rounds.
            layeredTiles = matchables.FindAll( ( t ) => 
            {
                return TileUtil.HasBelowTiles(shuffleTiles, t);
            } );

            Tile tile1 = null;
            Tile tile2 = null;
            if (layeredTiles.Count > 0)
            {
                // A lone covering copy is paired with the first other free copy. For example, with
                // free A (covering), B and C, the pair is A and B.
                if (layeredTiles.Count == 1)
                {
                    tile1 = layeredTiles[0];
                    tile2 = matchables.Find( (t) => 
                    {
                        return t != tile1;
                    });
                }
                else
                {
                    // With several covering copies, two random ones on the highest layer are
                    // paired; if only one is there, it is paired with a covering copy on the
                    // nearest lower layer.
                    int highest = layeredTiles.Max ((t) => 
                    { 
                        return t.LayerIndex; 
                    } );
                    layeredMatchables = layeredTiles.FindAll( (t) =>
                    {
                        return t.LayerIndex == highest;
                    });
                    if (layeredMatchables.Count >= 2)
                    {
                        // Sorting the indices by random keys and taking two yields two distinct
                        // random positions.
                        randomOrder = Enumerable.Range(0, layeredMatchables.Count).OrderBy( (x) => 
                        { 
                            return rnd.Next();
                        } ).Take(2).ToList();

                        tile1 = layeredMatchables[randomOrder[0]];
                        tile2 = layeredMatchables[randomOrder[1]];
                    }
                    else
                    {
                        tile1 = layeredMatchables[0];
                        layeredTiles.Remove(tile1);
                        // Counts down from highest - 1 to the nearest lower layer with a covering
                        // tile; there is one, as tile1 was the only one on the highest layer.
                        for(int i = highest - 1; i >= 0; i--)
                        {
                            layeredMatchables = layeredTiles.FindAll( (t) =>
                            {
                                return t.LayerIndex == i;
                            });
                            if (layeredMatchables.Count > 0)
                            {
                                break;
                            }
                        }
                        tile2 = layeredMatchables[0];
                    }

                }
                
            }
            else
            {
                // With no covering copies, any two free copies are paired; there are at least two,
                // since a lone free copy was given a blocked partner above.
                randomOrder = Enumerable.Range(0, matchables.Count).OrderBy( (x) => 
                { 
                    return rnd.Next();
                } ).Take(2).ToList();
                
                tile1 = matchables[randomOrder[0]];
                tile2 = matchables[randomOrder[1]];
            }
            
            Debugger.Assert(tile1 != tile2, "Mahjong.Shuffle - tile1, tile2 is same one");
            Debugger.Assert(tile1 != null, "Mahjong.Shuffle - tile1 is null");
            Debugger.Assert(tile2 != null, 
                            string.Format("matchables.Count : {0} | layeredTiles.Count : {1} | State : {2}", matchables.Count, layeredTiles.Count, this.state));

            // Draws a random image and pairs it. An image in 35–38 is paired with any other pool
            // entry in 35–38, one in 39–42 with any entry in 39–42, and any other image with an
            // equal entry. For example, from pool [5, 12, 5, 36, 38], drawing 36 leaves [5, 12, 5,
            // 38]; 38 is then taken, leaving [5, 12, 5].
            int imgIndex2 = imgIndices[UnityEngine.Random.Range(0, imgIndices.Count)];
            imgIndices.Remove(imgIndex2);

            int imgIndex1 = 0;

            if (imgIndex2 >= 35 && imgIndex2 <= 38)
            {
                imgIndex1 = imgIndices.Find( ( i ) => 
                { 
                    return i >= 35 && i <= 38;
                });
            }
            else if (imgIndex2 >= 39 && imgIndex2 <= 42)
            {
                imgIndex1 = imgIndices.Find( ( i ) => 
                { 
                    return i >= 39 && i <= 42;
                });
            }
            else if ((imgIndex2 >= 95 && imgIndex2 <= 98) ||
                     imgIndex2 == 99)
            {
                Debugger.Assert(false, "Mahjong.Shuffle - imgIndex == BB || imgIndex == GOLD");
            }
            else
            {
                imgIndex1 = imgIndices.Find( ( i ) => 
                { 
                    return i == imgIndex2;
                });
            }
            imgIndices.Remove(imgIndex1);
            
            tile1.Shuffle(imgIndex2);
            tile2.Shuffle(imgIndex1);

            // Marking the pair matched on the shadow board is what frees the copies below for the
            // next round.
            tile1.ForceMatched();
            tile2.ForceMatched();

            imgIndices.TrimExcess();
            matchables.Clear();
            // This repeats the first pass, so the next round sees the board as it stands after
            // this pair.
            foreach(Tile tile in shuffleTiles)
            {
                tile.SetMatchable( TileUtil.IsTileMatchable(shuffleTiles, tile) );
                if (tile.State == Tile.TileState.MATCHABLE)
                {
                    if (tile.Type == Tile.TileType.GOLD ||
                        tile.Type == Tile.TileType.BABYBIRD)
                    {
                        tile.ForceMatched();
                    }
                    else
                    {
                        matchables.Add(tile);
                    }
                }
            }

            if (matchables.Count == 1)
            {
                matchables.Add(shuffleTiles.Find((t) => { return t.State == Tile.TileState.UNMATCHABLE; }));
            }
        } while(matchables.Count > 0);

        // The real tile at each copy's position gets the copy's image, including 99 for gold and
        // the unchanged image for baby birds, and its freedom is recomputed against the real tile
        // list.
        foreach(Tile newTile in shuffleTiles)
        {
            Tile tile = this[newTile.Ground.x, newTile.Ground.y, newTile.LayerIndex];
            tile.Shuffle(newTile.ImageIndex);
            tile.SetMatchable(TileUtil.IsTileMatchable(Tiles, tile));
        }
    }

    public bool HasMissionType(Mission.MType t)
    {
        Debugger.Assert(CurrentLevel != null, "Mahjong.HasMissionType - CurrentLevel is null");
        bool ret = false;
        // Linear scan that stops at the first mission of the given type; false when the level has
        // none.
        foreach(Mission m in CurrentLevel.Missions)
        {
            if (m.Type == t)
            {
                ret = true;
                break;
            }
        }
        return ret;
    }

    public void AddExtraTime(int amount)
    {
        Debugger.Assert(CurrentLevel != null, "Mahjong.AddExtraTime - CurrentLevel is null");
        // Every TIME mission gets the extra amount, not just the first one.
        foreach(Mission mission in CurrentLevel.Missions)
        {
            if (mission.Type == Mission.MType.TIME)
            {
                mission.AddExtraTime(amount);
            }
        }
    }

    public bool IsTimeMissionFailed()
    {
        Debugger.Assert(CurrentLevel != null, "Mahjong.IsTimeMissionFailed - CurrentLevel is null");
        bool ret = false;
        // Only the first TIME mission is consulted; with no TIME mission the result is false.
        foreach(Mission mission in CurrentLevel.Missions)
        {
            if (mission.Type == Mission.MType.TIME)
            {
                ret = (mission.State == Mission.MState.FAILED);
                break;
            }
        }
        return ret;
    }
    /// <summary>
    /// TIME missions are ignored, so a level with only TIME missions, or with none, counts as all
    /// cleared.
    /// </summary>
    public bool IsAllTargetMissionCleared()
    {
        bool ret = true;
        foreach(Mission mission in CurrentLevel.Missions)
        {
            if (mission.Type != Mission.MType.TIME)
            {
                if (mission.State != Mission.MState.SUCCESS)
                {
                    ret = false;
                    break;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Progress is recorded in any state, but a win is declared only during PLAY and only on levels
    /// with a GOLD or BABYBIRD mission.
    /// </summary>
    public void UpdateMission(Mission.MType type, int amount)
    {
        foreach(Mission mission in CurrentLevel.Missions)
        {
            if (mission.Type == type)
            {
                mission.UpdateMission(amount);
            }
        }

        if (state != GameState.PLAY)
            return;

        if (HasMissionType(Mission.MType.GOLD) || HasMissionType(Mission.MType.BABYBIRD))
        {
            if ( IsAllTargetMissionCleared() )
            {
                if (this.state == GameState.WIN)
                    return;

                this.state = GameState.WIN;
                if(listener != null)
                    listener.OnGameOver(state);
            }
        }
    }

    public void Bomb(Tile t1, Tile t2)
    {
        t1.ForceMatched();
        t2.ForceMatched();

        OnMatchTile(t1, t2);
    }
    
    /// <summary>
    /// Free tiles are recomputed first so that CheckGameState judges the board after the pair is
    /// gone. Mission credit comes from the first tile's type: a gold pair adds 2 to GOLD, and a
    /// pair that is neither gold nor baby bird adds 2 to CLEAR.
    /// </summary>
    public void OnMatchTile(Tile tile, Tile other)
    {
        Debugger.Assert(tile != null);
        Debugger.Assert(other != null);
        UpdateBoardState();
        if(listener != null)
            listener.OnMatchTile(GetTilePos(tile), GetTilePos(other), tile.Type);
        if (HasMissionType(Mission.MType.GOLD) && tile.Type == Tile.TileType.GOLD)
            UpdateMission(Mission.MType.GOLD, 2);
        if (HasMissionType(Mission.MType.CLEAR) && tile.Type != Tile.TileType.GOLD && tile.Type != Tile.TileType.BABYBIRD)
            UpdateMission(Mission.MType.CLEAR, 2);

        CheckGameState();
    }
    
    public void UpdateBoardState()
    {
        // Matched tiles are skipped, so once a tile is removed its state is never recomputed.
        foreach(Tile t in Tiles)
        {
            if (t.State == Tile.TileState.MATCHED)
                continue;

            t.SetMatchable( TileUtil.IsTileMatchable(Tiles, t) );
        }
    }
    
    /// <summary>
    /// When no free pair is left, the outcome depends on the free tiles. More than two gives LOSE.
    /// Exactly two gives FAIL if one is gold, otherwise LOSE. Zero or one gives FAIL if gold,
    /// otherwise FAIL when more than two tiles remain and STUCK when two or fewer remain. For
    /// example, one free normal tile with four unmatched tiles ends as FAIL, and with two unmatched
    /// tiles as STUCK.
    /// </summary>
    public void CheckGameState()
    {
        if (this.state != GameState.PLAY)
            return;

        if (IsAllTileMatched())
        {
            this.state = GameState.WIN;
            if(listener != null)
                listener.OnGameOver(this.state);
        }
        else
        {
            if (HasMissionType(Mission.MType.GOLD) || HasMissionType(Mission.MType.BABYBIRD))
            {
                if ( IsAllTargetMissionCleared() )
                {
                    this.state = GameState.WIN;
                    if(listener != null)
                        listener.OnGameOver(this.state);
                    return;
                }
            }

            // With bomb mode on, a board without free pairs does not end the game, so a bomb can
            // still be used.
            if (IsBombOn == false)
            {
                if (GetMatchablePairCount() == 0)
                {
                    bool isThereGoldTile = false;
                    foreach(Tile tile in GetMatchableTiles())
                    {
                        if (tile.Type == Tile.TileType.GOLD)
                        {
                            isThereGoldTile = true;
                            break;
                        }
                    }
                    if (GetMatchableTiles().Count > 2)
                    {
                        this.state = GameState.LOSE;
                    }
                    else if (GetMatchableTiles().Count == 2)
                    {
                        if (isThereGoldTile == true)
                        {
                            this.state = GameState.FAIL;
                        }
                        else
                        {
                            this.state = GameState.LOSE;
                        }
                    }
                    else if (GetMatchableTiles().Count <= 1)
                    {
                        if (isThereGoldTile == true)
                        {
                            this.state = GameState.FAIL;
                        }
                        else
                        {
                            if (RemainTileCount() > 2)
                            {
                                this.state = GameState.FAIL;
                            }
                            else
                            {
                                this.state = GameState.STUCK;
                            }
                        }
                    }
                    
                    if(listener != null)
                        listener.OnGameOver(this.state);
                }
            }
        }
    }
    
    public void OnShuffle(Tile tile, int imgIndex)
    {
        Debugger.Assert(tile != null);
        Debugger.Assert(imgIndex != 0);
        if(listener != null)
            listener.OnShuffle(GetTilePos(tile), imgIndex);
        
    }

    /// <summary>
    /// A baby bird is collected as soon as it becomes free. Its removal can free tiles below it, so
    /// the others are recomputed; it does not go through OnMatchTile or CheckGameState.
    /// </summary>
    public void OnChangeBabyBirdState(Tile t)
    {
        if (t.State != Tile.TileState.MATCHABLE)
            return;
        
        t.ForceMatched();
        Vector3 pos = this.GetTilePos(t);
        if(listener != null)
            listener.OnUpdateBabyBirdMission(pos);

        foreach(Tile tile in Tiles)
        {
            if (tile.State == Tile.TileState.MATCHED)
                continue;

            tile.SetMatchable( TileUtil.IsTileMatchable(Tiles, tile) );
        }
    }
    
    public void OnChangeState(Tile tile, bool isMatchable)
    {
        Debugger.Assert(tile != null);
        Vector3 pos = this.GetTilePos(tile);
        
        if(listener != null)
            listener.OnChangeTileState(pos, isMatchable);
    }
    
    /// <summary>
    /// Counts every tile that is not yet matched, whether or not it is free.
    /// </summary>
    public int RemainTileCount()
    {
        Debugger.Assert(Tiles != null);
        
        int count = 0;
        foreach(Tile tile in Tiles)
        {
            if (tile.State == Tile.TileState.MATCHED)
                continue;
            count++;
        }
        
        return count;
    }

    /// <summary>
    /// Asks each layer in turn and stops at the first one with tiles left; with no layers the
    /// result is true.
    /// </summary>
    public bool IsAllTileMatched()
    {
        bool ret = true;
        foreach(TileLayer layer in this.layers)
        {
            if ( layer.IsAllTileMatched() != true )
            {
                ret = false;
                break;
            }
        }
        
        return ret;
    }
    
    List<Tile> GetMatchableTiles()
    {
        List<Tile> matchables = new List<Tile>();
        foreach(TileLayer layer in this.layers)
        {
            matchables.AddRange( layer.GetMatchableTiles() );
        }
        return matchables;
    }
    
    /// <summary>
    /// Returns two nulls when fewer than two tiles are free. Otherwise it visits the free tiles in
    /// random order and returns the first that has a partner: normal tiles match by image index,
    /// other tiles by type. The loop expects a pair to exist, so Hint checks GetMatchablePairCount
    /// first.
    /// </summary>
    public Tile[] GetMatchablePair()
    {
        List<Tile> tiles = GetMatchableTiles();
        if (tiles.Count < 2)
        {
            return new Tile[2];
        }
        
        System.Random rnd = new System.Random();
        List<int> randomOrder = Enumerable.Range(0, tiles.Count).OrderBy( (x) => 
        { 
            return rnd.Next();
        } ).Take(tiles.Count).ToList();
        
        
        Tile target = null;
        Tile match = null;
        int idx = 0;
        do
        {
            target = tiles[randomOrder[idx]];
            if (target.Type == Tile.TileType.NORMAL)
            {
                match = tiles.Find( (t) => {
                    return t != target && t.ImageIndex == target.ImageIndex;
                });
            }
            else
            {
                match = tiles.Find( (t) => {
                    return t != target && t.Type == target.Type;
                });
            }
            idx++;
        } while(match == null);
        
        return new Tile[2] { target, match };
    }


    /// <summary>
    /// Draws from all unmatched tiles whether or not they are free, and never includes baby birds.
    /// On levels with a GOLD mission, gold tiles are left out while any other tile remains. Pairs
    /// are found with the same rule as GetMatchablePair.
    /// </summary>
    public Tile[] GetRandomPair()
    {
        List<Tile> tiles = new List<Tile>();
        foreach(Tile tile in Tiles)
        {
            if (tile.Type == Tile.TileType.BABYBIRD)
                continue;

            if (tile.State == Tile.TileState.MATCHED)
                continue;

            tiles.Add(tile);
        }

        if (HasMissionType(Mission.MType.GOLD))
        {
            int count = tiles.FindAll((t) => 
            { 
                return t.Type != Tile.TileType.GOLD; 
            } ).Count;
            if (count > 0)
            {
                tiles.RemoveAll((t) => 
                { 
                    return t.Type == Tile.TileType.GOLD; 
                } );
            }
        }

        System.Random rnd = new System.Random();
        List<int> randomOrder = Enumerable.Range(0, tiles.Count).OrderBy( (x) => 
        { 
            return rnd.Next();
        } ).Take(tiles.Count).ToList();

        Tile target = null;
        Tile match = null;
        int idx = 0;
        do
        {
            target = tiles[randomOrder[idx]];
            if (target.Type == Tile.TileType.NORMAL)
            {
                match = tiles.Find( (t) => {
                    return t != target && t.ImageIndex == target.ImageIndex;
                });
            }
            else
            {
                match = tiles.Find( (t) => {
                    return t != target && t.Type == target.Type;
                });
            }
            idx++;
        } while(match == null);

        return new Tile[2] { target, match };
    }

    /// <summary>
    /// Each free tile adds half the size of its group (rounded down), and the sum is halved. The
    /// result is zero exactly when no two free tiles share a group. Above zero it is not the number
    /// of disjoint pairs: two tiles of one image give (1 + 1) / 2 = 1, while four give (2·4) / 2 =
    /// 4.
    /// </summary>
    public int GetMatchablePairCount()
    {
        List<Tile> tiles = GetMatchableTiles();
        if (tiles.Count == 0)
        {
            return 0;
        }
        
        int pairCount = 0;
        int count = 0;
        for(int i = 0; i < tiles.Count; i++)
        {
            Tile target = tiles[i];
            if (target.Type == Tile.TileType.NORMAL)
            {
                count = tiles.FindAll( (t) => { return t.ImageIndex == target.ImageIndex; } ).Count;
            }
            else
            {
                count = tiles.FindAll( (t) => { return t.Type == target.Type; } ).Count;
            }
            pairCount += count / 2;
        }
        return pairCount / 2;
    }
    
    /// <summary>
    /// This is the same (x, y, layer) key used by the indexer and sent to the listener.
    /// </summary>
    Vector3 GetTilePos(Tile tile)
    {
        Debugger.Assert(tile != null);
        return new Vector3(tile.Ground.x, tile.Ground.y, tile.LayerIndex);
    }

    /// <summary>
    /// Returns the first tile on the layer whose area contains the point, or null when none does.
    /// </summary>
    Tile GetTileWithPos(int layerIndex, Point pt)
    {
        Debugger.Assert(layerIndex >= 0);
        Debugger.Assert(pt.x >= 0);
        Debugger.Assert(pt.y >= 0);
        Debugger.Assert(layerIndex < layers.Count);
        
        TileLayer layer = this.layers[layerIndex];
        Tile tile = layer.Tiles.Find( ( t ) =>
        {
            return t.ContainPoint(pt);
        } );
        
        return tile;
    }
    
    /// <summary>
    /// Orders tiles by layer index, lowest first; tiles on the same layer compare as equal.
    /// </summary>
    class TileComparer : IComparer<Tile>
    {
        public TileComparer()
        {
        }
        
        public int Compare( Tile t1, Tile t2)
        {
            int c1 = t1.LayerIndex;
            int c2 = t2.LayerIndex;
            
            if (c1 > c2)
                return 1;
            else if (c1 == c2)
                return 0;
            else
                return -1;
        }
    }
    // ----------------------------------------------
    
    // Enums--------------------------------
    public enum GameState
    {
        READY,
        PLAY,
        PAUSE,
        WIN,
        STUCK,
        TIMEOVER,
        LOSE,
        FAIL,
    }
    // ----------------------------------------------
}
