using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using MHUtils;
using UnityEngine;

namespace Examples
{
    /// <summary>
    /// 003 audio channels: two live players (music and a sound), the AudioSettings screen's sliders and mute toggles
    /// change master and channel volume, the players follow, and a second start reads the saved values back.
    /// </summary>
    public static class AudioExample
    {
        public static int Run()
        {
            // A fresh data folder, so the example starts from no saved settings.
            string dataPath = Path.Combine(Path.GetTempPath(), "audio-example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("ENGINE_DATA_PATH", dataPath);
            PlayerPrefs.Do_Reload();

            AudioPlayer music = AudioPlayer.Get_AudioPlayer();
            music.Channel = AudioChannelType.Music;
            music.Do_PlayClip(AudioClip.Do_Create("theme", 2f), true);
            AudioPlayer sound = AudioPlayer.Get_AudioPlayer();
            sound.Channel = AudioChannelType.Sound;
            sound.Do_PlayClip(AudioClip.Do_Create("click", 0.5f), false);
            Console.WriteLine($"start: master {AudioManager.MasterVolume}, music player volume {music.Source.volume}, sound player volume {sound.Source.volume}");

            EngineLoop.Do_RunSeconds(1f);
            Console.WriteLine($"after 1 s: music playing {music.Source.isPlaying} at {music.Source.time:0.00} s (2 s loop), click playing {sound.Source.isPlaying} (0.5 s clip)");

            AudioSettingsListing soundListing, musicListing, masterListing;
            AudioSettings settings = do_BuildSettingsScreen(out masterListing, out soundListing, out musicListing);
            EngineLoop.Do_Frame();

            // The user drags the master slider to 0.5 and the music slider to 0.4, and unticks the sound toggle.
            do_Slide(masterListing.VolumeSlider, 0.5f);
            do_Slide(musicListing.VolumeSlider, 0.4f);
            soundListing.MutedToggle.Do_SetSelected(false);
            Console.WriteLine($"settings: master 0.5, music 0.4, sound muted -> music player volume {music.Source.volume:0.00}, sound player volume {sound.Source.volume:0.00}");
            // The muted channel's slider is locked: a press at an eighth of its rail leaves the saved volume as it was.
            do_Press(soundListing.VolumeSlider, 0.125f);
            EngineLoop.Do_Frame();
            Console.WriteLine($"press on the muted sound slider at 0.125: sound volume {AudioManager.Get_ChannelVolumeRaw(AudioChannelType.Sound):0.00}");

            // A second start: the game assembly is loaded afresh and reads what was saved to PlayerPrefs.
            PlayerPrefs.Do_Reload();
            Assembly game = new AssemblyLoadContext("second start").LoadFromAssemblyPath(typeof(AudioManager).Assembly.Location);
            Type manager = game.GetType("MHUtils.AudioManager");
            Type channelType = game.GetType("MHUtils.AudioChannelType");
            float master = (float)manager.GetProperty("MasterVolume").GetValue(null);
            float musicVolume = (float)manager.GetMethod("Get_ChannelVolumeRaw").Invoke(null, new[] { Enum.Parse(channelType, "Music") });
            bool soundMuted = (bool)manager.GetMethod("Get_ChannelMutedRaw").Invoke(null, new[] { Enum.Parse(channelType, "Sound") });
            float musicEffective = (float)manager.GetMethod("Get_ChannelVolume").Invoke(null, new[] { Enum.Parse(channelType, "Music") });
            Console.WriteLine($"second start reads: master {master}, music {musicVolume}, sound muted {soundMuted}, music plays at {musicEffective:0.00}");

            bool ok = Mathf.Approximately(music.Source.volume, 0.2f) && sound.Source.volume == 0f && AudioManager.Get_ChannelVolumeRaw(AudioChannelType.Sound) == 1f
                && Mathf.Approximately(master, 0.5f) && Mathf.Approximately(musicVolume, 0.4f) && soundMuted;
            Console.WriteLine(ok ? "audio example: OK" : "audio example: FAILED");
            Directory.Delete(dataPath, true);
            return ok ? 0 : 1;
        }

        /// <summary> Builds the settings screen as its prefab would: a master row and a row per channel. </summary>
        static AudioSettings do_BuildSettingsScreen(out AudioSettingsListing master, out AudioSettingsListing sound, out AudioSettingsListing music)
        {
            GameObject screen = new GameObject("AudioSettings", typeof(RectTransform));
            screen.SetActive(false);
            AudioSettings settings = screen.AddComponent<AudioSettings>();
            master = get_Field<AudioSettingsListing>(settings, "masterListing");
            sound = do_AddListing(screen, AudioChannelType.Sound);
            music = do_AddListing(screen, AudioChannelType.Music);
            set_Field(settings, "channelListings", new[] { sound, music });
            screen.SetActive(true);
            return settings;
        }

        static AudioSettingsListing do_AddListing(GameObject screen, AudioChannelType type)
        {
            GameObject row = new GameObject(type + "Listing", typeof(RectTransform));
            row.transform.SetParent(screen.transform, false);
            AudioSettingsListing listing = row.AddComponent<AudioSettingsListing>();
            set_Field(listing, "channelType", type);
            return listing;
        }

        /// <summary> What a drag does: the slider reports start, the values it passes, and the release. </summary>
        static void do_Slide(MH_Slider slider, float value)
        {
            slider.onStartedSliding.Invoke(value);
            EngineLoop.Do_Frames(4);
            slider.onSlideValue.Invoke(value);
            slider.Do_SetNormalizedValue(value);
            slider.onStoppedSliding.Invoke(value);
        }

        /// <summary> A press on the slider's rail at that fraction across it. </summary>
        static void do_Press(MH_Slider slider, float fraction)
        {
            Vector3[] corners = new Vector3[4];
            get_Field<RectTransform>(slider, "railRectT").GetWorldCorners(corners);
            UnityEngine.EventSystems.EventSystem.Do_Click(slider.gameObject, Vector3.Lerp(corners[0], corners[2], fraction));
        }

        // The inspector's part: serialized fields set as a prefab would hold them.
        static void set_Field(object target, string name, object value) => get_FieldInfo(target, name).SetValue(target, value);
        static T get_Field<T>(object target, string name) => (T)get_FieldInfo(target, name).GetValue(target);
        static FieldInfo get_FieldInfo(object target, string name)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f) return f;
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
