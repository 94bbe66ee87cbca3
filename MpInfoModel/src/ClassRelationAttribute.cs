/*
 * A plain record whose text fields ManagementPack.Fill sets from same-named child elements.
 */
namespace MpInfoModel
{
	public class ClassRelationAttribute
	{
		public string ClsId;
		public string Description;
		public string Name;
		public string RelationAttrId;
		public string RelationId;
	}
}
