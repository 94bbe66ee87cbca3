/*
 * Fill matches names case-sensitively, so AttrID and DiagramClassID fill only from elements
 * spelled exactly so.
 */
using System.Collections;

namespace MpInfoModel
{
	public class DiagramClassAttribute
	{
		public string AttrID;
		public string AttrType;
		public string DiagramClassAttrID;
		public ArrayList DiagramClassAttributeShapes = new ArrayList();
		public string DiagramClassID;
	}
}
