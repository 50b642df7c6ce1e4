/*
 * Shows whether daub alert is active in the current bingo round, counting it as active if the
 * player used it this round or it started on, and pops in the matching icon.
 */
using Assets.Scripts;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DaubAlertIndicator : MonoBehaviour
{
  [SerializeField]
  RectTransform iconOnRect;
  [SerializeField]
  RectTransform iconOffRect;
  [SerializeField]
  Image iconOnImage;
  [SerializeField]
  Image iconOffImage;

  

  public void UpdateIcon()
  {
    var isPlayerUseDaubAlertOnRound = GameLogic.Instance.BingoIsland.ActiveBingoRound.IsPlayerUseDaubAlertOnRound;    
    var isDaubOnInitial = GameLogic.Instance.BingoIsland.ActiveBingoRound.InitIsDaubAlertOn;
    var isActivated = isPlayerUseDaubAlertOnRound || isDaubOnInitial;

    iconOnRect.gameObject.SetActive(isActivated);    
    iconOffRect.gameObject.SetActive(!isActivated);

    // Both icons are reset first, so the hidden one keeps full colour and scale; the shown one
    // then fades in from transparent while shrinking from 1.5 to 1 over 0.3 s.
    iconOnImage.color = iconOffImage.color = Color.white;
    iconOffRect.localScale = iconOnRect.localScale = Vector3.one;

    var startColor = new Color(1,1,1,0);
    var startScale = new Vector3(1.5f,1.5f,1.5f);
    if (isActivated)
    {
      iconOnImage.color = startColor;
      iconOnRect.localScale = startScale;
      iconOnRect.DOScale(1, 0.3f);
      iconOnImage.DOFade(1f, 0.3f);
    }
    else
    {
      iconOffImage.color = startColor;
      iconOffRect.localScale = startScale;
      iconOffRect.DOScale(1, 0.3f);
      iconOffImage.DOFade(1f, 0.3f);
    }
    
  }
  public void TurnOff()
  {
    iconOnRect.gameObject.SetActive(false);
    iconOffRect.gameObject.SetActive(false);
  }
}
