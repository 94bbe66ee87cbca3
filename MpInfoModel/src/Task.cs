/*
 * ConsoleTask and RuntimeTask are Task too, so Fill reads each such nested element as another
 * Task; Response is read as a Response object.
 */
namespace MpInfoModel
{
	public class Task
	{
		public string ClsId;
		public string CmdLine;
		public Task ConsoleTask;
		public string DataItem;
		public string Description;
		public string KpcType;
		public string Name;
		public Response Response;
		public string RunAsync;
		public string RunMode;
		public Task RuntimeTask;
		public string TargetClassId;
		public string TargetClassName;
		public string TaskId;
		public string WorkingDir;
	}
}
