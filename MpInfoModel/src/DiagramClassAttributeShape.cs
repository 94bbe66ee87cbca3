/*
 * A text record filled from same-named child elements by ManagementPack.Fill.
 */
namespace MpInfoModel
{
	public class DiagramClassAttributeShape
	{
		public string DiagramClassAttrID;
		public string ShapeID;
		public string Value;
	}
}
