/*
 * Holds Inspector references for one coin shop row; index is the row position, with 0 for the ad
 * row.
 */
using UnityEngine;

using UnityEngine.UI;

public class CoinShopItem : MonoBehaviour
{
    // ======================================
    // ATTACHABLE
    // ======================================    
    public int index;
    public Text amount;
    public Button payButton;
    public Button adButton;
    public Text adButtonText;
    public Text cost;
    // ======================================
}
