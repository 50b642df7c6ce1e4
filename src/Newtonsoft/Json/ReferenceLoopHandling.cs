/*
 * What a self-referencing loop does during serialization: throw, skip, or write it.
 */
namespace Newtonsoft.Json
{
	public enum ReferenceLoopHandling
	{
		Error,
		Ignore,
		Serialize
	}
}
