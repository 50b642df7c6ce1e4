/*
 * XML element node that can add attribute nodes and resolve namespace prefixes.
 */
namespace Newtonsoft.Json.Converters
{
	internal interface IXmlElement : IXmlNode
	{
		void SetAttributeNode( IXmlNode attribute );

		string GetPrefixOfNamespace( string namespaceURI );
	}
}
