/*
 * Seven text fields, each set by ManagementPack.Fill from the child element of that name.
 */
namespace MpInfoModel
{
	public class ComputerAttribute
	{
		public string AttributeId;
		public string ClassId;
		public string Description;
		public string Name;
		public string Path;
		public string PathType;
		public string Type;
	}
}
