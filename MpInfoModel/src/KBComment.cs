/*
 * Four id text fields, copied from same-named child elements by Fill.
 */
namespace MpInfoModel
{
	public class KBComment
	{
		public string ClassId;
		public string KnowledgeBaseCommentId;
		public string KnowledgeBaseId;
		public string KnowledgeBaseSectionId;
	}
}
