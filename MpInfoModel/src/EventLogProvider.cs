/*
 * Read as the EventLogProvider member of a Provider; LogName takes its child's text.
 */
namespace MpInfoModel
{
	public class EventLogProvider
	{
		public string LogName;
	}
}
