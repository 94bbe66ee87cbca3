/*
 * Fill sets its six text fields from same-named children and gives both lists one object or Value
 * text per child element.
 */
using System.Collections;

namespace MpInfoModel
{
	public class DiagramClassDefinition
	{
		public string ClassId;
		public string ClsId;
		public ArrayList DiagramClassAnnotations = new ArrayList();
		public ArrayList DiagramClassAttributes = new ArrayList();
		public string DiagramClassId;
		public string DiagramId;
		public string DiagramLevel;
		public string ShapeId;
	}
}
