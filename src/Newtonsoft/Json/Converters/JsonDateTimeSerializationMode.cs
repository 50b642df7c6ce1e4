#if !(UNITY_IOS || UNITY_ANDROID || UNITY_WSA_10_0 || NET35 || NET20 || PORTABLE40 || PORTABLE) || NETSTANDARD
namespace Newtonsoft.Json.Converters
{
    public enum JsonDateTimeSerializationMode : int
    {
        Local = 0,
        Utc = 1,
        Unspecified = 2,
        RoundtripKind = 3
    }
}
#endif
