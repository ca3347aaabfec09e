/// <summary>
/// Type held by a VariantValue.
/// </summary>
public enum VariantType
{
    Null = 0,
    Boolean,
    Integer,
    Float,
    String,
    GameObject
}
