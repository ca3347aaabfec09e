/*
 * Holds one value of several kinds, tagged by type. Each typed setter stores into the one backing
 * field for its kind, zeroes the others and sets the tag. Each typed getter returns data only when
 * the tag matches and otherwise returns its default. Bools live in _int as 1 or 0. Value, Copy,
 * ToString, Equals and Compare all dispatch on the tag. The private fields are serialized by
 * Unity.
 */
using System;
using UnityEngine;

[Serializable]
public class VariantValue
{
    /// <summary>
    /// the type of this variant
    /// </summary>
    public VariantType type;

    /// <summary>
    /// Only the field that matches type holds meaningful data; the typed setters keep the rest
    /// zeroed or null.
    /// </summary>
    [SerializeField]
    private int _int;

    [SerializeField]
    private float _float;

    [SerializeField]
    private UnityEngine.Object _object;

    [SerializeField]
    private string _string;

    public VariantValue()
    {
        type = VariantType.Null;
        _int = 0;
        _float = 0.0f;
        _string = null;
        _object = null;
    }

    public VariantValue(int value) : this()
    {
        IntValue = value;
    }

    public VariantValue(bool value) : this()
    {
        BoolValue = value;
    }

    public VariantValue(float value) : this()
    {
        FloatValue = value;
    }

    public VariantValue(GameObject value) : this()
    {
        GameObjectValue = value;
    }

    ///////////////////////
    // DEPRECATED METHODS
    ///////////////////////

    public int __int
    {
        // These accessors bypass the tag. A write leaves type unchanged, so a typed getter can
        // still return its default afterwards.
        set { _int = value;}
        get { return _int;}
    }

    public float __float
    {
        set {_float = value;}
        get {return _float;}
    }

    public string __string
    {
        set {_string = value;}
        get {return _string;}
    }

    public UnityEngine.Object __object
    {
        set {_object = value;}
        get {return _object;}
    }

    public string StringValue
    {
        // Returns null for any other tag; e.g. Integer 5 gives null, not "5". ToString does that
        // conversion instead.
        get { return type == VariantType.String ? _string : null; }
        set
        {
            _int = 0;
            _float = 0.0f;
            _string = value;
            _object = null;
            type = VariantType.String;
        }
    }

    public bool BoolValue
    {
        // Any nonzero _int reads as true, although the setter only writes 1 or 0.
        get { return (type == VariantType.Boolean) ? (_int != 0) : false; }
        set
        {
            _int = value ? 1 : 0;
            _float = 0.0f;
            _string = null;
            _object = null;
            type = VariantType.Boolean;
        }
    }

    public int IntValue
    {
        get { return (type == VariantType.Integer) ? _int : 0; }
        set
        {
            _int = value;
            _float = 0.0f;
            _string = null;
            _object = null;
            type = VariantType.Integer;
        }
    }

    public float FloatValue
    {
        get { return (type == VariantType.Float) ?  _float : 0.0f; }
        set
        {
            _int = 0;
            _float = value;
            _string = null;
            _object = null;
            type = VariantType.Float;
        }
    }

    public GameObject GameObjectValue
    {
        get { return (type == VariantType.GameObject) ? _object as GameObject : null; }
        set
        {
            _int = 0;
            _float = 0.0f;
            _string = null;
            _object = value;
            type = VariantType.GameObject;
        }
    }

    public void Copy(VariantValue value)
    {
        // Dispatches on the source's tag and assigns through the typed setters, so this instance's
        // tag changes and its other fields are cleared.
        switch (value.type)
        {
        case VariantType.Integer:
            IntValue = value.IntValue;
            break;
        case VariantType.Float:
            FloatValue = value.FloatValue;
            break;
        case VariantType.Boolean:
            BoolValue = value.BoolValue;
            break;
        case VariantType.String:
            StringValue = value.StringValue;
            break;
        case VariantType.Null:
            // The null branch of Value resets every field and sets the tag to Null.
            Value = null;
            break;
        case VariantType.GameObject:
            GameObjectValue = value.GameObjectValue;
            break;
        }
    }

    public object Value
    {
        get { return Evaluate(); }
        set
        {
            if (value == null)
            {
                _float = 0.0f;
                _int = 0;
                _object = null;
                _string = null;
                type = VariantType.Null;
            }
            else
            {
                // The tag is set here, then each case's setter sets it again. A type that maps to
                // Null matches no case, so only the tag changes.
                type = GetVariantType(value.GetType());
                switch (type)
                {
                case VariantType.String:
                    // Values are converted to the stored width; e.g. a long 7 becomes int 7, and a
                    // double 1.5 becomes float 1.5f.
                    StringValue = System.Convert.ToString(value);
                    break;
                case VariantType.Boolean:
                    BoolValue = System.Convert.ToBoolean(value);
                    break;
                case VariantType.Integer:
                    IntValue = System.Convert.ToInt32(value);
                    break;
                case VariantType.Float:
                    FloatValue = System.Convert.ToSingle(value);
                    break;
                case VariantType.GameObject:
                    GameObjectValue = value as UnityEngine.GameObject;
                    break;
                }
            }
        }
    }

    public override string ToString()
    {
        switch (type)
        {
        case VariantType.String:
            return StringValue != null ? StringValue : string.Empty;
        case VariantType.Boolean:
            // A bool prints as True or False. GameObject and Null entries fall to the empty string
            // below.
            return BoolValue.ToString();
        case VariantType.Integer:
            return IntValue.ToString();
        case VariantType.Float:
            return FloatValue.ToString();
        default:
            break;
        }
        return string.Empty;
    }

    public static VariantType GetVariantType(Type tp)
    {
        if (tp == null)
        {
            throw new ArgumentNullException("tp");
        }
        // String maps to String and Boolean to Boolean. Int32 and Int64 map to Integer, Single and
        // Double map to Float. An enum reports its underlying type code, so an int-based enum
        // becomes Integer. Other codes, e.g. Byte or Decimal, go on to the GameObject check and
        // then Null.
        switch (Type.GetTypeCode(tp))
        {
        case TypeCode.String:
            return VariantType.String;
        case TypeCode.Boolean:
            return VariantType.Boolean;
        case TypeCode.Int64:
            return VariantType.Integer;
        case TypeCode.Int32:
            return VariantType.Integer;
        case TypeCode.Single:
        case TypeCode.Double:
            return VariantType.Float;
        }
        if (tp == typeof(UnityEngine.GameObject))
        {
            return VariantType.GameObject;
        }
        return VariantType.Null;
    }

    public VariantType ValueType
    {
        get { return type; }
    }

    private object Evaluate()
    {
        // Returns the value boxed through the typed getters, so it always matches the current tag.
        switch (type)
        {
        case VariantType.String:
            return StringValue;
        case VariantType.Boolean:
            return BoolValue;
        case VariantType.Integer:
            return IntValue;
        case VariantType.Float:
            return FloatValue;
        case VariantType.GameObject:
            return GameObjectValue;
        }
        return null;
    }

    /// <summary>
    /// equals method use for comparing the type and values of the 
    /// current variant
    /// </summary>
    public bool Equals(VariantValue value)
    {
        // Tags must match exactly, so Integer 1 and Float 1.0 differ, as do Boolean true and
        // Integer 1. Two Null values match no case and return false.
        if (value.type == type)
        {
            switch (type)
            {
            case VariantType.String:
                return _string == value._string;
            case VariantType.Boolean:
                return _int == value._int;
            case VariantType.Integer:
                return _int == value._int;
            case VariantType.Float:
                return _float == value._float;
            case VariantType.GameObject:
                return _object == value._object;
            }
        }
        return false;
    }

    /// <summary>
    ///  compares two variants which must be of the same type
    ///  string types are compared normally and float types
    ///  use less than and greater than comparison.
    /// </summary>
    public int Compare(VariantValue value)
    {
        // Switches on this instance's tag only and reads the other's raw field. The result is
        // negative, zero or positive; false sorts before true because 0 is less than 1.
        switch (type)
        {
        case VariantType.String:
            return _string.CompareTo(value._string);
        case VariantType.Boolean:
            return _int.CompareTo(value._int);
        case VariantType.Integer:
            return _int.CompareTo(value._int);
        case VariantType.Float:
            return _float.CompareTo(value._float);
        default:
            // Null and GameObject values have no ordering and throw.
            throw new System.NotSupportedException();
        }
    }
}
