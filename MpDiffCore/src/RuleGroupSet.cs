/*
 * Compares the rule groups of a source and a target management pack and records, for each group
 * id, how the group differs across four categories: Informational, Functional, Organizational and
 * Deployment. Populate must run first: it builds one DiffItem per id, fills in Source and Target,
 * and marks groups found on only one side as Added or Deleted. Diff then walks the same items,
 * compares only the pairs Populate left unmarked, and appends one readable line per difference to
 * the relevant category. Display names are slash-separated paths built by walking each group's
 * parent chain through the other groups' Members lists.
 */
using System;
using System.Collections;
using System.Text;
using MpInfoModel;
		
namespace MpDiff.Core
{
	public class RuleGroupSet : DiffSet
	{
		public RuleGroupSet(string name, bool locMode) : base(name, locMode)
		{

		}

		/// <summary>
		/// Generate the DiffSet based on the 1st pass on the data.
		/// Looks for Modified, Added and Deleted groups.
		/// </summary>
		public override void Populate(MpInfoModel.ManagementPack srcMp, MpInfoModel.ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;
			DiffItem di;

			// Every source group first becomes an item keyed by its id with only Source set; its
			// state is not touched here, so the two later passes decide whether it is matched or
			// deleted.
			foreach (RuleGroup srcGrp in srcMp.RuleGroups)
			{

				di = new DiffItem();
				di.Identifier = srcGrp.RuleGroupId;
				// The display name is the group's full parent path rather than its bare name, so
				// groups with the same name under different parents can be told apart in the
				// output.
				di.DisplayName = RecursiveGetRgPath(srcGrp.RuleGroupId, srcMp);
				di.Source = srcGrp;
				items.Add(di.Identifier, di);

			}

			DiffItem extdi;

			foreach (RuleGroup tgtGrp in tgtMp.RuleGroups)
			{
				// A target group whose id is already present only gets its Target filled in, which
				// turns the item into a matched pair for Diff; otherwise the group exists only in
				// the target and is marked Added in all four categories.
				if (items.ContainsKey(tgtGrp.RuleGroupId)) 
				{
					extdi = (DiffItem)items[tgtGrp.RuleGroupId];
					extdi.Target = tgtGrp;
				}
				else
				{
					di = new DiffItem();
					di.Identifier = tgtGrp.RuleGroupId;
					di.DisplayName = RecursiveGetRgPath(tgtGrp.RuleGroupId, tgtMp);
					di.Target = tgtGrp;
					di.Informational.State = DiffState.Added;
					di.Functional.State = DiffState.Added;
					di.Organizational.State = DiffState.Added;
					di.Deployment.State = DiffState.Added;
					items.Add(di.Identifier, di);				
				}
			}

			bool bFound;
			// Each item is checked by id against the target list; an item with no target group of
			// that id can only have come from the source, so it is marked Deleted everywhere.
			// Example: source {A,B} and target {B,C} give A Deleted, B matched and C Added. Only
			// the DiffItem objects change, never the key set, so enumerating Keys here is allowed.
			foreach (string rgId in items.Keys) 
			{
				di = (DiffItem)items[rgId];
				bFound = false;
				foreach(RuleGroup tgtRG in tgtMp.RuleGroups)
				{
					if(tgtRG.RuleGroupId == rgId)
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
		/// Diff each group in this Set
		/// </summary>
		public override void Diff()
		{
			DiffItem di;
			RuleGroup oldRuleGroup, newRuleGroup;
			foreach(string id in items.Keys)
			{
				di = (DiffItem)items[id];

				// Populate marks added and deleted items in every category, so the items expected
				// to pass this check are the matched pairs that hold both Source and Target, and
				// both casts below depend on that.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					oldRuleGroup = (RuleGroup)di.Source;
					newRuleGroup = (RuleGroup)di.Target;

					//  Informational
					if(oldRuleGroup.ClsId != newRuleGroup.ClsId)
					{
						di.Informational.Description += "ClsId has changed from \"" + oldRuleGroup.ClsId + "\" to \"" + newRuleGroup.ClsId + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					// In locMode the Name, Description and PrComments comparisons are skipped;
					// ClsId and KnowledgeBaseId are still compared.
					if(!locMode && oldRuleGroup.Name != newRuleGroup.Name)
					{
						di.Informational.Description += "Name has changed from \"" + oldRuleGroup.Name + "\" to \"" + newRuleGroup.Name + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					if(!locMode && oldRuleGroup.Description != newRuleGroup.Description)
					{
						di.Informational.Description += "Description has changed from \"" + oldRuleGroup.Description + "\" to \"" + newRuleGroup.Description + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					if(oldRuleGroup.KnowledgeBaseId != newRuleGroup.KnowledgeBaseId)
					{
						di.Informational.Description += "KnowledgeBaseId has changed from \"" + oldRuleGroup.KnowledgeBaseId + "\" to \"" + newRuleGroup.KnowledgeBaseId + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					// These fields go to Functional rather than Informational.
					if(oldRuleGroup.KpcType != newRuleGroup.KpcType)
					{
						di.Functional.Description += "KpcType has changed from \"" + oldRuleGroup.KpcType + "\" to \"" + newRuleGroup.KpcType + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(oldRuleGroup.Enabled != newRuleGroup.Enabled)
					{
						di.Functional.Description += "Enabled has changed from \"" + oldRuleGroup.Enabled + "\" to \"" + newRuleGroup.Enabled + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(oldRuleGroup.AllowReplace != newRuleGroup.AllowReplace)
					{
						di.Functional.Description += "AllowReplace has changed from \"" + oldRuleGroup.AllowReplace + "\" to \"" + newRuleGroup.AllowReplace + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}


					bool found;
					//  Organizational
					foreach(string rgOldId in oldRuleGroup.Members)
					{
						found = false;
						foreach(string rgNewId in newRuleGroup.Members)
						{
							if(rgOldId == rgNewId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child RuleGroup \"" + rgOldId + "\" has been removed from Members\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}
					foreach(string rgNewId in newRuleGroup.Members)
					{
						found = false;
						foreach(string rgOldId in oldRuleGroup.Members)
						{
							if(rgNewId == rgOldId) 
							{
								found = true;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child RuleGroup \"" + rgNewId + "\" has been added to Members\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}

					//  Organizational:  Deleted members
					foreach(string rgOldId in oldRuleGroup.DeletedMembers)
					{
						found = false;
						foreach(string rgNewId in newRuleGroup.DeletedMembers)
						{
							if(rgOldId == rgNewId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child RuleGroup \"" + rgOldId + "\" has been removed from DeletedMembers\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}
					foreach(string rgNewId in newRuleGroup.DeletedMembers)
					{
						found = false;
						foreach(string rgOldId in oldRuleGroup.DeletedMembers)
						{
							if(rgNewId == rgOldId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child RuleGroup \"" + rgNewId + "\" has been added to DeletedMembers\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}

					//  Organizational:  Rules
					foreach(string rOldId in oldRuleGroup.RulesMembers)
					{
						found = false;
						foreach(string rNewId in newRuleGroup.RulesMembers)
						{
							if(rOldId == rNewId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child Processing Rule \"" + rOldId + "\" has been removed from RulesMembers\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}
					foreach(string rNewId in newRuleGroup.RulesMembers)
					{
						found = false;
						foreach(string rOldId in oldRuleGroup.RulesMembers)
						{
							if(rNewId == rOldId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child ProcessingRule \"" + rNewId + "\" has been added to RulesMembers\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}

					//  Organizational:  Deleted Rule Members
					foreach(string rOldId in oldRuleGroup.DeletedRulesMembers)
					{
						found = false;
						foreach(string rNewId in newRuleGroup.DeletedRulesMembers)
						{
							if(rOldId == rNewId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child Processing Rule \"" + rOldId + "\" has been removed from DeletedRulesMembers\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}
					foreach(string rNewId in newRuleGroup.DeletedRulesMembers)
					{
						found = false;
						foreach(string rOldId in oldRuleGroup.DeletedRulesMembers)
						{
							if(rNewId == rOldId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Organizational.Description += "Child Processing Rule \"" + rNewId + "\" has been added to DeletedRulesMembers\r\n";
							di.Organizational.State = DiffState.Changed;
						}
					}


					// Functional
					foreach(string rOldId in oldRuleGroup.ComputerRuleIDs)
					{
						found = false;
						foreach(string rNewId in newRuleGroup.ComputerRuleIDs)
						{
							if(rOldId == rNewId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Functional.Description += "ComputerRule \"" + rOldId + "\" has been removed from ComputerRuleIDs\r\n";
							di.Functional.State = DiffState.Changed;
						}
					}
					foreach(string rNewId in newRuleGroup.ComputerRuleIDs)
					{
						found = false;
						foreach(string rOldId in oldRuleGroup.ComputerRuleIDs)
						{
							if(rNewId == rOldId) 
							{
								found = true;
								break;
							}
						}

						if(!found)
						{
							di.Functional.Description += "ComputerRule \"" + rNewId + "\" has been added to ComputerRuleIDs\r\n";
							di.Functional.State = DiffState.Changed;
						}
					}

					if(!locMode)
					{
						Hashtable oldMsComments = new Hashtable();
						Hashtable oldCoComments = new Hashtable();
						foreach(PrComment prc in oldRuleGroup.PrComments)
						{
							// Type "1" goes to the MS table and any other type to the Company
							// table, keyed by Sequence parsed as an int. A non-numeric Sequence
							// makes int.Parse throw, and two comments with the same sequence in
							// one group make Hashtable.Add throw.
							if(prc.Type == "1")
								oldMsComments.Add(int.Parse(prc.Sequence), prc.Comment);
							else
								oldCoComments.Add(int.Parse(prc.Sequence), prc.Comment);
						}
						string oldMsDesc = GetAggregateComment(oldMsComments);
						string oldCoDesc = GetAggregateComment(oldCoComments);

						Hashtable newMsComments = new Hashtable();
						Hashtable newCoComments = new Hashtable();
						foreach(PrComment prc in newRuleGroup.PrComments)
						{
							if(prc.Type == "1")
								newMsComments.Add(int.Parse(prc.Sequence), prc.Comment);
							else
								newCoComments.Add(int.Parse(prc.Sequence), prc.Comment);
						}

						string newMsDesc = GetAggregateComment(newMsComments);
						string newCoDesc = GetAggregateComment(newCoComments);
				
						//  PrComments
						if(oldMsDesc != newMsDesc)
						{
							di.Informational.Description += "PrComment: MS Knowledge has changed from " + oldMsDesc + " to " + newMsDesc + "\r\n";
							di.Informational.State = DiffState.Changed;
						}
						if(oldCoDesc != newCoDesc)
						{
							di.Informational.Description += "PrComment: Company Knowledge has changed from " + oldCoDesc + " to " + newCoDesc + "\r\n";
							di.Informational.State = DiffState.Changed;
						}

					}


					// Called after every category has had its chance to be marked Changed.
					di.SetUnchanged();
				}
			}

		}

		/// <summary>
		/// Joins the comments in ascending sequence order with no separator. Example: {2:"world",
		/// 1:"hello "} sorts the keys to [1,2] and returns "hello world"; an empty table returns an
		/// empty string.
		/// </summary>
		private string GetAggregateComment(Hashtable comments)
		{
			ArrayList seqs = new ArrayList();
			foreach(int i in comments.Keys)
			{
				seqs.Add(i);
			}
			seqs.Sort();
			StringBuilder sb = new StringBuilder();
			foreach(int i in seqs)
			{
				sb.Append(comments[i]);
			}

			return sb.ToString();
		}


		/// <summary>
		/// Compares one pair of comments field by field under a header naming the source CommentId.
		/// The header and field lines are appended to Informational only if at least one of
		/// Comment, Sequence or Type differs.
		/// </summary>
		private void DiffPrComment(DiffItem di, PrComment srcPrC, PrComment tgtPrC)
		{
			bool isChanged = false;
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("PrComment: {0}\r\n", srcPrC.CommentId);

			if(srcPrC.Comment != tgtPrC.Comment)
			{
				isChanged = true;
				sb.AppendFormat("\tComment has changed from: \"{0}\" to \"{1}\"\r\n", srcPrC.Comment, tgtPrC.Comment);
				di.Informational.State = DiffState.Changed;
			}

			if(srcPrC.Sequence != tgtPrC.Sequence)
			{
				isChanged = true;
				sb.AppendFormat("\tSequence has changed from: \"{0}\" to \"{1}\"\r\n", srcPrC.Sequence, tgtPrC.Sequence);
				di.Informational.State = DiffState.Changed;
			}

			if(srcPrC.Type!= tgtPrC.Type)
			{
				isChanged = true;
				sb.AppendFormat("\tType has changed from: \"{0}\" to \"{1}\"\r\n", srcPrC.Type, tgtPrC.Type);
				di.Informational.State = DiffState.Changed;
			}

			if(isChanged)
				di.Informational.Description += sb.ToString();
		}


		/// <summary>
		/// Linear search by id that returns the first match, or null when no group in the pack has
		/// that id.
		/// </summary>
		private RuleGroup GetRuleGroupById(string id, ManagementPack mp)
		{
			foreach(RuleGroup rg in mp.RuleGroups)
			{
				if(rg.RuleGroupId == id)
					return rg;
			}

			return null;
		}

		/// <summary>
		/// Linear search of the pack's processing rules by RuleId, returning null when none
		/// matches.
		/// </summary>
		private ProcessingRule GetProcessingRuleById(string id, ManagementPack mp)
		{
			foreach(MpInfoModel.ProcessingRule pr in mp.ProcessingRules)
			{
				if(pr.RuleId == id)
					return pr;
			}

			return null;
		}

		/// <summary>
		/// Linear search of the pack's computer rules by ComputerRuleId, returning null when none
		/// matches.
		/// </summary>
		private ComputerRule GetComputerRuleById(string id, ManagementPack mp)
		{
			foreach(MpInfoModel.ComputerRule cr in mp.ComputerRules)
			{
				if(cr.ComputerRuleId == id)
					return cr;
			}
			return null;
		}

		/// <summary>
		/// Builds the group's path by prefixing the path of the parent that lists it in Members.
		/// Example: with C in B's Members and B in A's Members, the result is "A\B\C\", trailing
		/// separator included; a group that no other group lists yields just its own name with a
		/// backslash.
		/// </summary>
		private string RecursiveGetRgPath(string rgId, ManagementPack mp)
		{
			// The id must exist in mp, or .Name is read from null; Populate only passes ids taken
			// from the same pack.
			string path = GetRuleGroupById(rgId, mp).Name + @"\";
			// Only the first group whose Members contains rgId is used as the parent, and the
			// recursion returns as soon as that parent's path is built.
			foreach(RuleGroup rg in mp.RuleGroups)
			{
				foreach(string member in rg.Members)
				{
					if(member == rgId)
					{
						path = RecursiveGetRgPath(rg.RuleGroupId, mp) + path;
						return path;
					}
						
				}
			}

			return path;
		}
	}
}
