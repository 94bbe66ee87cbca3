/*
 * Fill matches field names to child elements case-sensitively, so DiagramClassAnnotationAttrId
 * fills only from that exact spelling.
 */
using System.Collections;

namespace MpInfoModel
{
	public class DiagramClassAnnotationAttribute
	{
		public string AttrId;
		public string AttrType;
		public string DiagramClassAnnotationAttrId;
		public ArrayList DiagramClassAnnotationAttributeShapes = new ArrayList();
		public string DiagramClassAnnotationId;
	}
}
