/*
 * Converts between JSON and objects by generic or runtime type, and reads one named property as a
 * string.
 */
namespace TalreBex.Convertors
{
    public interface IJsonConvertor
    {
        T ParseJson<T>( string json ) where T : class;
        object ParseJson( string json, System.Type type );

        string ToJson<T>( T data ) where T : class;
        string GetProperty( string json, string propertyName );
    }
}
