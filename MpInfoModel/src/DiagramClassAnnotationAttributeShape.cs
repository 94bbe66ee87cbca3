/*
 * Three text fields; Fill matches child element names to them case-sensitively.
 */
namespace MpInfoModel
{
	public class DiagramClassAnnotationAttributeShape
	{
		public string DiagramClassAnnotationAttrID;
		public string ShapeID;
		public string Value;
	}
}
