/*
 * Compares the computer rules of two management packs, keyed by ComputerRuleId. Populate collects
 * source rules, pairs or adds target rules, and marks rules missing from the target as Deleted
 * across all four aspects. Diff compares each paired rule's fields one by one, appending one line
 * per difference. Description is the only informational field, and locMode skips it.
 */
using MpInfoModel;

namespace MpDiff.Core
{
	public class ComputerRuleSet : DiffSet
	{
		public ComputerRuleSet(string name, bool locMode):base(name, locMode) {}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			// First pass: each source rule becomes an item holding only Source. Its aspect states
			// are left as created, so Diff can later tell it apart from Added and Deleted items.
			DiffItem di;
			
			// First collect keys from source file
			foreach(ComputerRule cr in this.srcMp.ComputerRules)
			{
				di = new DiffItem();
				
				di.Identifier = cr.ComputerRuleId;
				di.DisplayName = cr.Name;
				di.Source = cr;

				items.Add(di.Identifier,di);
			}

			// Now check target file
			DiffItem dx;
			foreach(ComputerRule cr in this.tgtMp.ComputerRules)
			{
				// Rules already seen in the source gain their Target. New identifiers are recorded
				// as target-only, with all four aspects Added.
				if(items.ContainsKey(cr.ComputerRuleId))
				{
					dx = (DiffItem)items[cr.ComputerRuleId];
					dx.Target = cr;
				}
				else
				{
					dx = new DiffItem();
				
					dx.Identifier = cr.ComputerRuleId;
					dx.DisplayName = cr.Name;
					dx.Target = cr;
					dx.Informational.State = DiffState.Added;
					dx.Functional.State = DiffState.Added;
					dx.Organizational.State = DiffState.Added;
					dx.Deployment.State = DiffState.Added;

					items.Add(dx.Identifier,dx);
				}
			}
			// Set rendering mode
			DiffItem dz;
			bool foundComputerRule;
			// Each key is checked against every target rule. A key with no match came from the
			// source alone and is marked Deleted.
			foreach(string key in items.Keys)
			{
				dz = (DiffItem)items[key];
				foundComputerRule = false;

				foreach(ComputerRule cr in this.tgtMp.ComputerRules)
				{
					if(cr.ComputerRuleId==key)
					{
						foundComputerRule = true;
					}					
				}

				if(!foundComputerRule)
				{
					dz.Informational.State = DiffState.Deleted;
					dz.Functional.State = DiffState.Deleted;
					dz.Organizational.State = DiffState.Deleted;
					dz.Deployment.State = DiffState.Deleted;
				}
			}
		}

		public override void Diff()
		{
			DiffItem di;
			
			ComputerRule sourceComputerRule;
			ComputerRule targetComputerRule;

			foreach(string key in this.items.Keys)
			{
				di = (DiffItem)this.items[key];

				// Added and Deleted items are skipped. The rules reaching this branch were paired
				// in Populate and carry both Source and Target.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					sourceComputerRule = (ComputerRule)di.Source;
					targetComputerRule = (ComputerRule)di.Target;

					// Basic elements

					if(sourceComputerRule.ClassId != targetComputerRule.ClassId)
					{
						di.Functional.Description += "ClassId has changed from \"" + sourceComputerRule.ClassId + "\" to \"" +  targetComputerRule.ClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Name is a functional change for computer rules and is compared even in
					// locMode.
					if(sourceComputerRule.Name != targetComputerRule.Name)
					{
						di.Functional.Description += "Name has changed from \"" + sourceComputerRule.Name + "\" to \"" +  targetComputerRule.Name + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(sourceComputerRule.AutoConfig != targetComputerRule.AutoConfig)
					{
						di.Functional.Description += "AutoConfig has changed from \"" + sourceComputerRule.AutoConfig + "\" to \"" +  targetComputerRule.AutoConfig + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(!locMode)
					{
						if(sourceComputerRule.Description != targetComputerRule.Description)
						{
							di.Informational.Description += "Description has changed from \"" + sourceComputerRule.Description + "\" to \"" +  targetComputerRule.Description + "\"\r\n";
							di.Informational.State = DiffState.Changed;
						}
					}
					
					// Each field below is appended as its own line, so a rule whose TypeMask and
					// Expression both changed gets two lines in Functional.Description.
					if(sourceComputerRule.TypeMask != targetComputerRule.TypeMask)
					{
						di.Functional.Description += "TypeMask has changed from \"" + sourceComputerRule.TypeMask + "\" to \"" +  targetComputerRule.TypeMask + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(sourceComputerRule.Expression != targetComputerRule.Expression)
					{
						di.Functional.Description += "Expression has changed from \"" + sourceComputerRule.Expression + "\" to \"" +  targetComputerRule.Expression + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(sourceComputerRule.DomainSpec != targetComputerRule.DomainSpec)
					{
						di.Functional.Description += "DomainSpec has changed from \"" + sourceComputerRule.DomainSpec + "\" to \"" +  targetComputerRule.DomainSpec + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(sourceComputerRule.ComputerSpec != targetComputerRule.ComputerSpec)
					{
						di.Functional.Description += "ComputerSpec has changed from \"" + sourceComputerRule.ComputerSpec + "\" to \"" +  targetComputerRule.ComputerSpec + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// The values are written into the message as they convert to text; a bool, for
					// example, shows as "True" or "False".
					if(sourceComputerRule.IsAllComputers != targetComputerRule.IsAllComputers)
					{
						di.Functional.Description += "IsAllComputers has changed from \"" + sourceComputerRule.IsAllComputers + "\" to \"" +  targetComputerRule.IsAllComputers + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Runs last for each paired item, after every field has had its chance to mark
					// an aspect Changed.
					di.SetUnchanged();
				}
			}
		}
	}
}
