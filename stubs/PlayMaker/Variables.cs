// Stand-in for PlayMaker's FSM variable wrappers and action attributes (HutongGames.PlayMaker); in a scene file a wrapper is {"value": ...}.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name;
        protected NamedVariable() { }
        protected NamedVariable(string name) { Name = name; }
        internal NamedVariable Copy() { return (NamedVariable)MemberwiseClone(); }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject value;
        public GameObject Value { get { return value; } set { this.value = value; } }
        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }
    }

    public class FsmString : NamedVariable
    {
        public string value = "";
        public string Value { get { return value; } set { this.value = value; } }
        public FsmString() { }
        public FsmString(string name) : base(name) { }
    }

    public class FsmFloat : NamedVariable
    {
        public float value;
        public float Value { get { return value; } set { this.value = value; } }
        public FsmFloat() { }
        public FsmFloat(string name) : base(name) { }
    }

    public class FsmInt : NamedVariable
    {
        public int value;
        public int Value { get { return value; } set { this.value = value; } }
        public FsmInt() { }
        public FsmInt(string name) : base(name) { }
    }

    public class FsmVector3 : NamedVariable
    {
        public Vector3 value;
        public Vector3 Value { get { return value; } set { this.value = value; } }
        public FsmVector3() { }
        public FsmVector3(string name) : base(name) { }
    }

    // The value is kept as the enum member's name (or number) so a scene file can write {"value": "Name"}.
    public class FsmEnum : NamedVariable
    {
        public Type EnumType;
        public string value;
        public Enum Value
        {
            get { return EnumType == null || string.IsNullOrEmpty(value) ? null : (Enum)Enum.Parse(EnumType, value, true); }
            set { this.value = value == null ? null : value.ToString(); if (value != null) EnumType = value.GetType(); }
        }
        public FsmEnum() { }
        public FsmEnum(string name, Type enumType, int intValue) : base(name) { EnumType = enumType; value = Enum.ToObject(enumType, intValue).ToString(); }
    }

    /// <summary>
    /// PlayMaker's UIHint has many more members than these three. A hint name missing here does not
    /// compile.
    /// </summary>
    public enum UIHint { None, Description, Variable }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class UIHintAttribute : Attribute
    {
        public readonly UIHint hint;
        public UIHintAttribute(UIHint hint) { this.hint = hint; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public readonly string category;
        public ActionCategoryAttribute(string category) { this.category = category; }
    }
}
