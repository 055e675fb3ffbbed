// Stand-in for the engine's UnityEngine.EventSystems: the pointer handler interfaces, BaseEventData and
// PointerEventData, RaycastResult, and EventSystem. Nothing reads a device, so the EventSystem's static Do_ methods
// are how a program or test sends pointer events to an object: only where the topmost raycast hit at the press point
// is the object (see Get_CanBeHit), where the event goes to the first object, from the target up through its parents,
// that handles it (as the engine's ExecuteEvents.ExecuteHierarchy does), and the mouse button state in Input follows,
// so that handlers reading Input see what they would in the engine.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

    public class BaseEventData
    {
        protected readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public bool used { get; private set; }
        public void Use() => used = true;
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public float clickTime { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float distance;
        public int depth;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
    }

    /// <summary> Base of the components that find what is under a screen point. </summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public bool sendNavigationEvents { get; set; } = true;

        protected virtual void OnEnable() { if (current == null) current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        /// <summary> Whether the mouse is over a raycast target, as Do_RaycastAll finds them on the screen. </summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            Do_RaycastAll(Input.mousePosition, hits);
            return hits.Count > 0;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster r in FindObjectsByType<BaseRaycaster>(FindObjectsSortMode.None)) r.Raycast(eventData, raycastResults);
        }

        // ---- driving the stand-in: pointer events sent to objects ----

        /// <summary>
        /// Raycasts the screen point through the screen's graphics, topmost first: the stand-in draws every active root
        /// (in the order they were made, a root canvas of a higher sortingOrder after) as one overlay canvas, each in its
        /// hierarchy order, so what comes later lies on top.
        /// </summary>
        public static void Do_RaycastAll(Vector2 screenPosition, List<RaycastResult> results)
        {
            results.Clear();
            IEnumerable<GameObject> roots = GameObject.all.Where(go => go != null && go.transform.parent == null && go.activeInHierarchy)
                .OrderBy(root => root.GetComponent<Canvas>()?.sortingOrder ?? 0);
            foreach (UI.Graphic g in roots.SelectMany(root => root.GetComponentsInChildren<UI.Graphic>()).Where(g => g.Raycast(screenPosition, null)).Reverse())
                results.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = screenPosition, depth = results.Count });
        }

        /// <summary> The topmost raycast target at the screen point, or null. </summary>
        public static GameObject Get_ObjectAt(Vector2 screenPosition)
        {
            List<RaycastResult> hits = new List<RaycastResult>();
            Do_RaycastAll(screenPosition, hits);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        /// <summary> The centre of the object's RectTransform on the screen, or its position for a plain Transform. </summary>
        public static Vector2 Get_ScreenCenter(GameObject target)
        {
            if (!(target.transform is RectTransform rt)) return target.transform.position;
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            return (corners[0] + corners[2]) * 0.5f;
        }

        static PointerEventData new_data(GameObject target, Vector2? position) => new PointerEventData(current)
        {
            position = position ?? Get_ScreenCenter(target), pressPosition = position ?? Get_ScreenCenter(target),
            pointerId = -1, button = PointerEventData.InputButton.Left, pointerPress = target, pointerEnter = target
        };

        /// <summary>
        /// Sends the handler's event to the first object from the target up its parents that has a handler of type T;
        /// returns that object or null.
        /// </summary>
        public static GameObject Do_Execute<T>(GameObject target, PointerEventData data, System.Action<T, PointerEventData> call) where T : IEventSystemHandler
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                bool found = false;
                foreach (T handler in t.gameObject.GetComponents<T>())
                    if (!(handler is Behaviour b) || b.isActiveAndEnabled) { call(handler, data); found = true; }
                if (found) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Whether a press at the screen point reaches the object: the topmost raycast hit there is the object's own
        /// graphic where it has one (a raycast target, under no CanvasGroup that blocks raycasts), else one below it; an
        /// object with no graphic at all is let through where nothing lies over it. Nothing lays out here, so siblings
        /// that a scene sets side by side share a spot: what lies over the object is a graphic stretched over its parent
        /// (anchors at the parent's corners: a blocker, a window), over all that its parent's area holds drawn before it
        /// (a stretched parent's area is its own parent's, and a root's the whole screen).
        /// </summary>
        public static bool Get_CanBeHit(GameObject target, Vector2 position)
        {
            UI.Graphic own = target.GetComponent<UI.Graphic>();
            List<RaycastResult> hits = new List<RaycastResult>();
            Do_RaycastAll(position, hits);
            foreach (RaycastResult hit in hits)
            {
                if (hit.gameObject.transform.IsChildOf(target.transform)) { if (own == null || hit.gameObject == target) return true; }
                else if (get_Covers(hit.gameObject.transform, target.transform)) return false;
            }
            return own == null && target.GetComponentsInChildren<UI.Graphic>().Length == 0;
        }

        static bool get_Covers(Transform over, Transform target)
        {
            Transform area = over;
            while (area is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == Vector2.one) area = area.parent;
            return area != over && (area == null || area.parent == null || target.IsChildOf(area));
        }

        /// <summary>
        /// Presses the left mouse button on the object (at its centre unless a position is given). A press that doesn't
        /// reach the object (see Get_CanBeHit) reaches nothing: the data's pointerPress is then null.
        /// </summary>
        public static PointerEventData Do_PointerDown(GameObject target, Vector2? position = null)
        {
            PointerEventData data = new_data(target, position);
            Input.Do_SetMouse(data.position);
            Input.Do_MouseDown(0);
            if (!Get_CanBeHit(target, data.position)) { data.pointerPress = data.pointerEnter = null; return data; }
            Do_Execute<IPointerEnterHandler>(target, data, (h, d) => h.OnPointerEnter(d));
            Do_Execute<IPointerDownHandler>(target, data, (h, d) => h.OnPointerDown(d));
            return data;
        }

        /// <summary> Moves the held pointer to a screen position (drag), sending OnDrag to the pressed object. </summary>
        public static void Do_PointerMove(GameObject target, PointerEventData data, Vector2 position)
        {
            data.delta = position - data.position;
            data.position = position;
            data.dragging = true;
            Input.Do_SetMouse(position);
            if (!ReferenceEquals(data.pointerPress, null)) Do_Execute<IDragHandler>(target, data, (h, d) => h.OnDrag(d));
        }

        /// <summary> Releases the left mouse button over the object: OnPointerUp, then OnPointerClick when released over it. </summary>
        public static void Do_PointerUp(GameObject target, PointerEventData data, bool overTarget = true)
        {
            Input.Do_MouseUp(0);
            if (ReferenceEquals(data.pointerPress, null)) return;
            Do_Execute<IPointerUpHandler>(target, data, (h, d) => h.OnPointerUp(d));
            if (overTarget)
            {
                data.clickCount = 1;
                Do_Execute<IPointerClickHandler>(target, data, (h, d) => h.OnPointerClick(d));
            }
            Do_Execute<IPointerExitHandler>(target, data, (h, d) => h.OnPointerExit(d));
        }

        /// <summary> A full click on the object: pointer down, then up and click over it; false when the press doesn't reach it. </summary>
        public static bool Do_Click(GameObject target, Vector2? position = null)
        {
            PointerEventData data = Do_PointerDown(target, position);
            bool hit = !ReferenceEquals(data.pointerPress, null);
            Do_PointerUp(target, data);
            return hit;
        }
    }
}
