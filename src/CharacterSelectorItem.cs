/*
 * Holds Inspector references for one character tile, which CharacterSelectController fills per
 * entry and reads back through id.
 */
using UnityEngine;

using UnityEngine.UI;

public class CharacterSelectorItem : MonoBehaviour
{
    // ======================================
    // ATTACHABLE
    // ======================================    
    public Image thumbnail;
    public Text label;
    public GameObject selectedBorder;
    public string id;
    public Button button;
    // ======================================
}
