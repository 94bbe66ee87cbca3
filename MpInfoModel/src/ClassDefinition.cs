/*
 * Fill sets the text fields; ClassAttributes gets one entry per child that is a Value or names an
 * MpInfoModel class.
 */
using System.Collections;

namespace MpInfoModel
{
	public class ClassDefinition
	{
		public ArrayList ClassAttributes = new ArrayList();
		public string ClassDefinitionId;
		public string ClassId;
		public string Description;
		public string Name;
	}
}
