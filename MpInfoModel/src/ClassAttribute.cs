/*
 * Text fields set by ManagementPack.Fill from same-named child elements, null when absent.
 */
namespace MpInfoModel
{
	public class ClassAttribute
	{
		public string AttributeId;
		public string ClassId;
		public string Description;
		public string IsPrimary;
		public string IsStatus;
		public string Name;
	}
}
