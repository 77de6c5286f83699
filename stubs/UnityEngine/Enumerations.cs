// Stand-in for UnityEngine's enums (Unity engine) other than KeyCode: platform, system language,
// device and screen orientation, force mode, audio roll-off, SendMessage options, keyboard type.
// Values as the game's scripts and the engine stand-in name them.
namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Chinese, Danish, Dutch, English, French, German, Italian, Japanese, Korean, Norwegian,
        Portuguese, Russian, Spanish, Swedish, Turkish, Unknown, ChineseSimplified, ChineseTraditional,
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

    public enum ForceMode { Force = 0, Impulse = 1 }

    public enum AudioRolloffMode { Logarithmic, Linear }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum TouchScreenKeyboardType { Default }
}
