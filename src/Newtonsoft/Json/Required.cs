/*
 * Default: optional; AllowNull: present, may be null; Always: present, non-null.
 */
namespace Newtonsoft.Json
{
	public enum Required
	{
		Default,
		AllowNull,
		Always
	}
}
