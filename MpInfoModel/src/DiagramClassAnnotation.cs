/*
 * Fill sets the text fields and adds one entry to DiagramClassAnnotationAttributes per Value or
 * class-named child.
 */
using System.Collections;

namespace MpInfoModel
{
	public class DiagramClassAnnotation
	{
		public string ClassId;
		public ArrayList DiagramClassAnnotationAttributes = new ArrayList();
		public string DiagramClassAnnotationId;
		public string DiagramClassId;
		public string RelationId;
		public string ShapeId;
	}
}
