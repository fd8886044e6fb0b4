/*
 * Builds the scene the screen scripts look up, as the engine would load it from the game's scene
 * file: the root object "TwilightStruggle" with its managers and sound handler, "TempCountryManager"
 * with a blank flag per country, the HUD's space race track, the loading screen, and the
 * "PopupManager" holding one object per popup. Every field a scene sets (public or
 * [SerializeField]) is wired as the editor would: objects and components become named child
 * objects (objects as UI images), arrays get k_ArraySize entries, sprites are blank and named, colours differ by name,
 * and the scene's managers are shared. The popups start closed, each through its own DismissPopup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Scene
{
    // Enough entries for the longest fixed loop of the scripts (18 scoring flag slots).
    public const int k_ArraySize = 18;

    // The popup class of each EPopups entry, NONE first.
    private static readonly Type[] s_PopupTypes = new Type[]
    {
        null, typeof(ActionPopup_Bidding), typeof(ActionPopup_Coup), typeof(ActionPopup_Crisis), typeof(ActionPopup_Defcon),
        typeof(ActionPopup_DieRoll), typeof(ActionPopup_Realignment), typeof(ActionPopup_Scoring), typeof(ActionPopup_SpaceRace),
        typeof(ActionPopup_Trap), typeof(ActionPopup_War), typeof(ActionPopup_YesNo), typeof(AnnouncePopup_Defcon),
        typeof(AnnouncePopup_EndTurn), typeof(AnnouncePopup_Headline), typeof(AnnouncePopup_Reshuffle), typeof(AnnouncePopup_Round),
        typeof(AnnouncePopup_Turn), typeof(DetailsPopup_Defcon), typeof(DetailsPopup_FinalScoring), typeof(DetailsPopup_GameOver),
        typeof(DetailsPopup_OnlinePlayerRating), typeof(DetailsPopup_SpaceRace), typeof(DetailsPopup_TurnTrack)
    };

    private static readonly Dictionary<Type, Component> s_Shared = new Dictionary<Type, Component>();

    /// <summary>
    /// Builds the scene and runs its first frame, so every Start has run.
    /// </summary>
    public static PopupManager Build()
    {
        s_Shared.Clear();
        GameObject root = new GameObject("TwilightStruggle");
        foreach (Type type in new Type[] { typeof(TwilightStruggle), typeof(TwilightCardManager), typeof(AnimationManager), typeof(DragManager), typeof(MusicHandler_Twilight), typeof(AchievementManager) })
        {
            s_Shared[type] = root.AddComponent(type);
        }

        TempCountryManager countries = Create<TempCountryManager>("TempCountryManager");
        countries.m_Flags = new Sprite[88];
        for (int i = 1; i < countries.m_Flags.Length; i++)
        {
            countries.m_Flags[i] = new Sprite { name = Country.GetCountryDisplayName(i) };
        }
        GameObject hud = new GameObject("uGui_HUD");
        Child(Child(hud.transform, "HUD_Upper").transform, "SpaceRace").AddComponent<HUD_SpaceRaceTrack>();
        Create<LoadLevelSplashScreen>("LoadLevelSplashScreen");

        PopupManager manager = Create<PopupManager>("PopupManager");
        manager.m_Popups = new Popup_Base[s_PopupTypes.Length];
        for (int i = 1; i < s_PopupTypes.Length; i++)
        {
            manager.m_Popups[i] = (Popup_Base)Child(manager.transform, s_PopupTypes[i].Name).AddComponent(s_PopupTypes[i]);
            s_Shared[s_PopupTypes[i]] = manager.m_Popups[i];
        }

        foreach (Component shared in new List<Component>(s_Shared.Values))
        {
            Wire(shared);
        }
        Wire(GameObject.Find("/uGui_HUD/HUD_Upper/SpaceRace").GetComponent<HUD_SpaceRaceTrack>());
        for (int i = 1; i < manager.m_Popups.Length; i++)
        {
            Wire(manager.m_Popups[i].gameObject.AddComponent<ColorBySuperPower>());
            manager.m_Popups[i].gameObject.SetActive(false);
        }
        EngineHost.Step(0.0f);
        // Closed as each popup closes itself, once the first frame has set up the turn track.
        for (int i = 1; i < manager.m_Popups.Length; i++)
        {
            manager.m_Popups[i].DismissPopup();
            manager.m_Popups[i].gameObject.SetActive(false);
        }
        return manager;
    }

    /// <summary>
    /// A new root object holding a wired component of type T.
    /// </summary>
    public static T Create<T>(string name) where T : Component
    {
        T component = new GameObject(name).AddComponent<T>();
        s_Shared[typeof(T)] = component;
        Wire(component);
        return component;
    }

    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    private static void Wire(Component component)
    {
        for (Type type = component.GetType(); type.Assembly != typeof(Component).Assembly; type = type.BaseType)
        {
            Fill(component, type, component.transform, string.Empty);
        }
    }

    private static void Fill(object target, Type type, Transform parent, string prefix)
    {
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            bool bSceneField = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
            object current = field.GetValue(target);
            if (bSceneField && (current == null || current.Equals(default(Color))))
            {
                field.SetValue(target, Make(field.FieldType, prefix + field.Name, parent));
            }
        }
    }

    private static object Make(Type type, string name, Transform parent)
    {
        if (type == typeof(GameObject))
        {
            GameObject uiObject = Child(parent, name);
            uiObject.AddComponent<UnityEngine.UI.Image>();
            return uiObject;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            Component shared;
            if (s_Shared.TryGetValue(type, out shared))
            {
                return shared;
            }
            Component component = Child(parent, name).AddComponent(type == typeof(AnimationLocator) ? typeof(TwilightAnimationLocator) : type);
            Wire(component);
            return component;
        }
        if (type == typeof(Sprite))
        {
            return new Sprite { name = name };
        }
        if (type == typeof(Color))
        {
            int hash = 0;
            foreach (char c in name)
            {
                hash = hash * 31 + c;
            }
            return new Color((hash & 255) / 255f, ((hash >> 8) & 255) / 255f, ((hash >> 16) & 255) / 255f, 1f);
        }
        if (type.IsArray && IsWired(type.GetElementType()))
        {
            Array array = Array.CreateInstance(type.GetElementType(), k_ArraySize);
            for (int i = 0; i < k_ArraySize; i++)
            {
                array.SetValue(Make(type.GetElementType(), name + i, parent), i);
            }
            return array;
        }
        if (IsWired(type))
        {
            object value = Activator.CreateInstance(type);
            Fill(value, type, parent, name + ".");
            return value;
        }
        return null;
    }

    private static bool IsWired(Type type)
    {
        return type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Sprite) || type == typeof(Color)
            || (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum && !type.IsArray && type != typeof(string));
    }
}
