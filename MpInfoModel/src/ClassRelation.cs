/*
 * Filled by ManagementPack.Fill; each ClassRelationAttributes child becomes the text of a Value
 * element or an object of the MpInfoModel class it names.
 */
using System.Collections;

namespace MpInfoModel
{
	public class ClassRelation
	{
		public string ClassId;
		public ArrayList ClassRelationAttributes = new ArrayList();
		public string Description;
		public string RelationId;
		public string RelationshipProperties;
		public string RelationshipTypeName;
		public string SourceClassId;
		public string TargetClassId;
	}
}
