/*
 * Shows a texture inside a frame and lets the user pan it with one or more pointers and zoom it
 * with a two-finger pinch or the mouse wheel. Do_SetTexture fits the image inside the frame minus
 * padding and centres it. Update then runs the input checks each frame, but only once any reset
 * animation has run out and input is enabled: scroll wheel, released pointers, new pointers, then
 * drag and pinch. Drag and pinch are measured against a touch-down snapshot that is re-recorded
 * whenever the set of held pointers changes. When every pointer lifts or input is disabled, a
 * reset animation brings the scale back to at least 1 and clamps the image so it stays near the
 * frame edges. InputID wraps a finger id or the mouse and reads the legacy Input API.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

namespace MHUtils
{
    public class ImageViewer : MonoBehaviour
    {
        #region constants
        /// <summary>
        /// Bounds applied to every scale in do_SetScale. The wheel steps through the range in
        /// zoomSteps notches, so each notch is (5 - 0.5) / 10 = 0.45.
        /// </summary>
        protected const float minScale = 0.5f;
        protected const float maxScale = 5f;
        protected const int zoomSteps = 10;

        /// <summary>
        /// Frame-space gap kept on each side when fitting the image. It is also the most empty
        /// margin allowed beside an image larger than the frame.
        /// </summary>
        protected const float edgePadding = 64f;
        /// <summary>
        /// Screen pixels the pointer centroid must move before a drag starts. It is also the change
        /// in two-pointer distance needed before a pinch zoom applies.
        /// </summary>
        protected const float inputDeadZone = 25f;
        #endregion

        #region serialized
        [SerializeField] protected RectTransform frameRectT;
        [SerializeField] protected RectTransform imageRectT;
        [SerializeField] protected RawImage rawImage;
        #endregion

        #region state
        public bool isInputEnabled { get; protected set; }

        /// <summary>
        /// Pointers that were pressed inside the frame and are still held. The first two entries
        /// give the pinch distance.
        /// </summary>
        protected List<InputID> currentInput = new List<InputID>();
        /// <summary>
        /// Touch-down snapshot: centroid, image position, pinch distance and scale. Drag and zoom
        /// are computed relative to these values.
        /// </summary>
        protected Vector2 touchDownInputPosition;
        protected Vector2 touchDownImagePosition;
        protected float touchDownDistance;
        protected float touchDownScale;
        protected bool isDragging;
        /// <summary>
        /// Set to the reset animation length. While it counts down, Update skips all input
        /// handling.
        /// </summary>
        protected float resetTimer;

        /// <summary>
        /// Zoom factor on top of the fitted size; 1 means the image exactly fits the padded frame.
        /// </summary>
        protected float scale;
        protected Vector2 frameSize;
        /// <summary>
        /// Texture size times the fit factor, so it is the unzoomed size in frame units. The zoomed
        /// size is imageSize * scale.
        /// </summary>
        protected Vector2 imageSize;

        /// <summary>
        /// Handle of the position reset coroutine only. The scale lerp started alongside it is not
        /// stored here.
        /// </summary>
        protected Coroutine animation;
        #endregion

        /// <summary>
        /// A null texture hides the image and disables input, which also plays the reset animation.
        /// Otherwise the fit factor is the smaller ratio of padded frame to texture. Example: a
        /// 1000x800 frame and a 2000x1000 texture give min(872/2000, 672/1000) = 0.436, so the
        /// image is 872x436. The frame size is cached here and reused until the next call.
        /// </summary>
        public virtual void Do_SetTexture(Texture2D texture)
        {
            rawImage.texture = texture;

            if (texture == null)
            {
                rawImage.gameObject.SetActive(false);
                Do_SetInputEnabled(false);

                return;
            }

            rawImage.gameObject.SetActive(true);

            frameSize = frameRectT.rect.size;
            imageSize = new Vector2(texture.width, texture.height);

            float fitScale = Mathf.Min((frameSize.x - (edgePadding * 2f)) / imageSize.x, (frameSize.y - (edgePadding * 2f)) / imageSize.y);
            imageSize *= fitScale;

            rawImage.texture = texture;
            scale = 1f;
            imageRectT.localScale = new Vector3(scale, scale, 1f);
            // Zero anchors make anchoredPosition measure from the frame's bottom-left corner.
            // get_ResetPosition and do_SetScale rely on this frame space.
            imageRectT.anchorMin = Vector2.zero;
            imageRectT.anchorMax = Vector2.zero;
            imageRectT.sizeDelta = imageSize;
            // The pivot is reset to the centre because zooming moves it to the zoom point.
            imageRectT.pivot = new Vector2(0.5f, 0.5f);
            imageRectT.anchoredPosition = frameSize * 0.5f;
        }

        /// <summary>
        /// Acts only on a change of state. Enabling just sets the flag, while disabling drops every
        /// held pointer and animates back to a valid view.
        /// </summary>
        public virtual void Do_SetInputEnabled(bool enabled)
        {
            if (isInputEnabled == enabled)
                return;

            isInputEnabled = enabled;

            if (enabled)
                return;

            currentInput.Clear();
            do_PlayResetAnimation();
        }

        /// <summary>
        /// Average screen position of all held pointers, so a multi-finger drag follows their
        /// centroid.
        /// </summary>
        protected Vector2 get_InputPosition()
        {
            Vector2 totalPosition = Vector2.zero;

            foreach (InputID inputID in currentInput)
                totalPosition += inputID.Get_ScreenPosition();

            return totalPosition / currentInput.Count;
        }

        /// <summary>
        /// Returns 0 with fewer than two pointers. Otherwise it is the distance between the first
        /// two in the list.
        /// </summary>
        protected float get_InputDistance()
        {
            if (currentInput.Count < 2)
                return 0;

            return Vector2.Distance(currentInput[0].Get_ScreenPosition(), currentInput[1].Get_ScreenPosition());
        }

        /// <summary>
        /// The local point is relative to the pivot. Adding pivot * imageSize makes it an offset
        /// from the image's bottom-left corner, and dividing by imageSize maps the image onto 0..1.
        /// Local space ignores the rect's own localScale, so the unzoomed size is the right
        /// divisor.
        /// </summary>
        protected bool get_NormalizedPositionInImage(Vector2 screenPosition, out Vector2 normalizedImagePosition)
        {
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(imageRectT, screenPosition, null, out normalizedImagePosition))
                return false;

            normalizedImagePosition += imageRectT.pivot * imageSize;
            normalizedImagePosition /= imageSize;
            return true;
        }

        /// <summary>
        /// Works per axis. If the zoomed image fits inside the padded frame, its centre is placed
        /// at the frame centre: with pivot 0.2, size 800 and frame 1000, x = 500 - 800 * (0.5 -
        /// 0.2) = 260. If it is larger, x is clamped so that the left edge stays at most
        /// edgePadding from the frame's left side and the right edge at least frameSize -
        /// edgePadding. With frame 1000, size 1500 and pivot 0.5, the range is 186..814.
        /// </summary>
        protected Vector2 get_ResetPosition()
        {
            Vector2 anchoredPosition = imageRectT.anchoredPosition;
            Vector2 imageSize = this.imageSize * scale;
            Vector2 pivot = imageRectT.pivot;

            if (imageSize.x <= frameSize.x - (edgePadding * 2f))
            {
                anchoredPosition.x = (frameSize.x * 0.5f) - (imageSize.x * (0.5f - pivot.x));
            }
            else
            {
                anchoredPosition.x = Mathf.Clamp(anchoredPosition.x,
                    frameSize.x - (imageSize.x * (1f - pivot.x)) - edgePadding,
                    (imageSize.x * pivot.x) + edgePadding);
            }

            if (imageSize.y <= frameSize.y - (edgePadding * 2f))
            {
                anchoredPosition.y = (frameSize.y * 0.5f) - (imageSize.y * (0.5f - pivot.y));
            }
            else
            {
                anchoredPosition.y = Mathf.Clamp(anchoredPosition.y,
                    frameSize.y - (imageSize.y * (1f - pivot.y)) - edgePadding,
                    (imageSize.y * pivot.y) + edgePadding);
            }

            return anchoredPosition;
        }

        protected void do_StopAnimation()
        {
            if (animation != null)
                StopCoroutine(animation);
        }

        /// <summary>
        /// Scales below 1 snap back to 1, while larger zooms are kept. scale is set before
        /// get_ResetPosition so the target position matches the final size. resetTimer makes Update
        /// ignore input for the 0.2 s the lerps take.
        /// </summary>
        protected virtual void do_PlayResetAnimation()
        {
            do_StopAnimation();

            resetTimer = 0.2f;

            bool resetScale = scale < 1f;
            if (resetScale)
                scale = 1f;

            animation = StartCoroutine(Coroutines.AnchoredPositionLerp(imageRectT, get_ResetPosition(), resetTimer, EaseType.EaseInOut, CalculateType.Cubic, null));

            if (!resetScale)
                return;

            StartCoroutine(Coroutines.LocalScaleLerp(imageRectT, Vector3.one, resetTimer, EaseType.EaseInOut, CalculateType.Cubic, null));
        }

        /// <summary>
        /// Zooms about a screen point. The pivot moves onto that point so scaling grows around it,
        /// and because moving the pivot shifts the image, the anchored position is then set to the
        /// point's own frame position to keep it under the pointer. Example: pivot 0.5, size
        /// 800x400 and local point (100, -50) give pivot (500/800, 150/400) = (0.625, 0.375).
        /// </summary>
        protected virtual void do_SetScale(float scale, Vector2 fromPosition)
        {
            scale = Mathf.Clamp(scale, minScale, maxScale);
            this.scale = scale;

            Vector2 fromPositionImageSpace;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(imageRectT, fromPosition, null, out fromPositionImageSpace);

            imageRectT.pivot = (fromPositionImageSpace + (imageRectT.pivot * imageSize)) / imageSize;
            imageRectT.localScale = new Vector3(scale, scale, 1f);

            Vector2 fromPositionFrameSpace;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(frameRectT, fromPosition, null, out fromPositionFrameSpace);
            // Converts from frame-pivot-relative to bottom-left-relative coordinates, matching the
            // zero anchors.
            fromPositionFrameSpace += frameSize * frameRectT.pivot;

            do_SetPosition(fromPositionFrameSpace);

            // Re-bases the drag snapshot so a following drag continues from the zoomed view.
            // touchDownScale and touchDownDistance are left unchanged, so a pinch stays relative
            // to where it began.
            touchDownInputPosition = fromPosition;
            touchDownImagePosition = imageRectT.anchoredPosition;
        }
        
        protected virtual void do_SetPosition(Vector2 position)
        {
            imageRectT.anchoredPosition = position;
        }
        
        protected void do_RecordTouchDown()
        {
            touchDownInputPosition = get_InputPosition();
            touchDownImagePosition = imageRectT.anchoredPosition;
            touchDownDistance = get_InputDistance();
            touchDownScale = scale;
        }

        /// <summary>
        /// Removes pointers that are no longer down; the i-- keeps the index on the element shifted
        /// into the freed slot. If none remain, dragging ends and the reset animation plays. After
        /// any loss the snapshot is retaken so the remaining pointers don't make the image jump.
        /// Returns whether anything was removed.
        /// </summary>
        protected bool do_CheckInputLost()
        {
            get_InputPosition();

            bool lostInput = false;
            for (int i = 0; i < currentInput.Count; i++)
            {
                if (currentInput[i].Get_IsDown())
                    continue;

                currentInput.RemoveAt(i);
                lostInput = true;
                i--;
            }

            if (!lostInput)
                return false;

            if (currentInput.Count == 0)
            {
                isDragging = false;
                do_PlayResetAnimation();
            }

            touchDownInputPosition = get_InputPosition();
            touchDownImagePosition = imageRectT.anchoredPosition;
            touchDownDistance = get_InputDistance();
            touchDownScale = scale;

            return true;
        }

        /// <summary>
        /// Touches are checked first, and the mouse only if no touch was added. The ||
        /// short-circuits, so at most one new touch is added per frame and the rest are picked up
        /// on later frames. Any gain stops the position animation and retakes the snapshot.
        /// </summary>
        protected bool do_CheckInputGained()
        {
            bool gainedInput = false;

            foreach (Touch touch in Input.touches)
                gainedInput = gainedInput || do_CheckInputGained(new InputID(touch.fingerId));

            if (!gainedInput)
                gainedInput = do_CheckInputGained(InputID.MouseButton);

            if (gainedInput)
            {
                do_StopAnimation();
                do_RecordTouchDown();
            }

            return gainedInput;
        }

        /// <summary>
        /// A pointer is added only if it is down, not already tracked and over the frame. The frame
        /// test passes a null camera, as for a screen-space overlay canvas.
        /// </summary>
        protected bool do_CheckInputGained(InputID inputID)
        {
            if (!inputID.Get_IsDown())
                return false;

            foreach (InputID checkID in currentInput)
            {
                if (checkID == inputID)
                    return false;
            }

            if (!RectTransformUtility.RectangleContainsScreenPoint(frameRectT, inputID.Get_ScreenPosition()))
                return false;

            currentInput.Add(inputID);
            return true;
        }

        /// <summary>
        /// Dragging latches once the centroid has moved inputDeadZone from the snapshot, and stays
        /// on until every pointer lifts. Example: touch-down (300,300) with the image at (500,400),
        /// now (340,330); the move is 50 px, so the image goes to (540,430).
        /// </summary>
        protected void do_CheckDrag()
        {
            if (currentInput.Count == 0)
                return;

            Vector2 drag = get_InputPosition();

            if (!isDragging)
            {
                if (Vector2.Distance(drag, touchDownInputPosition) < inputDeadZone)
                    return;

                isDragging = true;
            }

            Vector2 position = touchDownImagePosition + drag - touchDownInputPosition;

            do_SetPosition(position);
        }
        
        /// <summary>
        /// Needs a held pointer, such as the mouse pressed inside the frame. Each notch changes
        /// scale by 0.45 in the wheel's direction, zooming about the mouse position.
        /// </summary>
        protected void do_CheckScrollWheel()
        {
            if (Input.mouseScrollDelta.y == 0)
                return;

            if (currentInput.Count == 0)
                return;

            float dir = Mathf.Sign(Input.mouseScrollDelta.y);

            float range = maxScale - minScale;
            float sizePerStep = range / zoomSteps;
            float newScale = scale + (sizePerStep * dir);

            do_SetScale(newScale, Input.mousePosition);

            if (currentInput.Count == 0)
                do_PlayResetAnimation();
        }

        /// <summary>
        /// A pinch applies once the two-pointer distance differs from the snapshot by
        /// inputDeadZone. The new scale is touchDownScale * current / start distance: from 200 to
        /// 300 px at scale 1.2 it gives 1.8, zooming about the centroid.
        /// </summary>
        protected void do_CheckZoom()
        {
            if (currentInput.Count < 2)
                return;

            float currentDistance = get_InputDistance();
            float distanceDelta = Mathf.Abs(touchDownDistance - currentDistance);

            if (distanceDelta < inputDeadZone)
                return;

            float scaleMultiplier = currentDistance / touchDownDistance;
            float newScale = scaleMultiplier * touchDownScale;

            do_SetScale(newScale, get_InputPosition());
        }

        /// <summary>
        /// Order matters. The wheel runs against last frame's pointers, losses are handled before
        /// gains so the snapshot reflects the final set, and zoom runs after drag, re-basing the
        /// drag snapshot when it applies.
        /// </summary>
        protected virtual void Update()
        {
            if (resetTimer > 0f)
            {
                resetTimer -= Time.deltaTime;
                return;
            }

            if (!isInputEnabled)
                return;

            do_CheckScrollWheel();

            do_CheckInputLost();
            do_CheckInputGained();

            do_CheckDrag();
            do_CheckZoom();
        }
    }

    /// <summary>
    /// Wraps a finger id. The mouse is -1 and Null is -2; other values are matched against
    /// Touch.fingerId.
    /// </summary>
    public struct InputID : System.IEquatable<InputID>
    {
        #region constants
        private const int mouseButtonID = -1;
        private const int nullID = -2;
        #endregion

        #region state
        private int inputID;

        public InputID(int touchID)
        {
            inputID = touchID;
        }
        #endregion

        #region builder
        public static InputID Null => new InputID(nullID);
        public static InputID MouseButton => new InputID(mouseButtonID);
        #endregion

        #region overrides
        /// <summary>
        /// A Null value compares unequal to everything, another Null included. The == and !=
        /// operators go through this method.
        /// </summary>
        public bool Equals(InputID other)
        {
            if (inputID == nullID)
                return false;

            return inputID == other.inputID;
        }

        public override bool Equals(object obj)
        {
            if (obj is InputID otherUID)
                return Equals(otherUID);

            return false;
        }

        public override int GetHashCode()
        {
            return inputID.GetHashCode();
        }

        public static bool operator ==(InputID left, InputID right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(InputID left, InputID right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            switch (inputID)
            {
                case nullID:
                    return "Touch: NULL";
                case mouseButtonID:
                    return "Touch: Mouse";
                default:
                    return $"Touch: {inputID}";
            }
        }
        #endregion

        #region utility
        /// <summary>
        /// The mouse gives Input.mousePosition, and a touch gives the position of the touch with
        /// the same finger id. Null, or a finger no longer present, gives Vector2.zero.
        /// </summary>
        public Vector2 Get_ScreenPosition()
        {
            if (inputID == nullID)
                return Vector2.zero;

            if (inputID == mouseButtonID)
                return Input.mousePosition;

            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == inputID)
                    return touch.position;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// The mouse means the left button is held. A touch counts as down while any entry with its
        /// finger id is in Input.touches, whatever its phase.
        /// </summary>
        public bool Get_IsDown()
        {
            if (inputID == nullID)
                return false;

            if (inputID == mouseButtonID)
                return Input.GetMouseButton(0);

            foreach (Touch touch in Input.touches)
            {
                if (touch.fingerId == inputID)
                    return true;
            }

            return false;
        }
        #endregion
    }
}
