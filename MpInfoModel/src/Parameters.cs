/*
 * Read as a Script's Parameters; each VarNodes entry may hold VarNodes in turn.
 */
using System.Collections;

namespace MpInfoModel
{
	public class Parameters
	{
		public string CaseSensitive;
		public string ClsId;
		public string IsIndexed;
		public string Options;
		public ArrayList VarNodes = new ArrayList();
	}
}
