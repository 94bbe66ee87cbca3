/*
 * VarNodes entries can be VarNode objects, so the structure nests to any depth.
 */
using System.Collections;

namespace MpInfoModel
{
	public class VarNode
	{
		public string Key;
		public string Options;
		public string Value;
		public string ValueVariantType;
		public ArrayList VarNodes = new ArrayList();
	}
}
