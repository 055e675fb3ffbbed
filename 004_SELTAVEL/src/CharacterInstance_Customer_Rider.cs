/*
 * When pressed, opens the rider window for the stored customer and has the camera track the
 * model's transform, passing 0.8f.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
  public class CharacterInstance_Customer_Rider : CharacterInstance_Customer {
    #region OnPressedValues
    public override void On_Pressed() {
      Singleton<CameraControls>.Instance.Do_TrackTransform(CharacterModel.transform, 0.8f);
      Window_Customer_Rider window = Singleton<WindowManager>.Instance.Do_AddWindow<Window_Customer_Rider>(false);
      window.Do_SetWindow(customer);
    }
    #endregion
  }
}
