/*
 * Two text fields, each set by Fill from a same-named child element.
 */
namespace MpInfoModel
{
	public class Instance
	{
		public string AllInstances;
		public string InstanceName;
	}
}
