/*
 * ManagementPack.Fill builds this from a WMIProvider element; each field takes the text of the
 * matching child element, and any absent one stays null.
 */
namespace MpInfoModel
{
	public class WMIProvider
	{
		public string Namespace;
		public string PropertyList;
		public string Query;
	}
}
