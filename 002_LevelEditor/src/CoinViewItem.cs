/*
 * Coin counter label that refreshes on CoinManager updates while enabled and opens the store popup
 * when tapped.
 */
using UnityEngine;

public class CoinViewItem : MonoBehaviour
{
    [SerializeField] private tk2dTextMesh coinCountText;

    private void OnEnable()
    {
        // Subscribes only once the wallet is valid; otherwise the label keeps its old text until
        // the next enable.
        if (PriveLio.Wallet.IsValid())
        {
            OnUpdateCoin();
            CoinManager.onUpdateCoin += OnUpdateCoin;
        }
    }

    private void OnDisable()
    {
        CoinManager.onUpdateCoin -= OnUpdateCoin;
    }

    void OnUpdateCoin()
    {
        coinCountText.text = string.Format("{0:d}", CoinManager.Amount());
    }

    void OnClickItem()
    {
        BMSoundHelper.Play("button_common");

        Scene.ShowPopup("StorePopup", null, null);
    }
}
