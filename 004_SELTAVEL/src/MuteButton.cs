/*
 * Toggles all game audio with one button: each press flips isMuted, swaps the icon and sets the
 * master volume to 0 or 1.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class MuteButton : MonoBehaviour
    {
        [SerializeField]    private MH_Button   button          = null;
        [SerializeField]    private Image       iconImage       = null;

        [SerializeField]    private Sprite      unmutedSprite   = null;
        [SerializeField]    private Sprite      mutedSprite     = null;

                            private bool        isMuted         = false;

        private void Start()
        {
            button.onButtonPressed.AddListener(do_ToggleMuted);
            // Applies the starting state, so the game begins with volume 1 and the unmuted icon.
            do_SetMuted(isMuted);
        }

        private void do_ToggleMuted()
        {
            do_SetMuted(!isMuted);
        }

        private void do_SetMuted(bool isMuted)
        {
            this.isMuted    = isMuted;
            this.iconImage.sprite = isMuted ? mutedSprite : unmutedSprite;

            AudioManager.Do_SetVolume(AudioManager.Channel.Master, isMuted ? 0f : 1f);
        }
    }
}
