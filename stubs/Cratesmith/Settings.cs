// Replacement for the utility library's settings assets, enum-indexed lists and scene ids,
// written from the scripts' calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cratesmith;

/// <summary>
/// Settings with one default instance: Resources/(type name).json, else the field defaults.
/// </summary>
public class SettingsAsset<T> : ScriptableObject where T : SettingsAsset<T>
{
    private static T s_default;

    public static T defaultInstance => s_default ??= Resources.Load<T>(typeof(T).Name) ?? CreateInstance<T>();
}

/// <summary>
/// A settings field: the override an inspector sets, else the default instance.
/// </summary>
[Serializable]
public class SettingsReference<T> where T : SettingsAsset<T>
{
    public T overrideValue;

    public T value => overrideValue ? overrideValue : SettingsAsset<T>.defaultInstance;
}

[Serializable]
public class SerializableEnumList<TEnum, TValue> where TEnum : Enum
{
    public List<TValue> values = new List<TValue>();

    public TValue this[TEnum key] => values[Convert.ToInt32(key)];
}

[Serializable]
public class SceneId
{
    public string name;

    public static explicit operator string(SceneId id) => id.name;
}
