using System;

using MpInfoModel;

namespace MpDiff.Core
{
	public class KnowledgeBaseSet : DiffSet
	{
		public KnowledgeBaseSet(string name, bool locMode)
			:base(name, locMode)
		{
		}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			// create list of all members in source
			foreach (KnowledgeBase kb in this.srcMp.KnowledgeBases)
			{
				DiffItem di = new DiffItem();
				di.Identifier = kb.KnowledgeBaseId;
				di.DisplayName = kb.MessageText;
				di.Source = kb;
				items.Add(di.Identifier, di);
			}
			// now match them up with target members
			foreach (KnowledgeBase kb in this.tgtMp.KnowledgeBases)
			{
				if (items.ContainsKey(kb.KnowledgeBaseId))
				{
					DiffItem di = (DiffItem)items[kb.KnowledgeBaseId];
					di.Target = kb;
				}
				else
				{
					// this member exists only in target
					DiffItem di = new DiffItem();
					di.Identifier = kb.KnowledgeBaseId;
					di.DisplayName = kb.MessageText;
					di.Target = kb;
					di.Informational.State = DiffState.Added;
					di.Functional.State = DiffState.Added;
					di.Organizational.State = DiffState.Added;
					di.Deployment.State = DiffState.Added;
					items.Add(di.Identifier, di);
				}
			}
			// anything in srcMp but not in tgtMp is State.Deleted
			foreach (string key in items.Keys)
			{
				DiffItem di = (DiffItem)items[key];
				bool matchFound = false;
				foreach (KnowledgeBase kb in this.tgtMp.KnowledgeBases)
				{
					if (kb.KnowledgeBaseId == key)
					{
						matchFound = true;
					}
				}
				if (matchFound == false)
				{
					di.Informational.State = DiffState.Deleted;
					di.Functional.State = DiffState.Deleted;
					di.Organizational.State = DiffState.Deleted;
					di.Deployment.State = DiffState.Deleted;
				}
			}
		}

		public override void Diff()
		{
			foreach (string key in items.Keys)
			{
				DiffItem di = (DiffItem)items[key];
				// if the item does not exist in src or tgt, 
				// there is nothiing to compare it to
				if (di.Functional.State == DiffState.NotApplicable)
				{
					KnowledgeBase src = (KnowledgeBase)di.Source;
					KnowledgeBase tgt = (KnowledgeBase)di.Target;

					if (src.ClsId != tgt.ClsId)
					{
						di.Functional.Description +=
							"ClsId has changed " +
							"from \"" + src.ClsId + "\" " +
							"to \"" + tgt.ClsId + "\"" + Environment.NewLine;
						di.Functional.State = DiffState.Changed;
					}
					if (src.MessageText != tgt.MessageText)
					{
						di.Functional.Description +=
							"MessageText has changed " +
							"from \"" + src.MessageText + "\" " +
							"to \"" + tgt.MessageText + "\"" + Environment.NewLine;
						di.Functional.State = DiffState.Changed;
					}
					if (src.DllName != tgt.DllName)
					{
						di.Functional.Description +=
							"DllName has changed " +
							"from \"" + src.DllName + "\" " +
							"to \"" + tgt.DllName + "\"" + Environment.NewLine;
						di.Functional.State = DiffState.Changed;
					}
					if (src.EventId != tgt.EventId)
					{
						di.Functional.Description +=
							"EventId has changed " +
							"from \"" + src.EventId + "\" " +
							"to \"" + tgt.EventId + "\"" + Environment.NewLine;
						di.Functional.State = DiffState.Changed;
					}

					foreach (KBComment srcKBC in src.KbComments)
					{
						bool matchFound = false;

						foreach (KBComment tgtKBC in tgt.KbComments)
						{
							if (srcKBC.KnowledgeBaseCommentId == tgtKBC.KnowledgeBaseCommentId)
							{
								// at this point the srcKBC is the same and the 
								// tgtKBC instance as matchinf ids
								DiffKbComment(srcKBC, tgtKBC, di);
								matchFound = true;
								break;
							}
						}
						if (matchFound == false)
						{
							// this child comment has been removed, do not have a strategy for
							// how to deal with child objects which has been removed
							di.Informational.Description +=
							"Child KBComment \"" + srcKBC.KnowledgeBaseCommentId + "\" " +
							"has been removed from KbComments" + Environment.NewLine;
							di.Informational.State = DiffState.Changed;
						}
					}
					foreach (KBComment tgtKBC in tgt.KbComments)
					{
						bool matchFound = false;

						foreach (KBComment srcKBC in src.KbComments)
						{
							if (tgtKBC.KnowledgeBaseCommentId == srcKBC.KnowledgeBaseCommentId)
							{
								matchFound = true;
								break;
							}
						}
						if (matchFound == false)
						{
							di.Informational.Description +=
							"Child KBComment \"" + tgtKBC.KnowledgeBaseCommentId + "\" " +
							"has been added to KbComments" + Environment.NewLine;
							di.Informational.State = DiffState.Changed;
						}
					}

					// set unchanged is the end, if everthing above are equal it will be
					// marked unchanged
					di.SetUnchanged();
				}
			}
		}

		public void DiffKbComment(KBComment src, KBComment tgt, DiffItem di)
		{
			if (src.ClassId != tgt.ClassId)
			{
				di.Informational.Description +=
					"Child KBComment \"" + tgt.KnowledgeBaseCommentId + "\" " +
					"ClassId member has changed " +
					"from \"" + src.ClassId + "\" " +
					"to \"" + tgt.ClassId + "\"" + Environment.NewLine;
				di.Informational.State = DiffState.Changed;
			}
			if (src.KnowledgeBaseId != tgt.KnowledgeBaseId)
			{
				di.Informational.Description +=
					"Child KBComment \"" + tgt.KnowledgeBaseCommentId + "\" " +
					"KnowledgeBaseId member has changed " +
					"from \"" + src.KnowledgeBaseId + "\" " +
					"to \"" + tgt.KnowledgeBaseId + "\"" + Environment.NewLine;
				di.Informational.State = DiffState.Changed;
			}
			if (src.KnowledgeBaseSectionId != tgt.KnowledgeBaseSectionId)
			{
				di.Informational.Description +=
					"Child KBComment \"" + tgt.KnowledgeBaseCommentId + "\" " +
					"KnowledgeBaseSectionId member has changed " +
					"from \"" + src.KnowledgeBaseSectionId + "\" " +
					"to \"" + tgt.KnowledgeBaseSectionId + "\"" + Environment.NewLine;
				di.Informational.State = DiffState.Changed;
			}
			// end of recursion 
			// only do one level deep comments has to be leaves

		}
	}
}
