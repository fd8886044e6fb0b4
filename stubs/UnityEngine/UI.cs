/*
 * Stand-in for the game engine's (Unity's) UI, event system and event namespaces, not the real
 * ones: the widgets keep the values the scripts set, and nothing is drawn.
 */
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public int clickCount;
    }
}

namespace UnityEngine.Events
{
    // The scripts only import this namespace.
    internal static class ImportedNamespace
    {
    }
}
