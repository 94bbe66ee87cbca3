/*
 * BatchResponse, NotifyResponse, ScriptResponse and StateResponse are Response too, so Fill reads
 * each nested element of those names as another Response with only its own fields set;
 * StateActions gets one object per class-named child.
 */
using System.Collections;

namespace MpInfoModel
{
	public class Response
	{
		public Response BatchResponse;
		public string ClsId;
		public string Command;
		public string CommandCommandLine;
		public string CommandFormatType;
		public string CommandLine;
		public string Email;
		public string EmailFormatType;
		public string EmailMessage;
		public string EmailSubject;
		public string GroupId;
		public string InitialDirectory;
		public string Location;
		public Response NotifyResponse;
		public string Page;
		public string PageFormatType;
		public string RespondToDuplicates;
		public string RunAsync;
		public string ScriptId;
		public Response ScriptResponse;
		public ArrayList StateActions = new ArrayList();
		public Response StateResponse;
	}
}
