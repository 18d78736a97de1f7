/*
 * Drives the tutorial character, speech box and dimmed background from one text property.
 * Non-empty text slides them in with a random character sprite. Empty or null text slides them out
 * and deactivates each one when its tween ends.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;
using UniRx;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TutorchikPanel : MonoBehaviour
{
    public List<Sprite> PacanchickImages;

    public Text Text;

    [Inject]
    public TutorialArrow TutorialArrow;

    public ReactiveProperty<string> TutorialText = new ReactiveProperty<string>();

    public Image Fon;

    public RectTransform TextBack;

    public RectTransform Character;

    public GameObject Hand;

    [PostInject]
    void PostInject()
    {
        TutorialText.Subscribe(s =>
        {
            if (string.IsNullOrEmpty(s))
            {
                // Killing drops the pending tweens and their OnComplete, so a half-done show or
                // hide can't deactivate or move objects afterwards.
                KillTweans();
                // Moving by its own width pushes the character offscreen; deactivation waits for
                // the tween so it stays visible.
                Character.DOAnchorPosX(Character.sizeDelta.x, 0.3f).OnComplete(() =>
                {
                    Character.gameObject.SetActive(false);
                });
             
                TextBack.DOAnchorPosY(-TextBack.sizeDelta.y, 0.3f).OnComplete(() =>
                {
                    TextBack.gameObject.SetActive(false);
                });
             
                Fon.DOFade(0, 0.3f).OnComplete(() =>
                {
                    Fon.gameObject.SetActive(false);
                });
               
            }
            else
            {
                // Objects are reactivated before tweening because an earlier hide may have left
                // them inactive.
                KillTweans();
                Character.GetComponent<Image>().sprite = PacanchickImages.RandomElement();
                Character.gameObject.SetActive(true);
                TextBack.gameObject.SetActive(true);
                Fon.gameObject.SetActive(true);
                Text.text = s;
                Character.DOAnchorPosX(0, 0.3f);
                TextBack.DOAnchorPosY(0, 0.3f);
                // The background fades only to half opacity.
                Fon.DOFade(0.5f, 0.3f);
            }
        });
    }

    private void KillTweans()
    {
        Character.DOKill();
        TextBack.DOKill();
        Fon.DOKill();
    }
}
