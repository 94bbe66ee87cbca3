/*
 * Three text fields, set by Fill from child elements of the same name.
 */
namespace MpInfoModel
{
	public class NotificationGroup
	{
		public string ClassId;
		public string Name;
		public string NotificationGroupId;
	}
}
