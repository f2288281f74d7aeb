/*
 * Writes the total earned star count from the data root into its text mesh each time the object is
 * enabled.
 */
using PriveLio;
using PriveLio.Context;

using UnityEngine;

public class StarViewItem : MonoBehaviour
{
    [SerializeField]
    tk2dTextMesh starCountText;

    void OnEnable()
    {
        OnUpdateStar();
    }

    void OnDisable()
    {
    }

    void OnUpdateStar()
    {
        starCountText.text = DataContainer<Data.Root>.Data.TotalEarnedStarCount.ToString();
    }
}
