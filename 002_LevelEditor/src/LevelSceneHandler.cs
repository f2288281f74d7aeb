using UnityEngine;

/// <summary>
/// The level list of a package.
/// </summary>
public class LevelSceneHandler : MonoBehaviour
{
}
