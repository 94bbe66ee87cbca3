/*
 * Compares the description text of two management packs as a single diff item. Populate wraps both
 * packs in one entry under a fixed identifier, and Diff, run afterwards, records any description
 * difference in the Informational category, then calls SetUnchanged.
 */
using System;

using MpInfoModel;

namespace MpDiff.Core
{
	public class MiscSet : DiffSet
	{
		public MiscSet(string name, bool locMode)
			:base(name, locMode)
		{
		}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			DiffItem root = new DiffItem();

			root.Identifier = "ManagementPackDescription";
			// The display name comes from the source pack only.
			root.DisplayName = srcMp.Description;
			root.Source = srcMp;
			items.Add(root.Identifier, root);

			root.Target = tgtMp;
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
					ManagementPack src = (ManagementPack)di.Source;
					ManagementPack tgt = (ManagementPack)di.Target;

					// Description is the only property compared.
					if (src.Description != tgt.Description)
					{
						di.Informational.Description +=
							"ManagementPack description has changed " +
							"from \"" + src.Description + "\" " +
							"to \"" + tgt.Description + "\"" + Environment.NewLine;
						di.Informational.State = DiffState.Changed;
					}

					di.SetUnchanged();
				}
			}
		}
	}
}
