/*
 * Whether JSON members missing from the target type are ignored or raise errors.
 */
namespace Newtonsoft.Json
{
	public enum MissingMemberHandling
	{
		Ignore,
		Error
	}
}
