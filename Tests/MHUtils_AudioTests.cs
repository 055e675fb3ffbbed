/*
 * Drives the audio settings through AudioManager's static API and checks the volume that live
 * AudioPlayer sources end up with. A player's volume is the master volume times its channel
 * volume, and either mute sets it to zero. Settings persist through PlayerPrefs, so one test loads
 * the game assembly a second time to show that the saved values come back. Another builds the
 * AudioSettings screen by hand and drives its toggles and sliders. Because these settings are
 * static and saved, each test resets them first.
 */
using System;
using System.Reflection;
using System.Runtime.Loader;
using MHUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary> 003: audio channels, their saved settings, the live players and the settings screen. </summary>
    public class MHUtils_AudioTests : EngineTest
    {
        /// <summary>
        /// Takes a player from the pool, puts it on the Music channel at full volume and starts a 2
        /// second clip, so the channel settings decide its source volume.
        /// </summary>
        static AudioPlayer do_PlayMusic()
        {
            AudioPlayer player = AudioPlayer.Get_AudioPlayer();
            player.Channel = AudioChannelType.Music;
            player.Volume = 1f;
            player.Do_PlayClip(AudioClip.Do_Create("theme", 2f), true);
            return player;
        }

        /// <summary>
        /// Puts master and both channels back to unmuted at volume 1, since earlier tests leave
        /// saved, shared values behind.
        /// </summary>
        static void do_ResetSettings()
        {
            AudioManager.MasterMuted = false;
            AudioManager.MasterVolume = 1f;
            AudioManager.Do_SetMuted(AudioChannelType.Sound, false);
            AudioManager.Do_SetMuted(AudioChannelType.Music, false);
            AudioManager.Do_SetVolume(AudioChannelType.Sound, 1f);
            AudioManager.Do_SetVolume(AudioChannelType.Music, 1f);
        }

        [Fact]
        public void Volume_and_mute_are_saved_read_back_after_a_restart_and_applied_to_a_live_player()
        {
            do_ResetSettings();
            AudioPlayer music = do_PlayMusic();
            AudioManager.MasterVolume = 0.5f;
            AudioManager.Do_SetVolume(AudioChannelType.Music, 0.4f);
            AudioManager.Do_SetMuted(AudioChannelType.Sound, true);
            // Master 0.5 times Music 0.4 gives 0.2. The Sound mute does not touch a music player.
            Assert.Equal(0.2f, music.Source.volume, 4);

            AudioManager.MasterMuted = true;
            Assert.Equal(0f, music.Source.volume);
            AudioManager.MasterMuted = false;
            // Unmuting master restores the product, because the volumes themselves were kept while
            // muted.
            Assert.Equal(0.2f, music.Source.volume, 4);

            // A restart: PlayerPrefs forget memory and the game assembly is loaded afresh, so its statics start anew.
            PlayerPrefs.Do_Reload();
            // A new AssemblyLoadContext loads the same file as a separate assembly whose statics
            // have not been initialised. Its types differ from the ones this test compiled
            // against, so they are reached by name through reflection.
            Assembly game = new AssemblyLoadContext(null).LoadFromAssemblyPath(typeof(AudioManager).Assembly.Location);
            Type manager = game.GetType("MHUtils.AudioManager");
            Type channelType = game.GetType("MHUtils.AudioChannelType");
            // The enum values must come from the reloaded assembly; the test's own
            // AudioChannelType is a different type there.
            object musicChannel = Enum.Parse(channelType, "Music"), soundChannel = Enum.Parse(channelType, "Sound");
            Assert.Equal(0.5f, (float)manager.GetProperty("MasterVolume").GetValue(null), 4);
            Assert.False((bool)manager.GetProperty("MasterMuted").GetValue(null));
            Assert.Equal(0.4f, (float)manager.GetMethod("Get_ChannelVolumeRaw").Invoke(null, new[] { musicChannel }), 4);
            Assert.True((bool)manager.GetMethod("Get_ChannelMutedRaw").Invoke(null, new[] { soundChannel }));

            Type playerType = game.GetType("MHUtils.AudioPlayer");
            object player = playerType.GetMethod("Get_AudioPlayer").Invoke(null, null);
            playerType.GetProperty("Channel").SetValue(player, musicChannel);
            playerType.GetMethod("Do_PlayClip").Invoke(player, new object[] { AudioClip.Do_Create("theme", 2f), true });
            // A player in the reloaded assembly takes 0.5 × 0.4 = 0.2 from the values read back
            // from PlayerPrefs, with nothing set in this session.
            Assert.Equal(0.2f, ((AudioSource)playerType.GetProperty("Source").GetValue(player)).volume, 4);
        }

        [Fact]
        public void The_settings_screen_shows_the_saved_values_and_its_sliders_and_toggles_set_them()
        {
            do_ResetSettings();
            AudioManager.Do_SetMuted(AudioChannelType.Sound, true);
            AudioPlayer music = do_PlayMusic();

            GameObject screen = new GameObject("AudioSettings", typeof(RectTransform));
            // The screen stays inactive while its fields are filled, so the settings' Awake and
            // OnEnable see the listings injected below.
            screen.SetActive(false);
            AudioSettings settings = screen.AddComponent<AudioSettings>();
            AudioSettingsListing master = get_Field<AudioSettingsListing>(settings, "masterListing");
            AudioSettingsListing sound = do_AddListing(screen, AudioChannelType.Sound);
            AudioSettingsListing musicRow = do_AddListing(screen, AudioChannelType.Music);
            set_Field(settings, "channelListings", new[] { sound, musicRow });
            screen.SetActive(true);
            // Activating the screen and running a frame lets it read the saved values into its
            // toggles.
            EngineLoop.Do_Frame();

            // A selected toggle means the channel is audible. Master and Music are unmuted, while
            // Sound was muted above, so its toggle is not selected.
            Assert.True(master.MutedToggle.IsSelected);
            Assert.False(sound.MutedToggle.IsSelected);
            Assert.True(musicRow.MutedToggle.IsSelected);

            // The muted channel's slider is locked: a press on it changes nothing.
            UnityEngine.EventSystems.EventSystem.Do_Click(sound.VolumeSlider.gameObject);
            Assert.Equal(1f, AudioManager.Get_ChannelVolumeRaw(AudioChannelType.Sound));

            // Starting to slide plays a preview on the settings' own player. Releasing the slider
            // stops it and commits the value.
            musicRow.VolumeSlider.onStartedSliding.Invoke(0.3f);
            EngineLoop.Do_Frames(4);
            Assert.True(get_Field<AudioPlayer>(settings, "audioPlayer").Source.isPlaying);
            musicRow.VolumeSlider.onSlideValue.Invoke(0.3f);
            musicRow.VolumeSlider.onStoppedSliding.Invoke(0.3f);
            Assert.False(get_Field<AudioPlayer>(settings, "audioPlayer").Source.isPlaying);
            Assert.Equal(0.3f, AudioManager.Get_ChannelVolumeRaw(AudioChannelType.Music), 4);
            // Music is 0.3 under a master volume of 1, so the live player reads 0.3.
            Assert.Equal(0.3f, music.Source.volume, 4);

            // Deselecting the master toggle mutes master and silences the music. Deselecting does
            // not change the stored volumes.
            master.MutedToggle.Do_SetSelected(false);
            Assert.True(AudioManager.MasterMuted);
            Assert.Equal(0f, music.Source.volume);
            sound.MutedToggle.Do_SetSelected(true);
            // Selecting the Sound toggle unmutes that channel.
            Assert.False(AudioManager.Get_ChannelMutedRaw(AudioChannelType.Sound));
            master.MutedToggle.Do_SetSelected(true);
            Assert.Equal(0.3f, music.Source.volume, 4);
        }

        [Fact]
        public void A_player_is_reused_only_once_its_clip_has_ended()
        {
            do_ResetSettings();
            AudioPlayer first = AudioPlayer.Get_AudioPlayer();
            first.Do_PlayClip(AudioClip.Do_Create("click", 0.5f), false);
            // A player that is still playing is not handed out again, so a second request gets
            // another player.
            Assert.NotSame(first, AudioPlayer.Get_AudioPlayer());

            EngineLoop.Do_RunSeconds(0.25f);
            Assert.True(first.Source.isPlaying);
            Assert.Equal(0.25f, first.Source.time, 4);
            EngineLoop.Do_RunSeconds(0.5f);
            Assert.False(first.Source.isPlaying);
            // The clip is 0.5 seconds long, so after 0.75 seconds in total it has ended and the
            // same player comes back.
            Assert.Same(first, AudioPlayer.Get_AudioPlayer());
        }

        static AudioSettingsListing do_AddListing(GameObject screen, AudioChannelType type)
        {
            GameObject row = new GameObject(type + "Listing", typeof(RectTransform));
            row.transform.SetParent(screen.transform, false);
            AudioSettingsListing listing = row.AddComponent<AudioSettingsListing>();
            set_Field(listing, "channelType", type);
            return listing;
        }

        static void set_Field(object target, string name, object value) => get_FieldInfo(target, name).SetValue(target, value);
        static T get_Field<T>(object target, string name) => (T)get_FieldInfo(target, name).GetValue(target);
        /// <summary>
        /// Type.GetField does not return private fields declared on base classes, so the walk
        /// climbs BaseType until it finds the field. It throws when no type in the chain has it.
        /// </summary>
        static FieldInfo get_FieldInfo(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f) return f;
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
