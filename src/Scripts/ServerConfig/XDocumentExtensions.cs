/*
 * Reads optional attributes from an XElement, returning null when the attribute is absent instead
 * of throwing; an attribute that is present but malformed still throws from Parse.
 */
using System.Xml.Linq;

namespace Assets.ServerConfig
{
	public static class XDocumentExtensions
	{
		public static string AttributeSafeStr(this XElement elem, string attName)
		{
			return elem.Attribute(attName) == null ? null : elem.Attribute(attName).Value;
		}

		public static double? AttributeSafeDouble(this XElement elem, string attName)
		{
			// Invariant culture makes "0.5" parse as one half whatever the device locale is.
			return elem.Attribute(attName) == null ? (double?)null : double.Parse(elem.Attribute(attName).Value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public static int? AttributeSafeInt(this XElement elem, string attName)
		{
			return elem.Attribute(attName) == null ? (int?)null : int.Parse(elem.Attribute(attName).Value);
		}
	}
}
