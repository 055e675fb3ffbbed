// Stand-in for the engine's UI Toolkit (UnityEngine.UIElements): the VisualElement tree, Label, the inline style and
// event callbacks that the project's own elements use, and the Uxml attributes. Nothing renders: the style holds the
// values set, and SendEvent hands an event to the callbacks registered for its type, as the engine's dispatcher does.
// FontStyle and TextAnchor (namespace UnityEngine) are here as only the style's text settings use them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { UpperLeft, MiddleCenter = 4 }
}

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class UxmlElementAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)] public sealed class UxmlAttributeAttribute : Attribute { }

    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase
    {
        public VisualElement target { get; internal set; }
    }
    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new() { }
    public class ClickEvent : EventBase<ClickEvent> { }
    public class MouseOverEvent : EventBase<MouseOverEvent> { }
    public class MouseLeaveEvent : EventBase<MouseLeaveEvent> { }

    public struct StyleColor
    {
        public Color value;
        public StyleColor(Color v) { value = v; }
        public static implicit operator StyleColor(Color v) => new StyleColor(v);
    }
    public struct StyleLength
    {
        public float value;
        public StyleLength(float v) { value = v; }
        public static implicit operator StyleLength(float v) => new StyleLength(v);
    }
    public struct StyleFloat
    {
        public float value;
        public StyleFloat(float v) { value = v; }
        public static implicit operator StyleFloat(float v) => new StyleFloat(v);
    }
    public struct StyleEnum<T> where T : struct, IConvertible
    {
        public T value;
        public StyleEnum(T v) { value = v; }
        public static implicit operator StyleEnum<T>(T v) => new StyleEnum<T>(v);
    }

    /// <summary> The inline style of an element: the values set on it. </summary>
    public interface IStyle
    {
        StyleColor backgroundColor { get; set; }
        StyleColor borderTopColor { get; set; }
        StyleLength borderTopLeftRadius { get; set; }
        StyleLength borderTopRightRadius { get; set; }
        StyleFloat borderTopWidth { get; set; }
        StyleLength minHeight { get; set; }
        StyleLength minWidth { get; set; }
        StyleFloat flexGrow { get; set; }
        StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        StyleEnum<TextAnchor> unityTextAlign { get; set; }
    }

    class InlineStyle : IStyle
    {
        public StyleColor backgroundColor { get; set; }
        public StyleColor borderTopColor { get; set; }
        public StyleLength borderTopLeftRadius { get; set; }
        public StyleLength borderTopRightRadius { get; set; }
        public StyleFloat borderTopWidth { get; set; }
        public StyleLength minHeight { get; set; }
        public StyleLength minWidth { get; set; }
        public StyleFloat flexGrow { get; set; }
        public StyleEnum<FontStyle> unityFontStyleAndWeight { get; set; }
        public StyleEnum<TextAnchor> unityTextAlign { get; set; }
    }

    public class VisualElement
    {
        readonly List<VisualElement> children = new List<VisualElement>();
        readonly Dictionary<Type, List<Delegate>> callbacks = new Dictionary<Type, List<Delegate>>();

        public IStyle style { get; } = new InlineStyle();
        public VisualElement parent { get; private set; }
        public int childCount => children.Count;
        public VisualElement this[int index] => children[index];

        public void Add(VisualElement child)
        {
            child.parent?.children.Remove(child);
            children.Add(child);
            child.parent = this;
        }

        public void RegisterCallback<TEventType>(EventCallback<TEventType> callback) where TEventType : EventBase<TEventType>, new()
        {
            if (!callbacks.TryGetValue(typeof(TEventType), out List<Delegate> list)) callbacks[typeof(TEventType)] = list = new List<Delegate>();
            list.Add(callback);
        }

        /// <summary> Dispatches the event to this element's callbacks registered for its type. </summary>
        public void SendEvent(EventBase e)
        {
            e.target = this;
            if (callbacks.TryGetValue(e.GetType(), out List<Delegate> list))
                foreach (Delegate d in list.ToArray()) d.DynamicInvoke(e);
        }
    }

    public class Label : VisualElement
    {
        public string text { get; set; }
        public Label() : this(string.Empty) { }
        public Label(string text) { this.text = text; }
    }
}
