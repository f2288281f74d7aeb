/*
 * Shows the heart-count sprite and time text from HeartManager. It refreshes when enabled and on
 * each onHeartTimeElapsed tick, and subscribes only when the Wallet is valid.
 */
using UnityEngine;

public class HeartViewItem : MonoBehaviour
{
    [SerializeField]
    private tk2dBaseSprite heartCount;

    [SerializeField]
    private tk2dTextMesh heartTimeText;

    void OnEnable()
    {
        if (PriveLio.Wallet.IsValid())
        {
            OnHeartTimeElapsed();
            HeartManager.onHeartTimeElapsed += OnHeartTimeElapsed;
        }
    }

    void OnDisable()
    {
        // Removing a handler that was never added does nothing, so this is fine even when OnEnable
        // skipped subscribing.
        HeartManager.onHeartTimeElapsed -= OnHeartTimeElapsed;
    }

    private void OnHeartTimeElapsed()
	{
        if (HeartManager.IsUnlimitedOn())
        {
            heartCount.SetSprite("num_heart_unlimited");
        }
        else
        {
            heartCount.SetSprite("num_heart_" + HeartManager.GetHeartCount().ToString());
        }

        heartTimeText.text = HeartManager.GetRemainTimeString();
	}

    private void OnClickItem()
    {
        BMSoundHelper.Play("button_common");
        Scene.ShowPopup("HeartPopup", "Overlay");
    }
}
