/*
 * OptOut serializes members unless excluded; OptIn serializes only those marked.
 */
namespace Newtonsoft.Json
{
	public enum MemberSerialization
	{
		OptOut,
		OptIn
	}
}
