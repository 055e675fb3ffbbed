using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
    /// <summary>
    /// The radio in the player's house plays the game music; pressing it switches to the next
    /// track, after the last one back to the first.
    /// </summary>
    public class RadioInstance : MonoBehaviour, ITouchable
    {
        [SerializeField] private TouchableEvents[] touchableEvents;

        private void Start()
        {
            for (int i = 0; i < touchableEvents.Length; i++)
            {
                touchableEvents[i].Do_AddListeningForInterface(this);
            }
        }

        /// <summary>
        /// Plays the current track unless music already plays.
        /// </summary>
        public void Do_StartMusic()
        {
            MusicManager music = Singleton<MusicManager>.Instance;
            if (music.Get_IsPlaying()) return;
            music.Do_PlayClip(music.CurrentClip);
        }

        public void Input_OnStartTouch(Vector3 worldPosition) { }
        public void Input_OnHolding() { }
        public void Input_OnEndTouch() { }

        public void Input_OnPressed()
        {
            MusicManager music = Singleton<MusicManager>.Instance;
            if (music.ClipCount == 0) return;
            music.Do_PlayClip((music.CurrentClip + 1) % music.ClipCount);
        }
    }
}
