using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;

// UI control class for a tile
public class TileUI : BMRecycler
{
    // Game image for the tile
    [SerializeField]
    private tk2dSlicedSprite tileImage;

    // Mask image for the tile
    [SerializeField]
    private tk2dSlicedSprite mask;

    // Particle effect for the match
    [SerializeField]
    private ParticleSystem matchEffect;

    // Effect root for the hint animation
    [SerializeField]
    private GameObject hintEffectRoot;

    // Particle effect for the hint animation
    [SerializeField]
    private ParticleSystem hintEffect;

    // Effect root for the select effect
    [SerializeField]
    private GameObject selectEffectRoot;

    // Particle effect for the select animation
    [SerializeField]
    private ParticleSystem selectEffect;

    // Gold effect on gold tile
    [SerializeField]
    private GameObject goldEffect;

    // Calls when the tile is clicked
    public System.Action<TileUI> onClickTile;

    // Tile info
    private Tile tile;

    // Color for the tile selection
    private readonly Color SELECT_COLOR = new Color32(253, 255, 137, 255);
    private readonly Color HINT_START_COLOR = new Color32(218, 255, 210, 255);
    private readonly Color HINT_END_COLOR = new Color32(186, 255, 161, 255);

    // Position of the tile
    private Vector3 tilePos;

    // Origin local transform for this UI
    private Vector3 originLocalPos;
    public Vector3 OriginLocalPos
    {
        get { return originLocalPos; }
        set { originLocalPos = value; }
    }

    // Destination Y for start animation of every tiles
    private readonly float START_ANIMATION_Y = 20;

    // Destination Y for shuffle animation of every tiles
    private readonly float SHUFFLE_DEST_Y = 20;

    // Default local position of the tile image
    private Vector3 imageDefaultPos = new Vector3(-0.9f, -1.25f, 0);

    // Duration of the shuffle for animation
    private readonly float SHUFFLE_ANIM_DURATION = 0.4f;

    // Duration to move start position
    private readonly float START_ANIM_DURATION = 0.1f;

    private bool isHintOn = false;
    public bool IsHintOn { get { return isHintOn; } }

    private bool isSelected = false;

    // ************************************************************************************* //
    // Property
    // ************************************************************************************* //
    //
    // Position of the tile on the game world
    public Vector3 Pos { get { return tilePos; } }

    // X position of the tile on the game world
    public int X { get { return (int)tilePos.x; } }

    // Y position of the tile on the game world
    public int Y { get { return (int)tilePos.y; } }

    // Z position of the tile on the game world
    public int Z { get { return (int)tilePos.z; } }

    // Layer index of the tile
    public int LayerIndex
    {
        get
        {
            PriveLio.Diagnostics.Debugger.Assert(tile != null);
            return tile.LayerIndex;
        }
    }

    // Initialize UI with the tile info
    public void Init(Tile _tile)
    {
        // Reset reads tile, so it must be set before Reset is called.
        PriveLio.Diagnostics.Debugger.Assert(_tile != null);

        tile = _tile;
        Reset();

        // Set the tile pos
        tilePos = new Vector3(_tile.Ground.x, _tile.Ground.y, _tile.LayerIndex);

    }

    // Is tile memorial
    public bool IsMemorialTile { get { return tile.IsMemorialTile; } }

    // Get is tile flip
    public bool IsFlip { get { return tile.IsFlip; } }

    // Update game image for this tile
    public void UpdateImage(int imgIndex)
    {
        // Indices 95 to 98 all show the same "tile_98" sprite; Reset sizes and offsets them apart
        // by OriginImageIndex.
        if (imgIndex >= 95 && imgIndex < 99)
        {
            tileImage.SetSprite("tile_98");
        }
        else
        {
            if (tile.IsMemorialTile)
            {
                FlipToMemorial();
            }
            else
            {
                tileImage.SetSprite("tile_" + imgIndex);
            }
        }
    }

    // Reset to default status
    public void Reset()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.one;
        tileImage.color = Color.white;

        // Same sprite rule as UpdateImage but keyed on OriginImageIndex, so a reset shows the
        // tile's starting picture.
        if (tile.OriginImageIndex >= 95 && tile.OriginImageIndex < 99)
        {
            tileImage.SetSprite("tile_98");
        }
        else
        {
            if (tile.IsMemorialTile)
            {
                FlipToMemorial();
            }
            else
            {
                tileImage.SetSprite("tile_" + tile.OriginImageIndex);
            }
        }

        // if tile is gold
        goldEffect.SetActive(tile.OriginImageIndex == 99);

        // Work on a copy so the shared imageDefaultPos stays unchanged across resets.
        Vector3 newImageDefaultPos = imageDefaultPos;
        tileImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        if (tile.Type == Tile.TileType.BABYBIRD)
        {
            // BABYBIRD tiles take no taps, and SetMaskState never masks them.
            GetComponent<BoxCollider>().enabled = false;

            // Larger scale gets a larger offset: 95 scales 3x and moves to (-1.3, -1.85), 96
            // scales 2.5x to (-1.2, -1.7), 97 scales 2x to (-1.1, -1.55), 98 stays 1x at (-1.0,
            // -1.25).
            if (tile.OriginImageIndex == 95)
            {
                tileImage.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);
                newImageDefaultPos.x -= 0.4f;
                newImageDefaultPos.y -= 0.6f;
            }
            else if (tile.OriginImageIndex == 96)
            {
                tileImage.transform.localScale = new Vector3(2.5f, 2.5f, 1.0f);
                newImageDefaultPos.x -= 0.3f;
                newImageDefaultPos.y -= 0.45f;
            }
            else if (tile.OriginImageIndex == 97)
            {
                tileImage.transform.localScale = new Vector3(2.0f, 2.0f, 1.0f);
                newImageDefaultPos.x -= 0.2f;
                newImageDefaultPos.y -= 0.3f;
            }
            else if (tile.OriginImageIndex == 98)
            {
                tileImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                newImageDefaultPos.x -= 0.1f;
            }
        }
        else
        {
            GetComponent<BoxCollider>().enabled = true;
            tileImage.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        // Set in every branch, so a reused pooled tile never keeps the offset of an earlier tile.
        tileImage.transform.localPosition = newImageDefaultPos;

        isSelected = false;
        isHintOn = false;

        // Runs last because StopHintAnim calls SetMaskState, which reads tile, and tile was set in
        // Init just before.
        StopSelectAnim();
        StopHintAnim();
    }

    // Select the tile
    public void Select()
    {
        isSelected = true;
        BMSoundHelper.Play("tile_select", false, 1f);
        PlaySelectAnim();
    }

    // Unselect the tile
    public void Unselect()
    {
        // A memorial tile turns back to its memorial face when deselected, unless already matched.
        if (tile.IsMemorialTile)
        {
            PlayFlipToMemorialTile();
        }

        isSelected = false;

        StopSelectAnim();

        // if hint is on, stop the effect
        if (isHintOn)
        {
            hintEffectRoot.SetActive(false);
            SetMaskState(false, Color.white);
            tileImage.color = Color.white;
        }
    }

    public void FlipToMemorial()
    {
        tileImage.SetSprite("tile_94");
    }

    // Select memorial
    public void SelectMemorialTile(System.Action callback = null)
    {
        if (!tile.IsMemorialTile) return;

        PlayFlipToNormalTile(callback);
    }

    // Play select animation
    private void PlaySelectAnim()
    {
        if (mask.gameObject.activeSelf)
        {
            SetMaskState(false, Color.white);
        }

        if (isHintOn)
        {
            // The hint's colour tween is stopped, or it would later paint over the select colour.
            HOTween.Kill("tileHint" + X.ToString() + "_" + Y.ToString() + "_" + Z.ToString());
            tileImage.color = Color.white;
            hintEffectRoot.SetActive(false);
        }

        // The select colour and effect wait until the flip to the normal face ends, so they never
        // show on the memorial face.
        if (tile.IsMemorialTile)
        {
            // PlayFlipToNormalTile also sets IsFlip, the colour and the effect after this
            // callback, so the callback repeats them.
            SelectMemorialTile(() =>
            {
                tile.IsFlip = true;
                tileImage.color = SELECT_COLOR;
                selectEffectRoot.SetActive(true);
            });
        }
        else
        {
            tileImage.color = SELECT_COLOR;
            selectEffectRoot.SetActive(true);
        }
    }

    // Stop select animation
    private void StopSelectAnim()
    {
        tileImage.color = Color.white;
        selectEffectRoot.SetActive(false);
    }

    // Play animation for not selectable tile
    public void PlayNotSelectable(float duration, float degree)
    {
        // Finishes any running transform tween first, so a shake never starts from a tilted or
        // half-moved pose.
        HOTween.Complete(transform);

        Sequence seq = new Sequence();
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0.0f, 0.0f, -degree)))));
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0.0f, 0.0f, degree)))));
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(new Vector3(0.0f, 0.0f, -degree * 0.5f)))));
        // Each of the four steps takes a quarter of duration and the last returns to zero
        // rotation, so the tile always ends upright; degree 10 swings -10, +10, -5, 0.
        seq.Append(HOTween.To(transform, duration * 0.25f, new TweenParms().Prop("localRotation", new PlugQuaternion(Vector3.zero))));
        seq.Play();
    }

    // Play hint animation
    public void PlayHintAnim()
    {
        isHintOn = true;

        // The hint look replaces the select look, and isSelected is left unchanged.
        StopSelectAnim();

        if (mask.gameObject.activeSelf)
        {
            SetMaskState(false, Color.white);
        }

        tileImage.color = HINT_START_COLOR;

        Sequence seq = new Sequence();
        // The ID joins X, Y and Z with separators, so each position has its own ID ("tileHint1_12_0"
        // and "tileHint11_2_0"); Kill by this ID stops this tile's sequence only.
        string tweenID = "tileHint" + X.ToString() + "_" + Y.ToString() + "_" + Z.ToString();
        seq.id = tweenID;
        seq.AppendCallback(() =>
        {
            hintEffectRoot.SetActive(true);
            hintEffect.Play();
        });
        // Plays the hint particle twice, then after half a particle duration fades from
        // HINT_START_COLOR to HINT_END_COLOR over the other half; with a 1s particle the whole
        // sequence runs 2s.
        seq.AppendInterval(hintEffect.duration);
        seq.AppendCallback(delegate 
        {
            hintEffect.Play();
        });
        seq.AppendInterval(hintEffect.duration * 0.5f);
        seq.Append(HOTween.To(tileImage, hintEffect.duration * 0.5f, new TweenParms().Prop("color", HINT_END_COLOR)));
        seq.Play();
    }

    // couroutine for hint animation
    private IEnumerator CoHintAnim()
    {
        string tweenID = "tileHint" + X.ToString() + "_" + Y.ToString() + "_" + Z.ToString();
        HOTween.Kill(tweenID);

        hintEffectRoot.SetActive(true);
        hintEffect.Play();
        yield return new WaitForSeconds(hintEffect.duration);
        hintEffect.Play();
        yield return new WaitForSeconds(hintEffect.duration * 0.5f);
    }

    // Stop hint animation
    public void StopHintAnim()
    {
        isHintOn = false;

        string tweenID = "tileHint" + X.ToString() + "_" + Y.ToString() + "_" + Z.ToString();
        HOTween.Kill(tweenID);

        tileImage.color = Color.white;
        SetMaskState(false, Color.white);
        hintEffectRoot.SetActive(false);
    }

    // Set the tile is matchable or not
    public void SetMatchable(bool isMatchable)
    {
        // Unmatchable tiles get a black mask at alpha 115 out of 255, about 45%.
        SetMaskState(!isMatchable, new Color32(0, 0, 0, 115));
    }

    // Switch match particle effect on/off
    public void SwitchMatchEffect(bool isOn)
    {
        if (isOn)
        {
            matchEffect.Play();
        }
        else
        {
            matchEffect.Stop();
        }
    }

    // Entering vertical move animation
    public void PlayEnterAnim()
    {
        HOTween.To(transform, START_ANIM_DURATION, new TweenParms().Prop("localPosition", originLocalPos).Ease(EaseType.EaseInCirc));
    }

    // Shuffle start animation
    public void PlayShuffleStartAnim() 
    {
        StopSelectAnim();

        Vector3 dest = originLocalPos;
        // Only Y changes, so all tiles rise to the same height and keep their X and Z.
        dest.y = SHUFFLE_DEST_Y;
        HOTween.To(transform, SHUFFLE_ANIM_DURATION, new TweenParms().Prop("localPosition", dest).Ease(EaseType.EaseInCirc));
    }

    // Move the tile to the dest
    public void PlaySpreadAnim(Vector3 dest)
    {
        // Completes the rise first, so the spread starts from its end position.
        HOTween.Complete(transform);
        HOTween.To(transform, SHUFFLE_ANIM_DURATION, new TweenParms().Prop("localPosition", dest).Ease(EaseType.EaseInCirc));
    }

    // Shuffle end animation
    public void PlayShuffleEndAnim()
    {
        HOTween.Complete(transform);
        HOTween.To(transform, SHUFFLE_ANIM_DURATION, new TweenParms().Prop("localPosition", originLocalPos).Ease(EaseType.EaseInCirc));
    }

    // Play animation for baby bird tiling
    public void PlayBabyBird(System.Action onComplete = null)
    {
        StartCoroutine(CoPlayBabyBird(onComplete));
    }

    // Memorial tile
    public void PlayFlipToMemorialTile()
    {
        // Matched tiles are not flipped, and IsFlip stays as it is.
        if (tile.State == Tile.TileState.MATCHED) return;

        Sequence seq = new Sequence(new SequenceParms().OnComplete(() =>
        {
            tile.IsFlip = false;
        }));

        // Scaling the image's parent to zero width then back to one makes a flip; the face changes
        // during the second half.
        seq.Append(HOTween.To(tileImage.transform.parent.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(0.0f, 1.0f, 1.0f)).Ease(EaseType.EaseInCirc)));
        seq.Append(HOTween.To(tileImage.transform.parent.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear).OnUpdate(() =>
            {
                // Runs on every frame of the second half; setting the same sprite again only keeps
                // the face fixed.
                FlipToMemorial();
            })));

        seq.Play();
    }

    public void PlayFlipToNormalTile(System.Action callback = null)
    {
        if (tile.State == Tile.TileState.MATCHED) return;

        Sequence seq = new Sequence(new SequenceParms().OnComplete(() =>
            {
                if (callback != null)
                {
                    callback();
                }
                // Runs after the caller's callback, so these values are what remain once the flip
                // ends.
                tile.IsFlip = true;
                tileImage.color = SELECT_COLOR;
                selectEffectRoot.SetActive(true);
            }));

        seq.Append(HOTween.To(tileImage.transform.parent.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(0.0f, 1.0f, 1.0f)).Ease(EaseType.EaseInCirc)));
        seq.Append(HOTween.To(tileImage.transform.parent.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.Linear).OnUpdate(() =>
            {
                // Uses ImageIndex, the current picture, not OriginImageIndex.
                tileImage.SetSprite("tile_" + tile.ImageIndex);
            })));

        seq.Play();
    }

    // Baby bird sequence
    private IEnumerator CoPlayBabyBird(System.Action onComplete = null)
    {
        // Waits 0.6s before the effect starts.
        yield return new WaitForSeconds(0.6f);

        // The tile image goes fully transparent while the effect plays; the tile returns to the
        // pool only once the effect ends.
        BabyBirdEffect effect = BMPool.GetItem("BabyBirdEffect", transform).GetComponent<BabyBirdEffect>();
        Color color = Color.white;
        color.a = 0.0f;
        tileImage.color = color;
        effect.Init(tile.OriginImageIndex);
        effect.Play(() =>
            {
                Matched();

                if (onComplete != null)
                {
                    onComplete();
                }
            });
    }

    // Play shrink animation for a remaining match
    public void PlayRemainMatch(System.Action onComplete = null)
    {
        // Ends any running move first so the shrink begins at the final place.
        HOTween.Complete(transform);

        TweenParms parms = new TweenParms();
        // Shrinks to zero in X and Y over 0.2s, then returns to the pool; Reset sets the scale
        // back to one.
        parms.Prop("localScale", new Vector3(0.0f, 0.0f, 1.0f));
        parms.OnComplete(() => 
            {
                Matched();

                if (onComplete != null)
                {
                    onComplete();
                }
            });
        HOTween.To(transform, 0.2f, parms);
    }

    // Disable collider
    public void DisableCollider()
    {
        GetComponent<BoxCollider>().enabled = false;
    }

    // Pool out on match
    public void Matched()
    {
        StopSelectAnim();

        if (onClickTile != null)
        {
            // Clears the tap handler so a tile reused from the pool never calls the previous
            // handler.
            onClickTile = null;
        }

        // Abandoning returns the object to BMPool; later use needs Init again.
        BMPool.Abandon(gameObject);
    }

    // Call the click callback
    public void OnClickTile(tk2dUIItem item)
    {
        if (onClickTile != null)
        {
            onClickTile(this);
        }
    }

    // Set the state of the mask image
    private void SetMaskState(bool isActive, Color color)
    {
        // BABYBIRD tiles never show a mask, whatever the caller asks.
        if (tile.Type == Tile.TileType.BABYBIRD)
        {
            isActive = false;
        }

        mask.gameObject.SetActive(isActive);
        mask.color = color;
    }
}
