/*
 * Both lists fill with one new object per child element named after an MpInfoModel class; the text
 * fields take child element text.
 */
using System.Collections;

namespace MpInfoModel
{
	public class Diagram
	{
		public string Description;
		public ArrayList DiagramClassDefinitions = new ArrayList();
		public ArrayList DiagramClassRelations = new ArrayList();
		public string DiagramId;
		public string PlacementStyle;
		public string RoutingStyle;
		public string Style;
	}
}
