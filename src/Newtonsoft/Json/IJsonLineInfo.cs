/*
 * Exposes a source line and position, with HasLineInfo telling whether they exist.
 */
namespace Newtonsoft.Json
{
	public interface IJsonLineInfo
	{
		bool HasLineInfo();

		int LineNumber { get;  }

		int LinePosition { get;  }
	}
}
