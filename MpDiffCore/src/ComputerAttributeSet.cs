/*
 * Compares the computer attributes of two management packs, keyed by AttributeId. Populate pairs
 * source and target attributes under one DiffItem per identifier, marking target-only ones Added
 * and source-only ones Deleted. Diff compares the scalar fields of each paired attribute. Every
 * field except Description is treated as functional.
 */
using System;
using System.IO;

using MpInfoModel;

namespace MpDiff.Core
{
	public class ComputerAttributeSet : DiffSet
	{
		public ComputerAttributeSet(string name, bool locMode):base(name, locMode) {}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			DiffItem di;
			
			// First collect keys from source file
			foreach(ComputerAttribute ca in this.srcMp.ComputerAttributes)
			{
				di = new DiffItem();
				
				di.Identifier = ca.AttributeId;
				di.DisplayName = ca.Name;
				di.Source = ca;

				// Every source attribute gets an item with only Source set. Populate's later
				// passes decide whether it stays paired or becomes Deleted.
				items.Add(di.Identifier,di);
			}

			// Now check target file
			DiffItem dx;
			foreach(ComputerAttribute ca in this.tgtMp.ComputerAttributes)
			{
				// A target attribute either completes an existing pair or starts a new item with
				// all four aspects Added.
				if(items.ContainsKey(ca.AttributeId))
				{
					dx = (DiffItem)items[ca.AttributeId];
					dx.Target = ca;
				}
				else
				{
					dx = new DiffItem();
				
					dx.Identifier = ca.AttributeId;
					dx.DisplayName = ca.Name;
					dx.Target = ca;
					dx.Informational.State = DiffState.Added;
					dx.Functional.State = DiffState.Added;
					dx.Organizational.State = DiffState.Added;
					dx.Deployment.State = DiffState.Added;

					items.Add(dx.Identifier,dx);
				}
			}
			// Set rendering mode
			DiffItem dz;
			bool foundComputerAttribute;
			// The target list is scanned in full for every key, with no early exit. A key it never
			// matches is source-only and becomes Deleted.
			foreach(string key in items.Keys)
			{
				dz = (DiffItem)items[key];
				foundComputerAttribute = false;

				foreach(ComputerAttribute ca in this.tgtMp.ComputerAttributes)
				{
					if(ca.AttributeId==key)
					{
						foundComputerAttribute = true;
					}					
				}

				if(!foundComputerAttribute)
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
			
			ComputerAttribute sourceComputerAttribute;
			ComputerAttribute targetComputerAttribute;
			
			foreach(string key in this.items.Keys)
			{
				di = (DiffItem)this.items[key];

				// Items Populate left with both Source and Target are the only ones reaching this
				// branch, since Added and Deleted items fail the test.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					sourceComputerAttribute = (ComputerAttribute)di.Source;
					targetComputerAttribute = (ComputerAttribute)di.Target;

					// Basic elements

					if(sourceComputerAttribute.ClassId != targetComputerAttribute.ClassId)
					{
						di.Functional.Description += "ClassId has changed from \"" + sourceComputerAttribute.ClassId + "\" to \"" +  targetComputerAttribute.ClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(sourceComputerAttribute.Type != targetComputerAttribute.Type)
					{
						di.Functional.Description += "Type has changed from \"" + sourceComputerAttribute.Type + "\" to \"" +  targetComputerAttribute.Type + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Unlike class definitions, a Name change here is recorded as functional and
					// is checked in locMode too.
					if(sourceComputerAttribute.Name != targetComputerAttribute.Name)
					{
						di.Functional.Description += "Name has changed from \"" + sourceComputerAttribute.Name + "\" to \"" +  targetComputerAttribute.Name + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					if(!locMode)
					{
						if(sourceComputerAttribute.Description != targetComputerAttribute.Description)
						{
							di.Informational.Description += "Description has changed from \"" + sourceComputerAttribute.Description + "\" to \"" +  targetComputerAttribute.Description + "\"\r\n";
							di.Informational.State = DiffState.Changed;
						}
					}
					
					// Path and PathType are compared independently, so changing both appends two
					// separate lines.
					if(sourceComputerAttribute.Path != targetComputerAttribute.Path)
					{
						di.Functional.Description += "Path has changed from \"" + sourceComputerAttribute.Path + "\" to \"" +  targetComputerAttribute.Path + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}
					
					if(sourceComputerAttribute.PathType != targetComputerAttribute.PathType)
					{
						di.Functional.Description += "PathType has changed from \"" + sourceComputerAttribute.PathType + "\" to \"" +  targetComputerAttribute.PathType + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Called after all comparisons for the item.
					di.SetUnchanged();
				}
			}
		}
	}
}
