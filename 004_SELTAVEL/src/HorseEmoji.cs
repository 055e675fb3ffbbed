/*
 * Shows a short-lived emoji sprite above a horse, chosen from its happiness or by index. A show
 * stops any running animation, scales the sprite in, then hides it after three seconds. Every
 * frame it follows an anchor and turns toward the camera.
 */
using NaughtyAttributes;
using UnityEngine;

namespace SELTAVEL
{
    public class HorseEmoji : MonoBehaviour
    {
        /// <summary>
        /// Upper bounds, checked in order: happiness picks the first index whose bound is above it.
        /// For example, 0.6 is below 0.7 and picks index 4. The last bound of 1.1 also covers
        /// exactly 1.0.
        /// </summary>
        private static readonly float[] emojiRanges = 
        {
            .1f,
            .2f,
            .35f,
            .55f,
            .7f,
            .85f,
            1.1f
        };
        private static readonly Vector3 positionOffset = Vector3.zero;

        [SerializeField]
        private Instance_Horse      horse;
        [SerializeField]
        private Transform           positionAnchor;
        [SerializeField]
        private FaceTheCamera       faceTheCamera;
        [SerializeField]
        private SpriteRenderer      emojiRenderer;
        [SerializeField]
        private Sprite[]            emojiSprites;

        /// <summary>
        /// Holds whichever stage is running, first the scale-in and then the delayed hide, so a
        /// stop ends the current stage.
        /// </summary>
        private Coroutine coroutine = null;

        private const float showTime = 3f;

        [Button("Test", EButtonEnableMode.Always)]
        private void test_PlayRandomEmoji() 
        {
            Do_ShowEmoji(UnityEngine.Random.Range(0, emojiSprites.Length));
        }

        public void Do_ShowEmoji() 
        {
            Percentage happiness = horse.Get_HorseData().Get_Happiness();
            for (int i = 0; i < emojiRanges.Length; i++) 
                if (happiness.PercentageValue < emojiRanges[i])
                { 
                    Do_ShowEmoji(i); 
                    return; 
                }

            // Reached only when happiness is 1.1 or more; nothing is shown.
            Debug.LogError(happiness.PercentageValue);
        }
        public void Do_ShowEmoji(int emoji)
        {
            // Out-of-range indexes are logged and ignored, which also covers a bracket index
            // higher than the number of sprites.
            if (emoji < 0 || emoji >= emojiSprites.Length)
            {
                Debug.LogError(emoji);
                return;
            }

            // We start the Scale Spawn
            if (coroutine != null) StopCoroutine(coroutine);

            emojiRenderer.sprite            = emojiSprites[emoji];
            transform.localScale            = Vector3.one;
            // The object must be active before StartCoroutine, because Unity cannot start
            // coroutines on an inactive GameObject.
            gameObject.SetActive(true);
            coroutine                       = StartCoroutine(MHUtils.Coroutines.ScaleSpawn(transform, () =>
            {
                // When the scale-in ends, the field is pointed at the hide timer so a new show or
                // hide can cancel it.
                coroutine = StartCoroutine(MHUtils.Coroutines.InvokeAction(showTime, 
                    Do_HideEmoji
                ));
            }));
        }

        public void Do_HideEmoji() 
        {
            if (coroutine != null) StopCoroutine(coroutine);
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // Runs every frame, so the emoji tracks the moving anchor and keeps facing the camera.
            transform.position          = positionAnchor.position + positionOffset;
            faceTheCamera.Do_FaceCamera();
        }

    }
}
