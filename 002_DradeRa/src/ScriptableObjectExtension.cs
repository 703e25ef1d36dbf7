/*
 * Clone makes a renamed runtime copy of a ScriptableObject through Object.Instantiate. DeepCopy is
 * a private recursive copier that walks arrays, lists, dictionaries and class fields by
 * reflection, shares strings, value types and Sprites, and instantiates nested ScriptableObjects.
 * The order of its type checks decides which rule applies to a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class ScriptableObjectExtension
{
    public static T Clone<T>(this T scriptableObject) where T : ScriptableObject
    {
        // A null source is only logged, and execution continues into Instantiate and the name
        // access.
        if (scriptableObject == null)
        {
            Debug.LogError($"Tried to clone an ScriptableObject that is null.");
        }
        
        T instance = UnityEngine.Object.Instantiate(scriptableObject);
        // Sets an explicit name suffix in place of the one Instantiate assigns.
        instance.name = scriptableObject.name + " Clone";
        return instance;
    }
    
    private static object DeepCopy(object original)
    {
        if (original == null)
            return null;

        Type type = original.GetType();

        // Boxed structs are returned as they are, so reference fields inside a struct stay shared.
        if (type.IsValueType || type == typeof(string))
        {
            // Value types are copied by value, and strings are immutable, so no deep copy is needed
            return original;
        }

        // Arrays are checked before IList because arrays implement IList but cannot be created
        // through Activator.CreateInstance.
        if (type.IsArray)
        {
            // Arrays are copied by value
            Type elementType = type.GetElementType();
            Array sourceArray = (Array)original;
            Array copiedArray = Array.CreateInstance(elementType, sourceArray.Length);

            for (int i = 0; i < sourceArray.Length; i++)
            {
                copiedArray.SetValue(DeepCopy(sourceArray.GetValue(i)), i);
            }

            return copiedArray;
        }
        
        if (typeof(IList).IsAssignableFrom(type))
        {
            // List<T> or similar types are copied by value
            IList sourceList = (IList)original;
            // The list type needs a parameterless constructor, and elements are deep-copied in
            // order.
            IList copiedList = (IList)Activator.CreateInstance(type);

            foreach (var item in sourceList)
            {
                copiedList.Add(DeepCopy(item));
            }

            return copiedList;
        }

        if (typeof(IDictionary).IsAssignableFrom(type))
        {
            // Dictionary<K, V> or similar types are copied by value
            IDictionary sourceDictionary = (IDictionary)original;
            IDictionary copiedDictionary = (IDictionary)Activator.CreateInstance(type);

            foreach (var key in sourceDictionary.Keys)
            {
                // Keys are reused as they are; only the values are deep-copied.
                copiedDictionary[key] = DeepCopy(sourceDictionary[key]);
            }

            return copiedDictionary;
        }

        if (typeof(ScriptableObject).IsAssignableFrom(type))
        {
            // ScriptableObjects are instantiated new without deep copying
            return UnityEngine.Object.Instantiate((ScriptableObject)original);
        }
        
        if (type == typeof(Sprite))
        {
            return original;
        }
        
        if (type.IsClass)
        {
            // Custom classes are deep copied recursively
            object copiedObject = Activator.CreateInstance(type);

            // The type needs a parameterless constructor. GetFields returns this type's private
            // fields but not private fields declared on base classes, and no record of visited
            // objects is kept, so shared references become separate copies.
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object fieldValue = field.GetValue(original);
                field.SetValue(copiedObject, DeepCopy(fieldValue));
            }

            return copiedObject;
        }

        throw new ArgumentException(">>> Unsupported type: " + type.FullName);
    }
}
