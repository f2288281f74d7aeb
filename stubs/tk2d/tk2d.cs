// Stand-in for 2D Toolkit (tk2d): sprites and text meshes keep what is set on them (sprite name,
// colour, scale, text) so the host can read the screen; nothing is drawn.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public string spriteName { get; private set; }
    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;

    public bool SetSprite(string spriteName)
    {
        this.spriteName = spriteName;
        return true;
    }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dFontData { }

public class tk2dSpriteCollectionData { }

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; } = "";
    public Color color { get; set; } = Color.white;
    public Vector3 scale { get; set; } = Vector3.one;
    public tk2dFontData font { get; set; }
}

/// <summary>A clickable item. The host clicks it with SimulateClick.</summary>
public class tk2dUIItem : MonoBehaviour
{
    public bool IsPressed { get; private set; }

    public event Action<tk2dUIItem> OnClickUIItem;

    public void SimulateClick()
    {
        if (OnClickUIItem != null) OnClickUIItem(this);
    }
}

public class tk2dUIToggleButton : MonoBehaviour
{
    public bool IsOn { get; set; }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
    public float ContentLength { get; set; }

    /// <summary>Where the content is scrolled to, from 0 (its start) to 1 (its end).</summary>
    public float Value { get; set; }
}

public class tk2dCameraSettings
{
    public enum OrthographicOrigin { BottomLeft, Center }

    public OrthographicOrigin orthographicOrigin = OrthographicOrigin.Center;
    public float orthographicSize = 1f;
}

/// <summary>The camera of a tk2d screen: a plain Camera beside it, a 720 x 1280 view.</summary>
public class tk2dCamera : MonoBehaviour
{
    readonly tk2dCameraSettings settings = new tk2dCameraSettings();

    public float ZoomFactor { get; set; } = 1f;

    public Camera ScreenCamera
    {
        get { return GetComponent<Camera>() ?? gameObject.AddComponent<Camera>(); }
    }

    public Rect ScreenExtents { get { return new Rect(-360, -640, 720, 1280); } }

    public tk2dCamera InheritConfig { get { return this; } }

    public tk2dCamera SettingsRoot { get { return this; } }

    public tk2dCameraSettings CameraSettings { get { return settings; } }
}
