/*
 * Extension helpers for Unity components and loose values. Component helpers fetch-or-add a
 * component, or find a named component among all children, inactive ones included. Others copy
 * public fields into a newly added component by reflection, or swap a component for a subtype by
 * copying fields and then destroying the source at once. Converters turn any IConvertible object
 * into long or ulong, with zero or null when the object is not convertible.
 */
using UnityEngine;
using System.Reflection;


/// <summary>
/// 汎用拡張メソッドのクラス.
/// </summary>
public static class TaldarenExtensionMethodsGlobal
{
    /// <summary>
    /// Returns the existing T on the same GameObject, or adds a new one if none is found.
    /// </summary>
    public static T TaldarenGetOrAddComponent<T>( this Component child ) where T : Component
    {
        T result = child.GetComponent<T>();
        if ( result == null )
        {
            result = child.gameObject.AddComponent<T>();
        }
        return result;
    }
    public static T TaldarenFindComponent<T>( this GameObject go, string componentName) where T : Component
    {
        T retComponent = null;

        // Passing true includes inactive children, and go itself is searched too. The loop does
        // not stop at a match, so the last match in the returned order wins. If nothing matches,
        // the result is null.
        T[] components = go.GetComponentsInChildren<T>( true );
        foreach ( T component in components )
        {
            if ( component.name == componentName )
            {
                retComponent = component;
            }
        }

        return retComponent;
    }
}

namespace TALDAREN
{
    /// <summary>
    /// 汎用拡張メソッドのクラス.
    /// using TALDAREN; を指定して使用する.
    /// </summary>
    public static class TaldarenExtensionMethods 
    {
        public static T GetOrAddComponent<T>( this Component child ) where T : Component
        {
            T result = child.GetComponent<T>();
            if ( result == null )
            {
                result = child.gameObject.AddComponent<T>();
            }
            return result;
        }

        public static T AddAndCopyComponent<T>(this GameObject go, T srcComponent) where T : Component
        {
            System.Type type = srcComponent.GetType();

            // The source's runtime type is added, so the copy is of that concrete type even when T
            // is a base class.
            Component copyCom = go.AddComponent( type );

            // GetFields() with no flags returns only public fields, both instance and static.
            // Private serialized fields and properties are not copied. The field named mTrans is
            // skipped, so the new component keeps its own value.
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach ( System.Reflection.FieldInfo field in fields )
            {
                if ( field.Name != "mTrans" )
                {
                    field.SetValue( copyCom, field.GetValue( srcComponent ) );
                }
            }
            return copyCom as T;
        }


        public static TInherit ReplaceComponent<TBase,TInherit>(this GameObject go, TBase srcComponent) where TBase : Component where TInherit : TBase
        {
            System.Type type = srcComponent.GetType();

            // TInherit derives from TBase, so the new component has every field declared on TBase.
            // The fields copied, however, are those of srcComponent's runtime type.
            Component copyCom =  go.AddComponent<TInherit>();

            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach ( System.Reflection.FieldInfo field in fields )
            {
                field.SetValue(copyCom, field.GetValue(srcComponent));
            }
            // The source is destroyed immediately, so go is left with only the new component. Any
            // other reference to srcComponent then points at a destroyed object.
            Object.DestroyImmediate(srcComponent);
            return copyCom as TInherit;
        }

        public static TInherit ReplaceComponentAll<TBase,TInherit>(this GameObject go, TBase srcComponent) where TBase : Component where TInherit : TBase
        {
            System.Type type = srcComponent.GetType();

            Component copyCom =  go.AddComponent<TInherit>();

            // Adding NonPublic also copies private instance and static fields. GetFields does not
            // return private fields declared on base classes, so those are not copied.
            System.Reflection.FieldInfo[] fields = type.GetFields( BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static );
            foreach ( System.Reflection.FieldInfo field in fields )
            {
                field.SetValue(copyCom, field.GetValue(srcComponent));
            }
            Object.DestroyImmediate(srcComponent);
            return copyCom as TInherit;
        }

        public static T GetOrAddComponent<T>( this GameObject go ) where T : Component
        {
            T result = go.GetComponent<T>();
            if ( result == null )
            {
                result = go.AddComponent<T>();
            }
            return result;
        }

        public static T GetComponentInChildrenAll<T>(this GameObject go, string name) where T : Component
        {
            T retComponent = null;

            T[] components = go.GetComponentsInChildren<T>( true );
            foreach ( T component in components )
            {
                if ( component.name == name )
                {
                    retComponent = component;
                }
            }

            return retComponent;
        }

        /// <summary>
        /// A value that is not IConvertible, null included, gives 0. Strings are parsed with the
        /// current culture and throw if they are not numeric or are out of range. A double is
        /// rounded, so 3.7 gives 4.
        /// </summary>
        public static long ToLong( this object obj )
        {
            long outValue = 0;

            if ( obj is System.IConvertible )
            {
                outValue = ( (System.IConvertible)obj ).ToInt64( null );
            }

            return outValue;
        }

        public static long? ToNullableLong( this object obj )
        {
            // Unlike ToLong, a value that cannot be converted gives null instead of 0, so a real 0
            // can be told apart from a missing value.
            long? outValue = null;

            if ( obj is System.IConvertible )
            {
                outValue = ( (System.IConvertible)obj ).ToInt64( null );
            }

            return outValue;
        }

        public static ulong ToULong( this object obj )
        {
            ulong outValue = 0;

            // Negative values throw OverflowException rather than wrapping, so -1 does not become
            // a large unsigned number.
            if ( obj is System.IConvertible )
            {
                outValue = ( (System.IConvertible)obj ).ToUInt64( null );
            }

            return outValue;
        }

        public static ulong? ToNullableULong( this object obj )
        {
            ulong? outValue = null;

            if ( obj is System.IConvertible )
            {
                outValue = ( (System.IConvertible)obj ).ToUInt64( null );
            }

            return outValue;
        }

    }
}
