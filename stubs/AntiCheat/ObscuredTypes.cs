// Stand-in for Anti-Cheat Toolkit's obscured types (CodeStage.AntiCheat plug-in): each type takes
// its crypto key through SetNewCryptoKey. ObscuredInt, the only one the game holds values in,
// keeps its value XOR-ed with the key that was current when the value was set, and decodes it
// on read.

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Unlike the Anti-Cheat Toolkit's ObscuredInt, this stub keeps no fake copy of the value and
    /// raises no cheating detection when memory is altered; it only masks the stored value with its
    /// key.
    /// </summary>
    public struct ObscuredInt
    {
        static int cryptoKey = 444444;
        readonly int key;
        readonly int hiddenValue;

        ObscuredInt(int value) { key = cryptoKey; hiddenValue = value ^ key; }

        public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; }
        public static implicit operator ObscuredInt(int value) { return new ObscuredInt(value); }
        public static implicit operator int(ObscuredInt value) { return value.hiddenValue ^ value.key; }
        public override string ToString() { return ((int)this).ToString(); }
    }

    // The types below only take their key: the game keeps no values in them.
    public struct ObscuredBool { internal static byte cryptoKey; public static void SetNewCryptoKey(byte newKey) { cryptoKey = newKey; } }
    public struct ObscuredByte { internal static byte cryptoKey; public static void SetNewCryptoKey(byte newKey) { cryptoKey = newKey; } }
    public struct ObscuredChar { internal static char cryptoKey; public static void SetNewCryptoKey(char newKey) { cryptoKey = newKey; } }
    public struct ObscuredDecimal { internal static long cryptoKey; public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; } }
    public struct ObscuredDouble { internal static long cryptoKey; public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; } }
    public struct ObscuredFloat { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
    public struct ObscuredLong { internal static long cryptoKey; public static void SetNewCryptoKey(long newKey) { cryptoKey = newKey; } }
    public struct ObscuredQuaternion { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
    public struct ObscuredSByte { internal static sbyte cryptoKey; public static void SetNewCryptoKey(sbyte newKey) { cryptoKey = newKey; } }
    public struct ObscuredShort { internal static short cryptoKey; public static void SetNewCryptoKey(short newKey) { cryptoKey = newKey; } }
    public struct ObscuredUInt { internal static uint cryptoKey; public static void SetNewCryptoKey(uint newKey) { cryptoKey = newKey; } }
    public struct ObscuredULong { internal static ulong cryptoKey; public static void SetNewCryptoKey(ulong newKey) { cryptoKey = newKey; } }
    public struct ObscuredUShort { internal static ushort cryptoKey; public static void SetNewCryptoKey(ushort newKey) { cryptoKey = newKey; } }
    public struct ObscuredVector2 { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
    public struct ObscuredVector3 { internal static int cryptoKey; public static void SetNewCryptoKey(int newKey) { cryptoKey = newKey; } }
    public class ObscuredString { internal static string cryptoKey; public static void SetNewCryptoKey(string newKey) { cryptoKey = newKey; } }
    public static class ObscuredPrefs { internal static string cryptoKey; public static void SetNewCryptoKey(string newKey) { cryptoKey = newKey; } }
}
