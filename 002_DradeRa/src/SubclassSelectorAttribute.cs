using UnityEngine;

/// <summary>
/// Marks a [SerializeReference] field to be rendered as a dropdown that lists every concrete subclass of
/// the field's declared type.
/// </summary>
public class SubclassSelectorAttribute : PropertyAttribute
{
}
