/*
 * Parameters here is an object, which Fill reads from the child element.
 */
namespace MpInfoModel
{
	public class Script
	{
		public string Body;
		public string ClassId;
		public string Description;
		public string Name;
		public Parameters Parameters;
		public string ScriptId;
	}
}
