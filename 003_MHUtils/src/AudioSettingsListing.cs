/*
 * Inspector-configured data for one row of the audio settings panel: the channel it controls, its
 * preview clip and whether that clip loops, and the slider and toggle that edit it.
 */
namespace MHUtils
{
    using UnityEngine;

    public class AudioSettingsListing : MonoBehaviour
    {
        [SerializeField]
        private AudioChannelType channelType;

        [SerializeField]
        private AudioClip channelClip;

        [SerializeField]
        private bool loopClip;

        [SerializeField]
        private MH_Slider volumeSlider;

        [SerializeField]
        private MH_Toggle mutedToggle;

        public AudioChannelType ChannelType => this.channelType;
        public AudioClip ChannelClip => this.channelClip;

        public bool LoopClip => this.loopClip;

        public MH_Slider VolumeSlider => this.volumeSlider;

        public MH_Toggle MutedToggle => this.mutedToggle;
    }
}
