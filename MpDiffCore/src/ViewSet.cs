/*
 * Compares the views of a source and a target management pack and records the differences in
 * per-view DiffItems. Populate must run first: it keys an item by ViewId for every view, marks
 * target-only views Added and source-only views Deleted in all four aspects (Informational,
 * Functional, Organizational, Deployment), and leaves views found on both sides unmarked. Diff
 * then compares only those unmarked items field by field, appending CRLF-terminated lines to
 * aspect descriptions and setting Changed. Criteria are matched by Id and compared in
 * DiffViewCriteria, which nests the text from the resolution-state and time-range helpers. When
 * locMode is true, Name and Description differences are ignored.
 */
using System.Text;
using MpInfoModel;


/*
 *      View:
 *          Id
 *          Name
 *          Description
 *          ClassId
 *          ViewType
 *          ViewData
 *          IsPublic
 *          Criteria
 */
namespace MpDiff.Core
{
    /// <summary>
    /// Items live in the inherited items collection keyed by ViewId; srcMp, tgtMp and locMode are
    /// inherited fields as well.
    /// </summary>
    public class ViewSet : DiffSet 
    {
        /// <summary>
        /// locMode set to true makes Diff skip the Name and Description checks.
        /// </summary>
        public ViewSet(string name, bool locMode) : base(name, locMode) { }

        
        /// <summary>
        /// Must be called before Diff, since Diff reads the Source and Target references and the
        /// Added/Deleted states set here.
        /// </summary>
        public override void Populate(ManagementPack srcMp, ManagementPack tgtMp) 
        {
            this.srcMp = srcMp;
            this.tgtMp = tgtMp;
            
            // populate item dictionary with items from source MP
            foreach (View v in srcMp.Views)
            {
                DiffItem di = new DiffItem();
                di.Identifier = v.ViewId;
                di.DisplayName = v.Name;
                di.Source = v;
                items.Add(di.Identifier, di);
            }

            // add target items.  Any added target items are marked as Added.
            foreach (View v2 in tgtMp.Views)
            {
                DiffItem di;
                // A matching ViewId attaches the target view to the existing item and leaves its
                // states as they were.
                if (items.ContainsKey(v2.ViewId))
                {
                    di = (DiffItem)items[v2.ViewId];
                    di.Target = v2;
                }
                else
                {
                    // A view found only in the target has no Source; all four aspects are marked
                    // Added, which keeps Diff from comparing it.
                    di = new DiffItem();
                    di.Identifier = v2.ViewId;
                    di.DisplayName = v2.Name;
                    di.Target = v2;
                    di.Informational.State = DiffState.Added;
                    di.Functional.State = DiffState.Added;
                    di.Organizational.State = DiffState.Added;
                    di.Deployment.State = DiffState.Added;
                    items.Add(di.Identifier, di);
                }
            }

            // find deleted
            foreach (string sid in items.Keys)
            {
                DiffItem di = (DiffItem)items[sid];
                bool found = false;
                // Linear scan of the target views for each key, so the cost grows with the number
                // of items times the number of target views.
                foreach (View v2 in tgtMp.Views)
                {
                    if (v2.ViewId == sid)
                        found = true;
                }
                if (!found)
                {
                    di.Informational.State = DiffState.Deleted;
                    di.Functional.State = DiffState.Deleted;
                    di.Organizational.State = DiffState.Deleted;
                    di.Deployment.State = DiffState.Deleted;
                }
            }
        }


        /// <summary>
        /// Compares each item present on both sides and accumulates change text per aspect; items
        /// already marked Added or Deleted are left alone.
        /// </summary>
        public override void Diff()
        {
            foreach (string sid in items.Keys)
            {
                DiffItem di = (DiffItem)items[sid];
                // Only items Populate left unmarked reach this branch, so both Source and Target
                // are set here.
                if (di.Functional.State == DiffState.NotApplicable)
                {
                    View v1 = (View)di.Source;
                    View v2 = (View)di.Target;

                    if (v1.ClassId != v2.ClassId)
                    {
                        // Example: a ClassId going from "A" to "B" appends the line ClassId has
                        // changed from "A" to "B" and sets Functional to Changed.
                        di.Functional.Description += "ClassId has changed from \"" + v1.ClassId + "\" to \"" + v2.ClassId + "\"\r\n";
                        di.Functional.State = DiffState.Changed;
                    }
                    // A Name difference is written to both the Functional and the Organizational
                    // aspects.
                    if (!locMode && v1.Name != v2.Name)
                    {
                        di.Functional.Description += "Name has changed from \"" + v1.Name + "\" to \"" + v2.Name + "\"\r\n";
                        di.Functional.State = DiffState.Changed;
                        di.Organizational.Description += "Name has changed from \"" + v1.Name + "\" to \"" + v2.Name + "\"\r\n";
                        di.Organizational.State = DiffState.Changed;
                    }
                    // A Description difference touches only the Informational aspect.
                    if (!locMode && v1.Description != v2.Description)
                    {
                        di.Informational.Description += "Description has changed from \"" + v1.Description + "\" to \"" + v2.Description + "\"\r\n";
                        di.Informational.State = DiffState.Changed;
                    }
                    if (v1.ViewType != v2.ViewType)
                    {
                        di.Functional.Description += "ViewType has changed from \"" + v1.ViewType + "\" to \"" + v2.ViewType + "\"\r\n";
                        di.Functional.State = DiffState.Changed;
                    }
                    if (v1.ViewData != v2.ViewData)
                    {
                        di.Functional.Description += "ViewData has changed from \"" + v1.ViewData + "\" to \"" + v2.ViewData + "\"\r\n";
                        di.Functional.State = DiffState.Changed;
                    }
                    if (v1.IsPublic != v2.IsPublic)
                    {
                        di.Functional.Description += "IsPublic has changed from \"" + v1.IsPublic + "\" to \"" + v2.IsPublic + "\"\r\n";
                        di.Functional.State = DiffState.Changed;
                    }

                    // Criteria
                    foreach (ViewCriteria vc1 in v1.Criteria)
                    {
                        bool found = false;
                        foreach (ViewCriteria vc2 in v2.Criteria)
                        {
                            if (vc1.Id == vc2.Id)
                            {
                                found = true;
                                DiffViewCriteria(di, vc1, vc2);
                                break;
                            }
                        }
                        // No target criterion shares this Id, so the criterion is reported as
                        // deleted rather than compared.
                        if (!found)
                        {
                            di.Functional.State = DiffState.Changed;
                            di.Functional.Description += "Criteria \"" + vc1.Id + "\" has been deleted.\r\n";
                        }
                    }
                    // This reverse pass only reports target criteria with no source counterpart;
                    // matched pairs were already compared in the loop above.
                    foreach (ViewCriteria vc2 in v2.Criteria)
                    {
                        bool found = false;
                        foreach (ViewCriteria vc1 in v1.Criteria)
                        {
                            if (vc1.Id == vc2.Id)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            di.Functional.State = DiffState.Changed;
                            di.Functional.Description += "Criteria \"" + vc2.Id + "\" has been added.\r\n";
                        }
                    }
                    // Runs last for the item, after every comparison has had a chance to set a
                    // Changed state.
                    di.SetUnchanged();
                }
            }
        }


        /// <summary>
        /// Builds a block headed "Criteria: Id" with one tab-indented line per difference and
        /// appends it to Functional only if something differed; otherwise the header is discarded.
        /// </summary>
        private void DiffViewCriteria(DiffItem di, ViewCriteria src, ViewCriteria tgt)
        {
            bool changed = false;
            StringBuilder desc = new StringBuilder();

            desc.AppendFormat("Criteria: {0}\r\n", src.Id);

            // IsEnabled
            if (src.IsEnabled != tgt.IsEnabled)
            {
                changed = true;
                desc.AppendFormat("\tIsEnabled changed from \"{0}\" to \"{1}\"\r\n", src.IsEnabled, tgt.IsEnabled);
            }
            // Three null cases are handled: only the target defines it (now defined), only the
            // source defines it (no longer defined), or both define it (detailed comparison); when
            // both are null, no text is produced.
            if (src.ResolutionState == null && tgt.ResolutionState != null)
            {
                changed = true;
                desc.AppendFormat("\tResolutionState is now defined.\r\n");
            }
            if (src.ResolutionState != null && tgt.ResolutionState == null)
            {
                changed = true;
                desc.AppendFormat("\tResolutionState is no longer defined.\r\n");
            }
            if (src.ResolutionState != null && tgt.ResolutionState != null)
            {
                // The helper always replaces this reference and sets it back to null when nothing
                // differs, so a non-null result means at least one change line.
                StringBuilder desc2 = null;
                DiffResolutionState(di, src.ResolutionState, tgt.ResolutionState, ref desc2);
                if (desc2 != null)
                {
                    changed = true;
                    desc.Append(desc2.ToString());
                }
            }

            // Value
            foreach (string s1 in src.Values)
            {
                bool found = false;
                foreach (string s2 in tgt.Values)
                {
                    if (s1 == s2)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("\tValue \"{0}\" has been deleted.\r\n", s1);
                }
            }
            foreach (string s2 in tgt.Values)
            {
                bool found = false;
                foreach (string s1 in src.Values)
                {
                    if (s1 == s2)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("\tValue \"{0}\" has been added.\r\n", s2);
                }
            }

            // After
            if (src.After != tgt.After)
            {
                changed = true;
                desc.AppendFormat("\tAfter changed from \"{0}\" to \"{1}\"\r\n", src.After, tgt.After);
            }
            if (src.ComputerName != tgt.ComputerName)
            {
                changed = true;
                desc.AppendFormat("\tComputerName changed from \"{0}\" to \"{1}\"\r\n", src.ComputerName, tgt.ComputerName);
            }
            if (src.DomainName != tgt.DomainName)
            {
                changed = true;
                desc.AppendFormat("\tDomainName changed from \"{0}\" to \"{1}\"\r\n", src.DomainName, tgt.DomainName);
            }
            if (src.TimeRange == null && tgt.TimeRange != null)
            {
                changed = true;
                desc.AppendFormat("\tTimeRange is now defined.\r\n");
            }
            if (src.TimeRange != null && tgt.TimeRange == null)
            {
                changed = true;
                desc.AppendFormat("\tTimeRange is no longer defined.\r\n");
            }
            if (src.TimeRange != null && tgt.TimeRange != null)
            {
                StringBuilder desc2 = null;
                DiffTimeRange(di, src.TimeRange, tgt.TimeRange, ref desc2);
                if(desc2 != null)
                {
                    changed = true;
                    desc.Append(desc2.ToString());
                }
            }

            // The state and text are committed only when a difference was found, so an identical
            // pair leaves the item untouched.
            if (changed)
            {
                di.Functional.State = DiffState.Changed;
                di.Functional.Description += desc.ToString();
            }
        }


        /// <summary>
        /// Any value the caller passes in desc is discarded; on return desc holds a
        /// "\tResolutionState:" header followed by double-tab change lines, or null if all three
        /// fields match.
        /// </summary>
        private void DiffResolutionState(DiffItem di, ResolutionState src, ResolutionState tgt, ref StringBuilder desc)
        {
            bool changed = false;
            desc = new StringBuilder();

            desc.AppendFormat("\tResolutionState:\r\n");
            if (src.CompareType != tgt.CompareType)
            {
                changed = true;
                desc.AppendFormat("\t\tCompareType has changed from \"{0}\" to \"{1}\".\r\n", src.CompareType, tgt.CompareType);
            }
            if (src.UseCompareWith != tgt.UseCompareWith)
            {
                changed = true;
                desc.AppendFormat("\t\tUseCompareWith has changed from \"{0}\" to \"{1}\".\r\n", src.UseCompareWith, tgt.UseCompareWith);
            }
            if (src.CompareWith != tgt.CompareWith)
            {
                changed = true;
                desc.AppendFormat("\t\tCompareWith has changed from \"{0}\" to \"{1}\".\r\n", src.CompareWith, tgt.CompareWith);
            }
            // A null result is how DiffViewCriteria learns that nothing changed, so a header-only
            // block is never appended.
            if (!changed)
                desc = null;
        }

        /// <summary>
        /// Same pattern as DiffResolutionState: desc is replaced, filled with double-tab lines
        /// under a "\tTimeRange:" header, and set to null when all five fields match.
        /// </summary>
        private void DiffTimeRange(DiffItem di, TimeRange src, TimeRange tgt, ref StringBuilder desc)
        {
            bool changed = false;
            desc = new StringBuilder();

            desc.AppendFormat("\tTimeRange:\r\n");
            if (src.IsDynamic != tgt.IsDynamic)
            {
                changed = true;
                desc.AppendFormat("\t\tIsDynamic has changed from \"{0}\" to \"{1}\".\r\n", src.IsDynamic, tgt.IsDynamic);
            }
            if (src.DynamicTimeRangeValue != tgt.DynamicTimeRangeValue)
            {
                changed = true;
                desc.AppendFormat("\t\tDynamicTimeRangeValue has changed from \"{0}\" to \"{1}\".\r\n", src.DynamicTimeRangeValue, tgt.DynamicTimeRangeValue);
            }
            if (src.DynamicTimeRangeUnits != tgt.DynamicTimeRangeUnits)
            {
                changed = true;
                desc.AppendFormat("\t\tDynamicTimeRangeUnits has changed from \"{0}\" to \"{1}\".\r\n", src.DynamicTimeRangeUnits, tgt.DynamicTimeRangeUnits);
            }
            if (src.Before != tgt.Before)
            {
                changed = true;
                desc.AppendFormat("\t\tBefore has changed from \"{0}\" to \"{1}\".\r\n", src.Before, tgt.Before);
            }
            if (src.After != tgt.After)
            {
                changed = true;
                desc.AppendFormat("\t\tAfter has changed from \"{0}\" to \"{1}\".\r\n", src.After, tgt.After);
            }
            // Returning null keeps an unchanged TimeRange from adding its header to the criteria
            // block.
            if (!changed)
                desc = null;
        }
    }
}
