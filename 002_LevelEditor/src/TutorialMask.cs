/*
 * Holds a serialized sprite renderer reference for a tutorial mask object.
 */
using UnityEngine;

public class TutorialMask : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer spriteRenderer;
}
