/*
 * Fill sets the text fields and adds to KbComments one entry per Value or class-named child.
 */
using System.Collections;

namespace MpInfoModel
{
	public class KnowledgeBase
	{
		public string ClsId;
		public string DllName;
		public string EventId;
		public ArrayList KbComments = new ArrayList();
		public string KnowledgeBaseId;
		public string MessageText;
	}
}
