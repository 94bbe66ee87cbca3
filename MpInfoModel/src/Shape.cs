/*
 * Each field takes its child's InnerText, so markup inside MasterXml keeps only its text.
 */
namespace MpInfoModel
{
	public class Shape
	{
		public string HotSpotX;
		public string HotSpotY;
		public string MasterXml;
		public string Name;
		public string ShapeId;
		public string StandardImage;
		public string ThumbnailImage;
	}
}
