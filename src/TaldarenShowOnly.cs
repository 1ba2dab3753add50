using System;
using UnityEngine;

/// <summary>
/// Marks a field shown in the inspector but not edited there.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class TaldarenShowOnly : PropertyAttribute
{
}
