using UnityEngine;

/// <summary>
/// The coin a raft carries in coin frenzy, collected like a resource. SetCoins picks which of the children "Coin", "Coin2"
/// and "Coin3" it shows and takes the balance entry of that name; "" picks none.
/// </summary>
public class CoinRaft : Obstacle
{
    private static readonly string[] COIN_NAMES = { "Coin", "Coin2", "Coin3" };

    private string m_CoinName = string.Empty;

    public void SetCoins(string coinName)
    {
        m_CoinName = coinName;
        if (coinName != string.Empty)
        {
            switchSubType(coinName, false, false);
        }
    }

    public void ShowCoin()
    {
        showOnly(m_CoinName);
    }

    public void HideCoin()
    {
        showOnly(null);
    }

    private void showOnly(string shown)
    {
        foreach (string coinName in COIN_NAMES)
        {
            Transform coin = transform.FindChild(coinName);
            if (coin != null)
            {
                Utils.SetVisible(coin.gameObject, coinName == shown);
            }
        }
    }
}
