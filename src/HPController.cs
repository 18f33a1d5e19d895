/*
 * Draws an HP bar with its number and a name label. The bar width tweens to frame width × hp /
 * max. SetupHP must run first: it stores max, collapses the bar to zero width and animates it to
 * full.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HPController : MonoBehaviour
{
    // ======================================
    // ATTACHABLE
    // ======================================    
    public Text hpNum;
    public Text nameLabel;
    public GameObject bar;
    // ======================================
    int max;

    void Start()
    {

    }

    public void SetupHP(int _max)
    {
        max = _max;
        var rectEnemyBar = bar.GetComponent<RectTransform>();
        rectEnemyBar.sizeDelta = new Vector2(0, this.GetComponent<RectTransform>().sizeDelta.y);
        UpdateHP(_max);
    }

    public void UpdateHP(int hp)
    {
        var frameWidth = this.GetComponent<RectTransform>().sizeDelta.x;
        var frameHeight = this.GetComponent<RectTransform>().sizeDelta.y;
        hpNum.text = hp.ToString();

        hpNum.gameObject.GetComponent<AdjustRectWithText>().CheckBound(false);

        RectTransform rectEnemy = bar.GetComponent<RectTransform>();
        // frameWidth is a float, so the width is computed in floating point; a 200-wide frame with
        // hp 30 and max 120 tweens to 50 over two sixteenth-beat lengths.
        DOTween.To( () => rectEnemy.sizeDelta, size => rectEnemy.sizeDelta = size, new Vector2(frameWidth * hp / max, frameHeight), GameManager.TimePer16Beat*2).SetEase(Ease.OutCubic);
    }

    public void SetupName(string name)
    {
        nameLabel.text = name;

    }
}
