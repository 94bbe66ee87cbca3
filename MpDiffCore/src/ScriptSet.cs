/*
 * Compares the scripts of a source and a target management pack, keyed by script id. Populate
 * pairs scripts by id and marks one-sided ones as Added or Deleted; Diff then compares the matched
 * pairs field by field. When both sides define Parameters, Diff descends into a tree of VarNodes
 * matched by Key. The nested output is indented through a static depth counter, tabLevel, that the
 * recursive comparison raises and lowers around each child, so indentation depends on shared state
 * and not on a parameter.
 */
using System.Text;
using MpInfoModel;
		
namespace MpDiff.Core
{
	public class ScriptSet : DiffSet
	{
		public ScriptSet(string name, bool locMode) : base(name, locMode)
		{

		}

		/// <summary>
		/// Generate the DiffSet based on the 1st pass on the data.
		/// Looks for Modified, Added and Deleted scripts.
		/// </summary>
		public override void Populate(MpInfoModel.ManagementPack srcMp, MpInfoModel.ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;
			DiffItem di;

			// Populate follows the same three passes as the other sets: source items first, then
			// target matches or Added items, then Deleted marking for ids missing from the target.
			foreach (Script srcScript in srcMp.Scripts)
			{

				di = new DiffItem();
				di.Identifier = srcScript.ScriptId;
				di.DisplayName = srcScript.Name;
				di.Source = srcScript;
				items.Add(di.Identifier, di);

			}

			DiffItem extdi;

			foreach (Script tgtScript in tgtMp.Scripts)
			{
				if (items.ContainsKey(tgtScript.ScriptId)) 
				{
					extdi = (DiffItem)items[tgtScript.ScriptId];
					extdi.Target = tgtScript;
				}
				else
				{
					di = new DiffItem();
					di.Identifier = tgtScript.ScriptId;
					di.DisplayName = tgtScript.Name;
					di.Target = tgtScript;
					di.Informational.State = DiffState.Added;
					di.Functional.State = DiffState.Added;
					di.Organizational.State = DiffState.Added;
					di.Deployment.State = DiffState.Added;
					items.Add(di.Identifier, di);				
				}
			}

			bool bFound;
			// Any item whose id has no script in the target list is marked Deleted in all four
			// categories; matched and Added items keep the states set above.
			foreach (string scriptId in items.Keys) 
			{
				di = (DiffItem)items[scriptId];
				bFound = false;
				foreach(Script tgtScript in tgtMp.Scripts)
				{
					if(tgtScript.ScriptId == scriptId)
					{
						bFound = true;
					}
				}
				if(bFound == false)
				{
					di.Informational.State = DiffState.Deleted;
					di.Functional.State = DiffState.Deleted;
					di.Organizational.State = DiffState.Deleted;
					di.Deployment.State = DiffState.Deleted;				
				}
			}
		}

		/// <summary>
		/// Diff each script in this Set
		/// </summary>
		public override void Diff()
		{
			DiffItem di;
			Script oldScript, newScript;
			foreach(string id in items.Keys)
			{
				di = (DiffItem)items[id];

				// Only items left unmarked by Populate are compared, which are the pairs with both
				// Source and Target set.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					oldScript = (Script)di.Source;
					newScript = (Script)di.Target;

					if(oldScript.ClassId != newScript.ClassId)
					{
						di.Functional.Description += "ClassId changed from \"" + oldScript.ClassId + "\" to \"" + newScript.ClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Name is compared even in locMode, while Description is skipped there.
					if(oldScript.Name != newScript.Name)
					{
						di.Informational.Description += "Name changed from \"" + oldScript.Name + "\" to \"" + newScript.Name + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					if(!locMode && oldScript.Description != newScript.Description)
					{
						di.Informational.Description += "Description changed from \"" + oldScript.Description + "\" to \"" + newScript.Description + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					if(oldScript.Body != newScript.Body)
					{
						di.Functional.Description += "Body changed from \"" + oldScript.Body + "\" to \"" + newScript.Body + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// These three checks cover a Parameters block that was dropped, one that was
					// introduced, and one present on both sides; only the last leads to a
					// field-level comparison, and when both are null nothing is reported.
					if(oldScript.Parameters != null && newScript.Parameters == null)
					{
						di.Functional.State = DiffState.Changed;
						di.Functional.Description += "Parameters is no longer defined.\r\n";
					}

					if(oldScript.Parameters == null && newScript.Parameters != null)
					{
						di.Functional.State = DiffState.Changed;
						di.Functional.Description += "Parameters is now defined.\r\n";
					}

					if(oldScript.Parameters != null && newScript.Parameters != null)
					{
						DiffParameters(di, oldScript.Parameters, newScript.Parameters);
					}

					di.SetUnchanged();
				}
			}

		}


        /// <summary>
        /// Collects all Parameters differences into one block that starts with a "Parameters:"
        /// header. The block is appended to Functional, and the state set to Changed, only if a
        /// scalar field differs or any VarNode is added, removed or changed at any depth.
        /// </summary>
        public static void DiffParameters(DiffItem di, Parameters src, Parameters tgt)
        {
            bool changed = false;
            StringBuilder sbDescription = new StringBuilder();
            sbDescription.AppendFormat("Parameters:\r\n");

            if (src.ClsId != tgt.ClsId)
            {
                changed = true;
                sbDescription.AppendFormat("\tClsId changed from \"{0}\" to \"{1}\".\r\n", src.ClsId, tgt.ClsId);
            }

            if (src.CaseSensitive != tgt.CaseSensitive)
            {
                changed = true;
                sbDescription.AppendFormat("\tCaseSensitive changed from \"{0}\" to \"{1}\".\r\n", src.CaseSensitive, tgt.CaseSensitive);
            }

            if (src.IsIndexed != tgt.IsIndexed)
            {
                changed = true;
                sbDescription.AppendFormat("\tIsIndexed changed from \"{0}\" to \"{1}\".\r\n", src.IsIndexed, tgt.IsIndexed);
            }

            if (src.Options != tgt.Options)
            {
                changed = true;
                sbDescription.AppendFormat("\tOptions changed from \"{0}\" to \"{1}\".\r\n", src.Options, tgt.Options);
            }


            bool found;

            // Top-level VarNodes are matched by Key. A source key missing from the target is
            // reported as removed, and a matched pair is compared recursively so differences
            // deeper down are included.
            foreach (VarNode srcNode in src.VarNodes)
            {
                found = false;
                foreach (VarNode tgtNode in tgt.VarNodes)
                {
                    if (srcNode.Key == tgtNode.Key)
                    {
                        found = true;
                        // Resets the depth before each top-level comparison, so headers at this
                        // level get one tab and their field lines two.
                        tabLevel = 1;
                        StringBuilder tmp = null;

                        // tmp starts as null and DiffVarNode assigns it a new builder, so reading
                        // tmp is only valid after the call; it is appended only when the call
                        // reports a difference.
                        bool foundDiff = DiffVarNode(di, srcNode, tgtNode, ref tmp);
                        if (foundDiff)
                        {
                            changed = true;
                            sbDescription.Append(tmp.ToString());
                        }
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    sbDescription.AppendFormat("VarNode \"{0}\" has been removed.\r\n", srcNode.Key);
                }
            }

            // This second pass only finds added keys; matched pairs were already compared in the
            // first loop.
            foreach (VarNode tgtNode in tgt.VarNodes)
            {
                found = false;
                foreach (VarNode srcNode in src.VarNodes)
                {
                    if (srcNode.Key == tgtNode.Key)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    sbDescription.AppendFormat("VarNode \"{0}\" has been added.\r\n", tgtNode.Key);
                }
            }

            if (changed)
            {
                di.Functional.State = DiffState.Changed;
                di.Functional.Description += sbDescription.ToString();
            }
        }

        /// <summary>
        /// Compares one VarNode pair and writes its differences into a new builder returned through
        /// desc. It returns true if Options, Value or ValueVariantType differ, if a child key was
        /// added or removed, or if any matched child differs at any depth; false means the caller
        /// should discard desc.
        /// </summary>
        public static bool DiffVarNode(DiffItem di, VarNode src, VarNode tgt, ref StringBuilder desc)
        {
            bool changed = false;
            desc = new StringBuilder();
            // The header is always written, but the caller discards it unless the method returns
            // true, so nodes that did not change leave no trace.
            desc.AppendFormat("{0}VarNode: {1}\r\n", GetTabs(), src.Key);

            if (src.Options != tgt.Options)
            {
                changed = true;
                desc.AppendFormat("{0}\tOptions changed from \"{1}\" to \"{2}\".\r\n", GetTabs(), src.Options, tgt.Options);
            }

            if (src.Value != tgt.Value)
            {
                changed = true;
                desc.AppendFormat("{0}\tValue changed from \"{1}\" to \"{2}\".\r\n", GetTabs(), src.Value, tgt.Value);
            }

            if (src.ValueVariantType != tgt.ValueVariantType)
            {
                changed = true;
                desc.AppendFormat("{0}\tValueVariantType changed from \"{1}\" to \"{2}\".\r\n", GetTabs(), src.ValueVariantType, tgt.ValueVariantType);
            }

            //  VarNode removed
            bool found;
            // Removed children are only listed here; recursion into matched children happens in
            // the next loop.
            foreach (VarNode srcNode in src.VarNodes)
            {
                found = false;
                foreach (VarNode tgtNode in tgt.VarNodes)
                {
                    if (srcNode.Key == tgtNode.Key)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("VarNode \"{0}\" has been removed.\r\n", srcNode.Key);
                }
            }

            foreach (VarNode tgtNode in tgt.VarNodes)
            {
                found = false;
                foreach (VarNode srcNode in src.VarNodes)
                {
                    if (srcNode.Key == tgtNode.Key)
                    {
                        found = true;
                        // Raises the shared depth so the child's lines are indented one tab
                        // deeper, then lowers it after the call. Example: at tabLevel 1 a changed
                        // child is written with tabLevel 2, so its header gets two tabs and its
                        // Value line three.
                        tabLevel++;
                        StringBuilder tmp = null;
                        //  Diff present varnodes
                        bool foundDiff = DiffVarNode(di, srcNode, tgtNode, ref tmp);
                        tabLevel--;
                        if (foundDiff)
                        {
                            changed = true;
                            desc.Append(tmp.ToString());
                        }
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    //  Added VarNode
                    desc.AppendFormat("VarNode \"{0}\" has been added.\r\n", tgtNode.Key);
                }
            }

            //  No changes
            if (!changed)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared by every caller of DiffParameters and DiffVarNode. DiffParameters sets it to 1
        /// and each recursive step raises and lowers it by one.
        /// </summary>
        public static int tabLevel = 0;

        /// <summary>
        /// Returns tabLevel tab characters, or an empty string when tabLevel is zero or negative.
        /// </summary>
        public static string GetTabs()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < tabLevel; i++)
            {
                sb.Append("\t");
            }
            return sb.ToString();
        }
	}
}
