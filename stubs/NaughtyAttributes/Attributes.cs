// Stand-in for the NaughtyAttributes inspector package: the attributes and enums the project uses. They only shape
// the editor's inspector, so at run time they carry their arguments and do nothing.
using System;

namespace NaughtyAttributes
{
    public enum EButtonEnableMode { Always, Editor, Playmode }
    public enum EInfoBoxType { Normal, Warning, Error }
    public enum EConditionOperator { And, Or }

    public abstract class DrawerAttribute : Attribute { }
    public abstract class MetaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : DrawerAttribute
    {
        public string Text { get; }
        public EButtonEnableMode SelectedEnableMode { get; }
        public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always) { Text = text; SelectedEnableMode = enabledMode; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class BoxGroupAttribute : MetaAttribute
    {
        public string Name { get; }
        public BoxGroupAttribute(string name = "") { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class OnValueChangedAttribute : MetaAttribute
    {
        public string CallbackName { get; }
        public OnValueChangedAttribute(string callbackName) { CallbackName = callbackName; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class RequiredAttribute : MetaAttribute
    {
        public string Message { get; }
        public RequiredAttribute(string message = null) { Message = message; }
    }

    /// <summary>
    /// Only string conditions are taken here; NaughtyAttributes also lets ShowIf and HideIf compare
    /// an enum field with a given value, which this stub has no constructor for.
    /// </summary>
    public abstract class ShowIfAttributeBase : MetaAttribute
    {
        public string[] Conditions { get; }
        public EConditionOperator ConditionOperator { get; }
        public bool Inverted { get; protected set; }
        protected ShowIfAttributeBase(string condition) { Conditions = new[] { condition }; }
        protected ShowIfAttributeBase(EConditionOperator conditionOperator, params string[] conditions) { ConditionOperator = conditionOperator; Conditions = conditions; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : ShowIfAttributeBase
    {
        public ShowIfAttribute(string condition) : base(condition) { }
        public ShowIfAttribute(EConditionOperator conditionOperator, params string[] conditions) : base(conditionOperator, conditions) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class HideIfAttribute : ShowIfAttributeBase
    {
        public HideIfAttribute(string condition) : base(condition) { Inverted = true; }
        public HideIfAttribute(EConditionOperator conditionOperator, params string[] conditions) : base(conditionOperator, conditions) { Inverted = true; }
    }

    /// <summary>
    /// Takes a single condition only and has no ConditionOperator, unlike NaughtyAttributes, whose
    /// EnableIf and DisableIf also take an operator with several conditions, or an enum field name
    /// with a value.
    /// </summary>
    public abstract class EnableIfAttributeBase : MetaAttribute
    {
        public string[] Conditions { get; }
        public bool Inverted { get; protected set; }
        protected EnableIfAttributeBase(string condition) { Conditions = new[] { condition }; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class EnableIfAttribute : EnableIfAttributeBase { public EnableIfAttribute(string condition) : base(condition) { } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DisableIfAttribute : EnableIfAttributeBase { public DisableIfAttribute(string condition) : base(condition) { Inverted = true; } }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ShowNonSerializedFieldAttribute : DrawerAttribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AllowNestingAttribute : DrawerAttribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyAttribute : MetaAttribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class InfoBoxAttribute : MetaAttribute
    {
        public string Text { get; }
        public EInfoBoxType Type { get; }
        public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal) { Text = text; Type = type; }
    }
}
