// Stand-in for Unity's plain enums and constants (values as in Unity).
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, JoystickButton0 = 330, JoystickButton1 = 331
    }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    [System.Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

    public enum RenderTextureFormat { ARGB32 = 0 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
