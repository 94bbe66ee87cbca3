/*
 * Criteria gets one object for each child named after an MpInfoModel class; the text fields take
 * element text.
 */
using System.Collections;

namespace MpInfoModel
{
	public class View
	{
		public string ClassId;
		public ArrayList Criteria = new ArrayList();
		public string Description;
		public string IsPublic;
		public string Name;
		public string ViewData;
		public string ViewId;
		public string ViewType;
	}
}
