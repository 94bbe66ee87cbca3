/*
 * DiagramClassRelationAttrs gets an object for each child named after an MpInfoModel class; the
 * text fields take element text.
 */
using System.Collections;

namespace MpInfoModel
{
	public class DiagramClassRelation
	{
		public string Description;
		public ArrayList DiagramClassRelationAttrs = new ArrayList();
		public string DiagramId;
		public string DiagramRelationId;
		public string RelationId;
	}
}
