using UnityEngine;

/// <summary>
/// Shown while the tiles are shuffled. UIController opens it and closes it once the new faces are
/// dealt; it has nothing to choose.
/// </summary>
public class ShufflingPopupHandler : MonoBehaviour, IPopupWnd {
	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
	}

	public void OnLeavePopup() {
	}
}
