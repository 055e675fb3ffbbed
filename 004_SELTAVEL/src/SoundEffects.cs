/*
 * Maps each sound effect type to a serialized clip and plays it through AudioManager on the SFX
 * channel without a position, so callers only name the type. The lookup also supplies volume,
 * always 1 here, and pitch, which is randomized for every type except Build.
 */
using MHUtils;
using System;
using UnityEngine;

namespace SELTAVEL
{
    public class SoundEffects : Singleton<SoundEffects>
    {
        public enum Type
        {
            Build,
            MouseClick,
            CutGrass,
            MoneyInc,
            MoneyExp
        }

        [SerializeField] private AudioClip sfxBuild;
        [SerializeField] private AudioClip sfxMouseClick;
        [SerializeField] private AudioClip sfxCutGrass;
        [SerializeField] private AudioClip sfxMoneyInc;
        [SerializeField] private AudioClip sfxMoneyExp;

        public void Do_PlaySFX(Type type)
        {
            if (!get_Clip(type, out var clip, out var volume, out var pitch))
                return;
            AudioManager.Do_Play(clip, AudioManager.Channel.SFX, volume, pitch);
        }

        /// <summary>
        /// Returns false only for a value outside the named cases, such as a cast integer; a clip
        /// field that was never assigned still returns true with a null clip.
        /// </summary>
        private bool get_Clip(Type type, out AudioClip clip, out float volume, out float pitch)
        {
            volume = 1f;
            pitch = 1f;
            switch (type)
            {
                case Type.Build:
                    clip = sfxBuild;
                    return true;
                case Type.MouseClick:
                    clip = sfxMouseClick;
                    // Unity's float Random.Range includes both ends, so pitch falls between 0.9
                    // and 1.1 and repeated sounds vary slightly.
                    pitch = UnityEngine.Random.Range(.9f, 1.1f);
                    return true;
                case Type.CutGrass:
                    clip = sfxCutGrass;
                    pitch = UnityEngine.Random.Range(.9f, 1.1f);
                    return true;
                case Type.MoneyInc:
                    clip = sfxMoneyInc;
                    pitch = UnityEngine.Random.Range(.9f, 1.1f);
                    return true;
                case Type.MoneyExp:
                    clip = sfxMoneyExp;
                    pitch = UnityEngine.Random.Range(.9f, 1.1f);
                    return true;
            }
            Debug.LogError(type);
            clip = null;
            return false;
        }
    }
}
