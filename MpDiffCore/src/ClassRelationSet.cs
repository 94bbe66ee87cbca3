/*
 * Compares the class relations of two management packs, keyed by RelationId, in the same
 * Populate-then-Diff sequence as the other sets. Populate pairs source and target relations in the
 * shared items collection and marks identifiers found on only one side as Added or Deleted. Diff
 * checks the paired relations' class identifiers, relationship type, properties and description.
 * It then matches relation attributes by RelationAttrId, and DiffClassRelationAttribute reports
 * field changes for each matched pair.
 */
using System.Text;

using MpInfoModel;

namespace MpDiff.Core
{
	public class ClassRelationSet : DiffSet
	{
		/// <summary>
		/// locMode suppresses the relation and attribute Description comparisons only; attribute
		/// Name is always compared.
		/// </summary>
		public ClassRelationSet(string name, bool locMode):base(name, locMode) {}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			DiffItem di;

			// First collect keys from source file
			foreach(ClassRelation cr in this.srcMp.ClassRelations)
			{
				di = new DiffItem();
				
				di.Identifier = cr.RelationId;
				// A relation's display name is taken from its Description, not from a name field.
				di.DisplayName = cr.Description;
				di.Source = cr;

				items.Add(di.Identifier,di);
			}

			// Now check target file
			DiffItem dx;
			foreach(ClassRelation cr in this.tgtMp.ClassRelations)
			{
				// A matched identifier only gains its Target. A target-only identifier becomes a
				// new item with all four aspects Added.
				if(items.ContainsKey(cr.RelationId))
				{
					dx = (DiffItem)items[cr.RelationId];
					dx.Target = cr;
				}
				else
				{
					dx = new DiffItem();
				
					dx.Identifier = cr.RelationId;
					dx.DisplayName = cr.Description;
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
			// Identifiers absent from the target pack can only be source-only, so all four aspects
			// become Deleted. Identifiers found in the target keep Added or their untouched state.
			bool foundClassRelation;
			foreach(string key in items.Keys)
			{
				dz = (DiffItem)items[key];
				foundClassRelation = false;

				foreach(ClassRelation cr in this.tgtMp.ClassRelations)
				{
					if(cr.RelationId==key)
					{
						foundClassRelation = true;
					}					
				}

				if(!foundClassRelation)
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
			
			ClassRelation sourceClassRelation;
			ClassRelation targetClassRelation;
			bool checkSource;
			
			foreach(string key in this.items.Keys)
			{
				di = (DiffItem)this.items[key];

				// Only items paired in Populate reach this branch, because Added and Deleted items
				// fail the test, so both casts have an object to work on.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					sourceClassRelation = (ClassRelation)di.Source;
					targetClassRelation = (ClassRelation)di.Target;

					// Basic elements

					if(sourceClassRelation.ClassId != targetClassRelation.ClassId)
					{
						di.Functional.Description += "ClassId has changed from \"" + sourceClassRelation.ClassId + "\" to \"" +  targetClassRelation.ClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}
					
					// Source/Target classes
					if(sourceClassRelation.SourceClassId != targetClassRelation.SourceClassId)
					{
						di.Functional.Description += "SourceClassId has changed from \"" + sourceClassRelation.SourceClassId + "\" to \"" +  targetClassRelation.SourceClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}
					if(sourceClassRelation.TargetClassId != targetClassRelation.TargetClassId)
					{
						di.Functional.Description += "TargetClassId has changed from \"" + sourceClassRelation.TargetClassId + "\" to \"" +  targetClassRelation.TargetClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Relationship type
					if(sourceClassRelation.RelationshipTypeName != targetClassRelation.RelationshipTypeName)
					{
						di.Functional.Description += "RelationshipTypeName has changed from \"" + sourceClassRelation.RelationshipTypeName + "\" to \"" +  targetClassRelation.RelationshipTypeName + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}
					
					// Description
					if(!locMode)
					{
						if(sourceClassRelation.Description != targetClassRelation.Description)
						{
							di.Informational.Description += "Description has changed from \"" + sourceClassRelation.Description + "\" to \"" +  targetClassRelation.Description + "\"\r\n";
							di.Informational.State = DiffState.Changed;
						}
					}
					
					// Relationship properties
					if(sourceClassRelation.RelationshipProperties != targetClassRelation.RelationshipProperties)
					{
						di.Functional.Description += "RelationshipProperties has changed from \"" + sourceClassRelation.RelationshipProperties + "\" to \"" +  targetClassRelation.RelationshipProperties + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// Class Relation Attributes
					foreach(ClassRelationAttribute sourceClassRelationAttribute in sourceClassRelation.ClassRelationAttributes)
					{
						// The first target attribute with an equal RelationAttrId is diffed. With
						// no match the attribute is reported as deleted, with no tab prefix,
						// unlike the class attribute messages.
						checkSource = false;

						foreach(ClassRelationAttribute targetClassRelationAttribute in targetClassRelation.ClassRelationAttributes)
						{
							if(sourceClassRelationAttribute.RelationAttrId == targetClassRelationAttribute.RelationAttrId)
							{
								checkSource = true;
								DiffClassRelationAttribute(di,sourceClassRelationAttribute,targetClassRelationAttribute);
								break;
							}
						}

						if(!checkSource)
						{
							di.Functional.State = DiffState.Changed;	
							di.Functional.Description += "ClassRelationAttribute \"" + sourceClassRelationAttribute.Name + "\" has been deleted.\r\n";							
						}
					}

					bool checkTarget;
					// Matched pairs were already compared above, so this pass only reports
					// attributes present in the target alone.
					foreach(ClassRelationAttribute targetClassRelationAttribute in targetClassRelation.ClassRelationAttributes)
					{
						checkTarget = false;

						foreach(ClassRelationAttribute sourceClassRelationAttribute in sourceClassRelation.ClassRelationAttributes)
						{
							if(targetClassRelationAttribute.RelationAttrId == sourceClassRelationAttribute.RelationAttrId)
							{
								checkTarget = true;
								break;
							}
						}

						if(!checkTarget)
						{
							di.Functional.State = DiffState.Changed;	
							di.Functional.Description += "ClassRelationAttribute \"" + targetClassRelationAttribute.Name + "\" has been added.\r\n";							
						}
					}
					
					di.SetUnchanged();
				}
			}
		}

		/// <summary>
		/// The header "ClassRelationAttribute: &lt;source name&gt;" goes into each block, and a
		/// block is appended only if its flag was set. The informational block is appended before
		/// the functional one, but each goes to its own aspect's Description.
		/// </summary>
		void DiffClassRelationAttribute(DiffItem di, ClassRelationAttribute src, ClassRelationAttribute tgt)
		{
			bool isFunctional = false;
			bool isInformational = false;

			StringBuilder functionalDelta = new StringBuilder();
			StringBuilder informationalDelta = new StringBuilder();
				
			functionalDelta.AppendFormat("ClassRelationAttribute: {0}\r\n",src.Name);
			informationalDelta.AppendFormat("ClassRelationAttribute: {0}\r\n",src.Name);
			
			if(src.ClsId != tgt.ClsId)
			{
				isFunctional = true;
				di.Functional.State = DiffState.Changed;	
				functionalDelta.AppendFormat("\tClsId changed from \"{0}\" to \"{1}\".\r\n",src.ClsId,tgt.ClsId);
			}

			if(src.RelationId != tgt.RelationId)
			{
				isFunctional = true;
				di.Functional.State = DiffState.Changed;	
				functionalDelta.AppendFormat("\tRelationId changed from \"{0}\" to \"{1}\".\r\n",src.RelationId,tgt.RelationId);
			}
				
			// Name is compared in every mode, so a renamed attribute still shows as an
			// informational change in locMode.
			if(src.Name!=tgt.Name)
			{
				isInformational =true;
				di.Informational.State = DiffState.Changed;	
				informationalDelta.AppendFormat("\tName changed from \"{0}\" to \"{1}\".\r\n",src.Name,tgt.Name);
			}

			if(!locMode)
			{
				if(src.Description!=tgt.Description)
				{
					isInformational =true;
					di.Informational.State = DiffState.Changed;	
					informationalDelta.AppendFormat("\tDescription changed from \"{0}\" to \"{1}\".\r\n",src.Description,tgt.Description);
				}
			}

			if(isInformational)
			{
				di.Informational.Description += informationalDelta.ToString();
			}

			if(isFunctional)
			{
				di.Functional.Description += functionalDelta.ToString();
			}
		}
	}
}
