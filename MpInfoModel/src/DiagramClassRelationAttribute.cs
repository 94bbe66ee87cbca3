/*
 * Three text fields, set by Fill from same-named child elements.
 */
namespace MpInfoModel
{
	public class DiagramClassRelationAttribute
	{
		public string AttrType;
		public string DiagramRelationId;
		public string RelationAttrId;
	}
}
