/*
 * Write-only display that shows an integer coin count as text.
 */
using UnityEngine;

public class InfoCoint : MonoBehaviour
{
    public PsdLayerSpriteFont CoinText;

    public int Value
    {
        set
        {
            CoinText.text = value.ToString();
        }
    }
}
