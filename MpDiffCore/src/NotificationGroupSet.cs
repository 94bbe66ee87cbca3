using System;

using MpInfoModel;

namespace MpDiff.Core
{
	public class NotificationGroupSet : DiffSet
	{
		public NotificationGroupSet(string name, bool locMode)
			:base(name, locMode)
		{
		}

		public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
		{
			this.srcMp = srcMp;
			this.tgtMp = tgtMp;

			// create list of all members in source
			foreach (NotificationGroup m in this.srcMp.NotificationGroups)
			{
				DiffItem di = new DiffItem();
				di.Identifier = m.NotificationGroupId;
				di.DisplayName = m.Name;
				di.Source = m;
				items.Add(di.Identifier, di);
			}
			// now match them up with target members
			foreach (NotificationGroup m in this.tgtMp.NotificationGroups)
			{
				if (items.ContainsKey(m.NotificationGroupId))
				{
					DiffItem di = (DiffItem)items[m.NotificationGroupId];
					di.Target = m;
				}
				else
				{
					// this member exists only in target
					DiffItem di = new DiffItem();
					di.Identifier = m.NotificationGroupId;
					di.DisplayName = m.Name;
					di.Target = m;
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
				foreach (NotificationGroup m in this.tgtMp.NotificationGroups)
				{
					if (m.NotificationGroupId == key)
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
				if(di.Functional.State == DiffState.NotApplicable)
				{
					NotificationGroup src = (NotificationGroup)di.Source;
					NotificationGroup tgt = (NotificationGroup)di.Target;

					if (src.ClassId != tgt.ClassId)
					{
						di.Functional.Description +=
							"ClassId has changed " +
							"from \"" + src.ClassId + "\" " +
							"to \"" + tgt.ClassId + "\"" + Environment.NewLine;
						di.Functional.State = DiffState.Changed;
					}
					if (!locMode && src.Name != tgt.Name)
					{
						di.Informational.Description +=
							"Name has changed " +
							"from \"" + src.Name + "\" " +
							"to \"" + tgt.Name + "\"" + Environment.NewLine;
						di.Informational.State = DiffState.Changed;
					}
					// set unchanged is the end, if everthing above are equal it will be
					// marked unchanged
					di.SetUnchanged();
				}
			}
		}
	}
}
