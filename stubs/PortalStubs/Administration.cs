// Stand-in for the monitoring server's administration object
// (Microsoft.EnterpriseManagement.Mom.Administration), which is not rebuilt: it answers with the
// scope's name and its computer groups as MomServer.xml, in the folder of the program, lists them.
using System;
using System.IO;
using System.Xml;

namespace Microsoft.EnterpriseManagement.Mom
{
	public class Administration
	{
		private XmlDocument server = new XmlDocument();

		public static Administration GetAdministrationObject()
		{
			Administration admin = new Administration();
			admin.server.XmlResolver = null;
			admin.server.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MomServer.xml"));
			return admin;
		}

		public string ScopeName
		{
			get { return server.DocumentElement.GetAttribute("ScopeName"); }
		}

		/// <summary>
		/// The computer groups of the scope, as &lt;ComputerGroups&gt;...&lt;/ComputerGroups&gt;.
		/// </summary>
		public string GetScopedComputerGroups()
		{
			return server.DocumentElement["ComputerGroups"].OuterXml;
		}
	}
}
