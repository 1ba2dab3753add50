/*
 * Specializes the four-parameter ComponentListWatcher for the case where the compared key and the
 * stored key are the same type, TCompare, and exposes the base dictionary unchanged.
 */
using System;
using UnityEngine;

public class ComponentListWatcher<TComponent, TCompare, TDataValue> : ComponentListWatcher<TComponent, TCompare, TCompare, TDataValue> where TComponent : MonoBehaviour where TCompare : IComparable<TCompare>
{
    /// <summary>
    /// Passes an identity function as the base constructor's third argument, so each TCompare value
    /// is handed on as is.
    /// </summary>
    public ComponentListWatcher(ComponentListWatcher<TComponent, TCompare, TCompare, TDataValue>.ComponentKey getBaseListMethod, ComponentListWatcher<TComponent, TCompare, TCompare, TDataValue>.CompareKey compareKeyMethod, ComponentListWatcher<TComponent, TCompare, TCompare, TDataValue>.OnAdd onAddMethod, ComponentListWatcher<TComponent, TCompare, TCompare, TDataValue>.OnDestroy onDestroyMethod) : base(getBaseListMethod, compareKeyMethod, (TCompare info) => info, onAddMethod, onDestroyMethod)
    {
    }

    public override System.Collections.Generic.Dictionary<TCompare, TDataValue> data
    {
        get
        {
            return base.data;
        }
    }
}
