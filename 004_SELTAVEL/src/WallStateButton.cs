/*
 * A button that cycles the wall state when pressed and shows the sprite for the current state,
 * indexed by the enum's value, so stateSprites must follow the enum order. Its visibility is
 * driven through showButtonTokens.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SELTAVEL {
public class WallStateButton : Singleton<WallStateButton> {
  [SerializeField] private MH_Button button;
  [SerializeField] private Image image;
  [SerializeField] private Sprite[] stateSprites;
  public ActionTokenKeeper showButtonTokens {get; private set;}

  protected override void Awake () {
    base.Awake ();
    WallState.onStateChange.AddListener (do_SetSprite);
    button.onButtonPressed.AddListener (on_ButtonPressed);
    showButtonTokens = new ActionTokenKeeper (on_ShowButton);
    // Starts hidden; the sprite is set afterwards so that it matches the state at load.
    this.gameObject.SetActive (false);
    do_SetSprite (WallState.state);
  }

  protected override void OnDestroy () {
    base.OnDestroy ();
    WallState.onStateChange.RemoveListener (do_SetSprite);
  }

  private void do_SetSprite (WallState.Value state) {
    int index = (int)state;
    image.sprite = stateSprites[index];
  }

  private void on_ShowButton (bool showButton) {
    gameObject.SetActive (showButton);
  }

  private void on_ButtonPressed () {
    WallState.Do_ToggleWallState ();
  }
}
}
