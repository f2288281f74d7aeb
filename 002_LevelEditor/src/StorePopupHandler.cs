using UnityEngine;

/// <summary>
/// The store popup.
/// </summary>
public class StorePopupHandler : MonoBehaviour
{
}
