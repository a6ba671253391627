using UnityEngine;

/// <summary>Inspector decoration: draws a line above the field.</summary>
public class HorizontalLineAttribute : PropertyAttribute
{
}
