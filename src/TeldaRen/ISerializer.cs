/*
 * Serializes any class-typed object to a string.
 */
namespace TeldaRen
{
	public interface ISerializer
	{
		string Serialize<T>( T data ) where T : class;
	}
}
