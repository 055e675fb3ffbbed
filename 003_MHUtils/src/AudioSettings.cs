/*
 * Drives an audio settings panel. On Awake it wires each listing's slider and toggle to
 * AudioManager and fills the controls from saved values. A toggle is selected when sound is on, so
 * its value is the inverse of the mute flag. While a slider is dragged, the assigned AudioPlayer
 * previews that listing's clip on its channel, and releasing the slider stops the preview; master
 * mute also locks every channel slider.
 */
namespace MHUtils
{

    using System.Collections;
    using UnityEngine;

    public class AudioSettings : MonoBehaviour
    {
        [SerializeField]
        private MH_Button resetButton;

        [SerializeField]
        private AudioSettingsListing masterListing;

        [SerializeField]
        private AudioSettingsListing[] channelListings;

        [SerializeField]
        private AudioPlayer audioPlayer;

        private Coroutine previewRoutine;

        private void Awake()
        {
            do_Subscribe();
            do_SetValues();
        }

        private void do_Subscribe()
        {
            masterListing.VolumeSlider.onStartedSliding.AddListener(on_StartSlidingMaster);
            masterListing.VolumeSlider.onStoppedSliding.AddListener(on_StoppedSliding);
            masterListing.VolumeSlider.onSlideValue.AddListener(on_VolumeChangedMaster);
            masterListing.MutedToggle.onToggled.AddListener(on_MutedChangedMaster);

            foreach (AudioSettingsListing channel in this.channelListings)
            {
                // The lambdas close over the foreach variable, which C# makes fresh for each
                // iteration, so each handler gets its own listing.
                channel.VolumeSlider.onStartedSliding.AddListener(f => on_StartSliding(channel, f));
                channel.VolumeSlider.onStoppedSliding.AddListener(on_StoppedSliding);
                channel.VolumeSlider.onSlideValue.AddListener(f => on_VolumeChanged(channel, f));
                channel.MutedToggle.onToggled.AddListener(b => on_MutedChanged(channel, b));
            }
        }

        private void do_SetValues()
        {
            // master
            masterListing.VolumeSlider.Do_SetNormalizedValue(AudioManager.MasterVolume);
            masterListing.VolumeSlider.Do_SetInputEnabled(!AudioManager.MasterMuted);
            masterListing.MutedToggle.Do_SetSelected(!AudioManager.MasterMuted, true, false);
            
            // channels
            foreach (AudioSettingsListing channel in this.channelListings)
            {
                channel.VolumeSlider.Do_SetNormalizedValue(AudioManager.Get_ChannelVolumeRaw(channel.ChannelType));
                // A channel slider is enabled only when neither master nor that channel is muted.
                channel.VolumeSlider.Do_SetInputEnabled(!AudioManager.MasterMuted && !AudioManager.Get_ChannelMutedRaw(channel.ChannelType));
                channel.MutedToggle.Do_SetSelected(!AudioManager.Get_ChannelMutedRaw(channel.ChannelType), true, false);
            }
        }

        private void do_PlayPreview(AudioSettingsListing listing)
        {
            // Stopping first ends any running preview loop and sound, so only one preview plays at
            // a time.
            do_StopPreview();
            // Setting the channel recomputes the player's volume for that channel before the clip
            // starts.
            this.audioPlayer.Channel = listing.ChannelType;
            this.previewRoutine = StartCoroutine(routine_playPreview());

            IEnumerator routine_playPreview()
            {
                // Listings without a clip preview nothing.
                if (listing.ChannelClip == null) { yield break; }

                if (listing.LoopClip)
                {
                    // A looping clip is started once and plays until it is stopped.
                    this.audioPlayer.Do_PlayClip(listing.ChannelClip, loop: true);
                    yield break;
                }

                float length = listing.ChannelClip.length;
                // Non-looping clips replay with a half-second gap, e.g. a 2 s clip restarts every
                // 2.5 s until the slider is released.
                WaitForSeconds wait = new WaitForSeconds(length + 0.5f);
                while (true)
                {
                    this.audioPlayer.Do_PlayClip(listing.ChannelClip, loop: false);
                    yield return wait;
                }
            }
        }

        private void do_StopPreview()
        {
            if (this.previewRoutine != null) StopCoroutine(previewRoutine);
            this.audioPlayer.Do_StopClip();
        }

        #region Events

        private void on_StoppedSliding(float volume)
        {
            do_StopPreview();
        }

        #region Master
        
        private void on_StartSlidingMaster(float volume)
        {
            do_PlayPreview(this.masterListing);
        }

        private void on_VolumeChangedMaster(float volume)
        {
            // Setting MasterVolume persists it and refreshes every AudioPlayer, so a running
            // preview changes loudness while the slider is dragged.
            AudioManager.MasterVolume = volume;
        }

        private void on_MutedChangedMaster(bool unmuted)
        {
            // Changing master mute re-enables or disables the master and channel sliders here.
            AudioManager.MasterMuted = !unmuted;
            masterListing.VolumeSlider.Do_SetInputEnabled(unmuted);
            foreach (AudioSettingsListing channel in this.channelListings)
            {
                channel.VolumeSlider.Do_SetInputEnabled(unmuted && !AudioManager.Get_ChannelMutedRaw(channel.ChannelType));
            }
        }

        #endregion

        #region Channels

        private void on_StartSliding(AudioSettingsListing channel, float volume)
        {
            do_PlayPreview(channel);
        }

        private void on_VolumeChanged(AudioSettingsListing channel, float volume)
        {
            AudioManager.Do_SetVolume(channel.ChannelType, volume);
        }

        /// <summary>
        /// unmuted is the toggle's selected state, and the stored mute flag is its inverse.
        /// </summary>
        private void on_MutedChanged(AudioSettingsListing channel, bool unmuted)
        {
            AudioChannelType channelType = channel.ChannelType;
            channel.VolumeSlider.Do_SetInputEnabled(unmuted && !AudioManager.MasterMuted);
            AudioManager.Do_SetMuted(channelType, !unmuted);
        }

        #endregion

        #endregion
    }
}
