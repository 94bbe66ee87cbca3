/*
 * Compares the class definitions of two management packs, keyed by ClassDefinitionId. Populate
 * must run first: it stores both packs, pairs source and target definitions under one DiffItem per
 * identifier, and marks items Added or Deleted. Diff then revisits the paired items and appends a
 * line for each changed field to the Functional or Informational aspect, setting that aspect to
 * Changed. Attributes are matched by AttributeId and compared field by field in
 * DiffClassAttribute.
 */
using System.Text;

using MpInfoModel;

namespace MpDiff.Core
{
	public class ClassDefinitionSet : DiffSet
	{
		/// <summary>
		/// locMode skips every Description comparison here and the attribute Name comparison in
		/// DiffClassAttribute.
		/// </summary>
		public ClassDefinitionSet(string name, bool locMode):base(name, locMode) {}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			DiffItem di;
			
			// First collect keys from source file
			foreach(ClassDefinition cd in this.srcMp.ClassDefinitions)
			{
				di = new DiffItem();
				
				di.Identifier = cd.ClassDefinitionId;
				di.DisplayName = cd.Name;
				di.Source = cd;

				// Each source definition is added under its own identifier, so two source
				// definitions sharing an identifier would reach Add with a key already present.
				items.Add(di.Identifier,di);
			}

			// Now check target file
			DiffItem dx;
			foreach(ClassDefinition cd in this.tgtMp.ClassDefinitions)
			{
				// A known identifier completes the pair by filling Target. Otherwise the item has
				// only Target, and all four aspects become Added.
				if(items.ContainsKey(cd.ClassDefinitionId))
				{
					dx = (DiffItem)items[cd.ClassDefinitionId];
					dx.Target = cd;
				}
				else
				{
					dx = new DiffItem();
				
					dx.Identifier = cd.ClassDefinitionId;
					dx.DisplayName = cd.Name;
					dx.Target = cd;
					dx.Informational.State = DiffState.Added;
					dx.Functional.State = DiffState.Added;
					dx.Organizational.State = DiffState.Added;
					dx.Deployment.State = DiffState.Added;

					items.Add(dx.Identifier,dx);
				}
			}
			// Set rendering mode
			DiffItem dz;
			// A key with no target definition can only have come from the source, so it becomes
			// Deleted. The scan has no break, so it reads the whole target list for every key.
			bool foundClass;
			foreach(string key in items.Keys)
			{
				dz = (DiffItem)items[key];
				foundClass = false;

				foreach(ClassDefinition cd in this.tgtMp.ClassDefinitions)
				{
					if(cd.ClassDefinitionId==key)
					{
						foundClass = true;
					}					
				}

				if(!foundClass)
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
			
			ClassDefinition sourceClassDefinition;
			ClassDefinition targetClassDefinition;
			bool checkSource;
			
			foreach(string key in this.items.Keys)
			{
				di = (DiffItem)this.items[key];

				// Added and Deleted items fail this test, leaving the pairs built in Populate,
				// which have both Source and Target set.
				if(di.Functional.State == DiffState.NotApplicable)
				{
					sourceClassDefinition = (ClassDefinition)di.Source;
					targetClassDefinition = (ClassDefinition)di.Target;

					// Basic elements

					if(sourceClassDefinition.ClassId != targetClassDefinition.ClassId)
					{
						di.Functional.Description += "ClassId has changed from \"" + sourceClassDefinition.ClassId + "\" to \"" +  targetClassDefinition.ClassId + "\"\r\n";
						di.Functional.State = DiffState.Changed;
					}

					// The class Name is compared even in locMode.
					if(sourceClassDefinition.Name != targetClassDefinition.Name)
					{
						di.Informational.Description += "Name has changed from \"" + sourceClassDefinition.Name + "\" to \"" +  targetClassDefinition.Name + "\"\r\n";
						di.Informational.State = DiffState.Changed;
					}

					if(!locMode)
					{
						if(sourceClassDefinition.Description != targetClassDefinition.Description)
						{
							di.Informational.Description += "Description has changed from \"" + sourceClassDefinition.Description + "\" to \"" +  targetClassDefinition.Description + "\"\r\n";
							di.Informational.State = DiffState.Changed;
						}		
					}

					// Class Attributes
					foreach(ClassAttribute sourceClassAttribute in sourceClassDefinition.ClassAttributes)
					{
						// The first target attribute with the same AttributeId is diffed in
						// detail. No match records a removal under Functional.
						checkSource = false;

						foreach(ClassAttribute targetClassAttribute in targetClassDefinition.ClassAttributes)
						{
							if(sourceClassAttribute.AttributeId == targetClassAttribute.AttributeId)
							{
								checkSource = true;
								DiffClassAttribute(di,sourceClassAttribute,targetClassAttribute);
								break;
							}
						}

						if(!checkSource)
						{
							di.Functional.State = DiffState.Changed;	
							di.Functional.Description += "\tClassAttribute \"" + sourceClassAttribute.Name + "\" has been removed.\r\n";							
						}
					}

					bool checkTarget;
					// This pass only reports target attributes that have no source counterpart,
					// because matched pairs were already diffed above.
					foreach(ClassAttribute targetClassAttribute in targetClassDefinition.ClassAttributes)
					{
						checkTarget = false;

						foreach(ClassAttribute sourceClassAttribute in sourceClassDefinition.ClassAttributes)
						{
							if(targetClassAttribute.AttributeId == sourceClassAttribute.AttributeId)
							{
								checkTarget = true;
								break;
							}
						}

						if(!checkTarget)
						{
							di.Functional.State = DiffState.Changed;	
							di.Functional.Description += "\tClassAttribute \"" + targetClassAttribute.Name + "\" has been added.\r\n";							
						}
					}
					
					di.SetUnchanged();
				}
			}
		}

		/// <summary>
		/// Each aspect gets a block headed "ClassAttribute: &lt;source name&gt;", but only if that
		/// aspect changed, so identical attributes add nothing. Example: IsPrimary going from false
		/// to true appends the header plus a tab-indented line, CIsPrimary has changed from "False"
		/// to "True", to Functional.Description.
		/// </summary>
		void DiffClassAttribute(DiffItem di, ClassAttribute src, ClassAttribute tgt)
		{
			bool isFunctional = false;
			bool isInformational = false;

			StringBuilder functionalDelta = new StringBuilder();
			StringBuilder informationalDelta = new StringBuilder();
				
			functionalDelta.AppendFormat("ClassAttribute: {0}\r\n",src.Name);
			informationalDelta.AppendFormat("ClassAttribute: {0}\r\n",src.Name);
			
			if(src.ClassId != tgt.ClassId)
			{
				isFunctional = true;
				functionalDelta.AppendFormat("\tClassId has changed from \"{0}\" to \"{1}\"\r\n",src.ClassId,tgt.ClassId);
				di.Functional.State = DiffState.Changed;
			}
			
			if(!locMode && src.Description != tgt.Description)
			{
				isInformational = true;
				informationalDelta.AppendFormat("\tDescription has changed from \"{0}\" to \"{1}\"\r\n",src.Description,tgt.Description);
				di.Informational.State = DiffState.Changed;
			}
			
			if(!locMode)
			{
				if(src.Name != tgt.Name)
				{
					isInformational = true;
					informationalDelta.AppendFormat("\tName has changed from \"{0}\" to \"{1}\"\r\n",src.Name,tgt.Name);
					di.Informational.State = DiffState.Changed;
				}
			}
			
			if(src.IsPrimary != tgt.IsPrimary)
			{
				isFunctional = true;
				functionalDelta.AppendFormat("\tCIsPrimary has changed from \"{0}\" to \"{1}\"\r\n",src.IsPrimary,tgt.IsPrimary);
				di.Functional.State = DiffState.Changed;
			}
			
			if(src.IsStatus != tgt.IsStatus)
			{
				isFunctional = true;
				functionalDelta.AppendFormat("\tIsStatus has changed from \"{0}\" to \"{1}\"\r\n",src.IsStatus,tgt.IsStatus);
				di.Functional.State = DiffState.Changed;
			}

			// Both blocks are appended only after every field is checked, so one attribute's lines
			// stay together under its header.
			if(isFunctional)
			{
				di.Functional.Description += functionalDelta.ToString();
			}

			if(isInformational)
			{
				di.Informational.Description += informationalDelta.ToString();
			}
		}
	}
}
