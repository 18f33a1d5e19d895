/*
 * Button that shrinks to 0.9 scale when pressed and, on release, pops to 1.05 before settling back
 * at 1. It scales itself when it has an Image and its parent otherwise, and does nothing while not
 * interactable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RoundButtonPressed : Button
{
    bool isPressed;

    public override void OnPointerDown (PointerEventData eventData)
    {
        base.OnPointerDown (eventData);
        if (interactable) {
            if (GetComponent<Image> () != null) {
                transform.DOScale (0.9f, 0.1f).SetEase (Ease.OutCubic);
            } else {
                transform.parent.DOScale (0.9f, 0.1f).SetEase (Ease.OutCubic);
            }
            isPressed = true;
        }
    }

    public override void OnPointerUp (PointerEventData eventData)
    {
        base.OnPointerUp (eventData);
        if (interactable) {
            // The pop plays only after a press this button recorded. The second tween is delayed
            // 0.1 s so that it starts as the first one ends.
            if (isPressed) {
                if (GetComponent<Image> () != null) {
                    transform.DOScale (1.05f, 0.1f).SetEase (Ease.InOutCubic);
                    transform.DOScale (1f, 0.1f).SetEase (Ease.InOutCubic).SetDelay (0.1f);
                } else {
                    transform.parent.DOScale (1.05f, 0.1f).SetEase (Ease.InOutCubic);
                    transform.parent.DOScale (1f, 0.1f).SetEase (Ease.InOutCubic).SetDelay (0.1f);
                }
            }
            isPressed = false;
        }
    }
}
