/*
 * Picks a sliced rounded-corner sprite for an Image from four per-corner flags.
 * RoundedCornersImage holds the flags and calls Do_FixSprite whenever they change through the
 * inspector, its button, or Do_SetSprite. The shared RoundedCorners_Info asset maps flag
 * combinations to sprites through a 2×2×2×2 table, which it builds from sprite names the first
 * time it is asked.
 */
using UnityEngine;
using UnityEngine.UI;
using NaughtyAttributes;

namespace MHUtils
{
    [RequireComponent(typeof(Image))]
    public class RoundedCornersImage : MonoBehaviour
    {
        /// <summary>
        /// Hidden from the inspector, so it must be assigned through serialized data; Do_FixSprite
        /// reads it without a null check.
        /// </summary>
        [HideInInspector, SerializeField] private RoundedCorners_Info info;

        [OnValueChanged("Do_FixSprite")]
        [SerializeField] private bool roundedTopLeft = true;
        [OnValueChanged("Do_FixSprite")]
        [SerializeField] private bool roundedTopRight = true;
        [OnValueChanged("Do_FixSprite")]
        [SerializeField] private bool roundedBottomLeft = true;
        [OnValueChanged("Do_FixSprite")]
        [SerializeField] private bool roundedBottomRight = true;


        public void Do_SetSprite(bool roundedTopLeft, bool roundedTopRight, bool roundedBottomLeft, bool roundedBottomRight)
        {
            this.roundedTopLeft = roundedTopLeft;
            this.roundedTopRight = roundedTopRight;
            this.roundedBottomLeft = roundedBottomLeft;
            this.roundedBottomRight = roundedBottomRight;
            Do_FixSprite();
        }

        [ContextMenu("Fix Sprite")]
        [Button("Fix Sprite")]
        public void Do_FixSprite()
        {
            Image image = GetComponent<Image>();

            image.sprite = info.Get_Sprite(roundedTopLeft, roundedTopRight, roundedBottomLeft, roundedBottomRight);
            // Sliced drawing keeps the corner radii fixed while the Image stretches.
            image.type = Image.Type.Sliced;
            image.fillCenter = true;
        }
    }

    public class RoundedCorners_Info : ScriptableObject
    {
        /// <summary>
        /// Neither field is serialized, so the table is rebuilt once per loaded instance, and later
        /// edits to spriteArray are not picked up.
        /// </summary>
        private bool hasSorted;
        private Sprite[,,,] sprites;

        [SerializeField] private Sprite[] spriteArray;
        [SerializeField] private int codeStartIndex;


        public Sprite Get_Sprite(bool roundedTopLeft, bool roundedTopRight, bool roundedBottomLeft, bool roundedBottomRight)
        {
            if (hasSorted == false)
            {
                hasSorted = true;

                sprites = new Sprite[2, 2, 2, 2];

                for (int ix = 0; ix < spriteArray.Length; ix++)
                {
                    // Reads four characters starting at codeStartIndex as the four indices. With
                    // codeStartIndex 7, a name such as "corner_1101" stores the sprite at
                    // [1,1,0,1]. A character other than 0 or 1 throws, and two names with the same
                    // code leave only the later sprite.
                    sprites[int.Parse(spriteArray[ix].name.Substring(codeStartIndex, 1)), int.Parse(spriteArray[ix].name.Substring(codeStartIndex + 1, 1)), int.Parse(spriteArray[ix].name.Substring(codeStartIndex + 2, 1)), int.Parse(spriteArray[ix].name.Substring(codeStartIndex + 3, 1))] = spriteArray[ix];
                }
            }

            // Indexes in top-left, top-right, bottom-right, bottom-left order. A combination with
            // no matching sprite returns null.
            return sprites[roundedTopLeft ? 1 : 0, roundedTopRight ? 1 : 0, roundedBottomRight ? 1 : 0, roundedBottomLeft ? 1 : 0];
        }
    }
}
