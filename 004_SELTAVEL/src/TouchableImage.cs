/*
 * Gives UI images press feedback: on touch start and end, each configured entry either tints its
 * Image or toggles a GameObject, depending on that entry's feedback type.
 */
using System;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace SELTAVEL
{
    public class TouchableImage : Touchable
    {
        [Header("")]
        [SerializeField] private ImageFeedback[] imageFeedback;

        protected virtual void Awake()
        {
            for (int i = 0; i < imageFeedback.Length; i++)
            {
                // Entries other than ActiveObject drop their pressedObject. AutoColor entries read
                // the current image color as the default and darken RGB by 10 percent for the
                // pressed color, while SpecificColor entries keep the colors set in the Inspector.
                // Example: (1, 0.5, 0.2, 1) becomes (0.9, 0.45, 0.18, 1), with alpha unchanged.
                if (imageFeedback[i].feedbackType != PressFeedback.ActiveObject)
                {
                    imageFeedback[i].pressedObject = null;
                    if (imageFeedback[i].feedbackType == PressFeedback.AutoColor)
                    {
                        imageFeedback[i].defaultColor = imageFeedback[i].image.color;
                        imageFeedback[i].pressedColor = imageFeedback[i].image.color * new Color(0.9f, 0.9f, 0.9f, 1);
                    }
                }
            }
        }

        public override void Input_OnStartTouch(Vector3 worldPosition)
        {
            SetPressFeedback(true);
        }

        public override void Input_OnEndTouch()
        {
            SetPressFeedback(false);
        }

        protected virtual void SetPressFeedback(bool isDown)
        {
            for (int i = 0; i < imageFeedback.Length; i++)
            {
                if (imageFeedback[i].feedbackType == PressFeedback.ActiveObject)
                {
                    imageFeedback[i].pressedObject?.SetActive(isDown);
                    continue;
                }
                imageFeedback[i].image.color = isDown ? imageFeedback[i].pressedColor : imageFeedback[i].defaultColor;
            }
        }
        
        
        /// <summary>
        /// One Inspector entry; the ShowIf attributes show the color fields only for SpecificColor
        /// and show pressedObject only for ActiveObject.
        /// </summary>
        [Serializable] private class ImageFeedback
        {
            public Image image;
            public PressFeedback feedbackType;
            [AllowNesting, ShowIf("Editor_SpecificColor")] public Color defaultColor;
            [AllowNesting, ShowIf("Editor_SpecificColor")] public Color pressedColor;
            [AllowNesting, ShowIf("Editor_ActiveObject")] public GameObject pressedObject;
            protected bool Editor_SpecificColor() => feedbackType == PressFeedback.SpecificColor;
            protected bool Editor_ActiveObject() => feedbackType == PressFeedback.ActiveObject;
        }
        
        private enum PressFeedback {AutoColor, SpecificColor, ActiveObject}
    }
}
