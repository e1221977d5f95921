/*
 * Maps each GameScenes value to a SceneId in an enum-keyed serialisable list read by
 * ApplicationManager.
 */
using System;
using Cratesmith;
using UnityEngine;

public class ApplicationManagerSettings : SettingsAsset<ApplicationManagerSettings>
{
    [Serializable]
    public class SceneList : SerializableEnumList<GameScenes, SceneId> {}

    [Serializable]
    public class Reference : SettingsReference<ApplicationManagerSettings> {}

    public SceneList scenes;
}
