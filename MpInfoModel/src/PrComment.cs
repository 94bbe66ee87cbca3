/*
 * ManagementPack.Fill builds this from a PrComment element, setting each string field from the
 * text of the child element with the same name.
 */
namespace MpInfoModel
{
	public class PrComment
	{
		public string Comment;
		public string CommentId;
		public string Sequence;
		public string Type;
	}
}
