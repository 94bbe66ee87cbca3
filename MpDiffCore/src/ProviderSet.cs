/*
 * Compares the providers of two management packs and records, per provider, what was added,
 * removed or changed. Populate pairs source and target providers by ProviderId into the inherited
 * items table. Entries found only in the target get all four aspects marked Added, and entries
 * found only in the source get them marked Deleted. Populate must run before Diff, which reads
 * those states and the stored Source and Target objects. Diff walks each paired entry through
 * DiffProvider, which compares scalar fields, instances and the optional WMI, performance,
 * timed-event synchronization and event-log sub-providers. Each difference is appended as a
 * CRLF-terminated line to an aspect's Description and sets that aspect to Changed; only Name goes
 * to Informational and everything else goes to Functional.
 */
namespace MpDiff.Core
{
    using System;
    using System.Linq;
    using System.Text;
    using MpInfoModel;

    /// <summary>
    /// Provider-specific DiffSet; the items table and the srcMp and tgtMp fields it fills are
    /// inherited from the base class.
    /// </summary>
    public class ProviderSet : DiffSet
    {
        /// <summary>
        /// Passes name and locMode straight to the base constructor, with no provider-specific
        /// setup.
        /// </summary>
        public ProviderSet(string name, bool locMode) : base(name, locMode) { }

        /// <summary>
        /// Must run before Diff. For example, source providers P1, P2 and target providers P2, P3
        /// give three items: P1 is marked Deleted with only Source set, P2 has both Source and
        /// Target, and P3 is marked Added with only Target set.
        /// </summary>
        public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
        {
            // Keeps both packs on the instance, because the loops below and later calls read
            // Providers through these fields.
            this.srcMp = srcMp;
            this.tgtMp = tgtMp;

            DiffItem di;
            // Seeds one item per source provider, keyed by ProviderId. Because Add is used, the
            // code relies on ProviderId being unique within the source pack.
            foreach (Provider p in this.srcMp.Providers)
            {
                di = new DiffItem();
                di.Identifier = p.ProviderId;
                di.DisplayName = p.Name;
                // Source holds the Provider object itself, and Diff later casts it back to
                // Provider.
                di.Source = p;
                items.Add(di.Identifier, di);
            }
            DiffItem dx;
            foreach (Provider p in this.tgtMp.Providers)
            {
                // When the same ProviderId is in both packs, the existing entry just gains its
                // Target and keeps the states it was constructed with.
                if (items.ContainsKey(p.ProviderId))
                {
                    dx = (DiffItem)items[p.ProviderId];
                    dx.Target = p;
                }
                else
                {
                    // new provider
                    dx = new DiffItem();
                    // A target-only provider becomes an entry with no Source, with every aspect
                    // marked Added so that Diff skips it.
                    dx.Identifier = p.ProviderId;
                    dx.DisplayName = p.Name;
                    dx.Target = p;
                    dx.Informational.State = DiffState.Added;
                    dx.Functional.State = DiffState.Added;
                    dx.Organizational.State = DiffState.Added;
                    dx.Deployment.State = DiffState.Added;
                    items.Add(dx.Identifier, dx);
                }
            }
            bool hit;
            // This second pass finds source-only entries. Entries created in the target loop
            // always find their own provider here and are left alone.
            foreach (string s in items.Keys)
            {
                di = (DiffItem)items[s];
                hit = false;
                // Scans the target providers linearly for each key and does not stop at the first
                // match, so the pass costs keys times target providers comparisons.
                foreach (Provider p in this.tgtMp.Providers)
                {
                    if (p.ProviderId == s)
                    {
                        hit = true;
                    }
                }
                // No target provider carries this id, so the entry has only a Source. All four
                // aspects become Deleted, which also keeps Diff from casting its missing Target.
                if (!hit)
                {
                    // the provider was removed
                    di.Informational.State = DiffState.Deleted;
                    di.Functional.State = DiffState.Deleted;
                    di.Organizational.State = DiffState.Deleted;
                    di.Deployment.State = DiffState.Deleted;
                }
            }
        }

        /// <summary>
        /// Compares Source and Target for each item that Populate left paired.
        /// </summary>
        public override void Diff()
        {
            DiffItem di;
            Provider srcProvider;
            Provider tgtProvider;
            foreach (string key in items.Keys)
            {
                di = (DiffItem)items[key];
                // Only entries whose Functional state is still NotApplicable reach the casts. This
                // keeps Added and Deleted entries, each missing one side, away from them.
                if (di.Functional.State == DiffState.NotApplicable)
                {
                    srcProvider = (Provider)di.Source;
                    tgtProvider = (Provider)di.Target;
                    DiffProvider(di, srcProvider, tgtProvider);
                    // Runs after DiffProvider so that it sees the aspects DiffProvider has already
                    // set to Changed.
                    di.SetUnchanged();
                }
            }
        }

        /// <summary>
        /// Gathers every difference between two providers with the same ProviderId into di. It only
        /// ever moves states to Changed and appends text; it never clears either. Each message is
        /// one line ending in CRLF with both values quoted, and a null value concatenates as an
        /// empty string, so it shows as "".
        /// </summary>
        private void DiffProvider(DiffItem di, Provider src, Provider tgt)
        {
            // ClsId, like Type below, goes through DiffEngine.TrimAllWhitespace on both sides
            // before comparing, while the other scalar fields use plain inequality.
            if (DiffEngine.TrimAllWhitespace(src.ClsId) != DiffEngine.TrimAllWhitespace(tgt.ClsId))
            {
                di.Functional.Description += "ClsId has changed from \"" + src.ClsId + "\" to \"" + tgt.ClsId + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.LogName != tgt.LogName)
            {
                di.Functional.Description += "LogName has changed from \"" + src.LogName + "\" to \"" + tgt.LogName + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.LogType != tgt.LogType)
            {
                di.Functional.Description += "LogType has changed from \"" + src.LogType + "\" to \"" + tgt.LogType + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.IsPredefined != tgt.IsPredefined)
            {
                di.Functional.Description += "IsPredefined has changed from \"" + src.IsPredefined + "\" to \"" + tgt.IsPredefined + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // Name is the only field reported under Informational, so a rename alone leaves
            // Functional untouched.
            if (src.Name != tgt.Name)
            {
                di.Informational.Description += "Name has changed from \"" + src.Name + "\" to \"" + tgt.Name + "\"\r\n";
                di.Informational.State = DiffState.Changed;
            }
            // Type gets the same TrimAllWhitespace treatment as ClsId before the comparison.
            if (DiffEngine.TrimAllWhitespace(src.Type) != DiffEngine.TrimAllWhitespace(tgt.Type))
            {
                di.Functional.Description += "Type has changed from \"" + src.Type + "\" to \"" + tgt.Type + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.CounterName != tgt.CounterName)
            {
                di.Functional.Description += "CounterName has changed from \"" + src.CounterName + "\" to \"" + tgt.CounterName + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ObjectName != tgt.ObjectName)
            {
                di.Functional.Description += "ObjectName has changed from \"" + src.ObjectName + "\" to \"" + tgt.ObjectName + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.Computer != tgt.Computer)
            {
                di.Functional.Description += "Computer has changed from \"" + src.Computer + "\" to \"" + tgt.Computer + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.SampleFrequency != tgt.SampleFrequency)
            {
                di.Functional.Description += "SampleFrequency has changed from \"" + src.SampleFrequency + "\" to \"" + tgt.SampleFrequency + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.CounterType != tgt.CounterType)
            {
                di.Functional.Description += "CounterType has changed from \"" + src.CounterType + "\" to \"" + tgt.CounterType + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ScaleFactor != tgt.ScaleFactor)
            {
                di.Functional.Description += "ScaleFactor has changed from \"" + src.ScaleFactor + "\" to \"" + tgt.ScaleFactor + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ScaleLegend != tgt.ScaleLegend)
            {
                di.Functional.Description += "ScaleLegend has changed from \"" + src.ScaleLegend + "\" to \"" + tgt.ScaleLegend + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }

            // Instances are matched by InstanceName. For example, source A, B and target B, C give
            // "A has been removed", one DiffInstance call for the B pair, and "C has been added".
            bool hit;
            foreach (Instance s in src.Instances)
            {
                hit = false;
                foreach (Instance t in tgt.Instances)
                {
                    if (s.InstanceName == t.InstanceName)
                    {
                        hit = true;
                        DiffInstance(di, s, t);
                        // Stops at the first name match, so when the target has duplicate names
                        // only the first of them is compared.
                        break;
                    }
                }
                if (!hit)
                {
                    // instance has been removed
                    di.Functional.Description += "Instance \"" + s.InstanceName + "\" has been removed.\r\n";
                    di.Functional.State = DiffState.Changed;
                }
            }
            // This reverse pass only finds target names absent from the source. Matched pairs were
            // already compared above, so no pair is compared twice.
            foreach (Instance t in tgt.Instances)
            {
                hit = false;
                foreach (Instance s in src.Instances)
                {
                    if (s.InstanceName == t.InstanceName)
                    {
                        hit = true;
                        break;
                    }
                }
                if (!hit)
                {
                    // instance has been added
                    di.Functional.Description += "Instance \"" + t.InstanceName + "\" has been added.\r\n";
                    di.Functional.State = DiffState.Changed;
                }
            }

            // Each optional sub-provider is handled in three cases: removed, newly present, or
            // present on both sides and compared field by field. When both sides are null, nothing
            // is reported.
            if (src.WMIProvider != null && tgt.WMIProvider == null)
            {
                di.Functional.Description += "WMIProvider is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.WMIProvider != null && src.WMIProvider == null)
            {
                di.Functional.Description += "WMIProvider is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.WMIProvider != null && tgt.WMIProvider != null)
            {
                DiffWMIProvider(di, src.WMIProvider, tgt.WMIProvider);
            }

            if (src.PerformanceProvider != null && tgt.PerformanceProvider == null)
            {
                di.Functional.Description += "PerformanceProvider is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.PerformanceProvider != null && src.PerformanceProvider == null)
            {
                di.Functional.Description += "PerformanceProvider is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.PerformanceProvider != null && tgt.PerformanceProvider != null)
            {
                DiffPerformanceProvider(di, src.PerformanceProvider, tgt.PerformanceProvider);
            }

            // This frequency is read directly from the provider, apart from the synchronization
            // sub-object checked next.
            if (src.TimedEventProviderSampleFrequency != tgt.TimedEventProviderSampleFrequency)
            {
                di.Functional.Description += "TimedEventProviderSampleFrequency has changed from \"" + src.TimedEventProviderSampleFrequency + "\" to \"" + tgt.TimedEventProviderSampleFrequency + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }

            // The null checks come before any member access, so the detailed comparison below only
            // runs when both synchronization objects exist.
            if (src.TimedEventProviderSynchronization != null && tgt.TimedEventProviderSynchronization == null)
            {
                di.Functional.Description += "TimedEventProviderSynchronization is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.TimedEventProviderSynchronization != null && src.TimedEventProviderSynchronization == null)
            {
                di.Functional.Description += "TimedEventProviderSynchronization is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.TimedEventProviderSynchronization != null && tgt.TimedEventProviderSynchronization != null)
            {
                DiffTimedEventProviderSynchronization(di, src.TimedEventProviderSynchronization, tgt.TimedEventProviderSynchronization);
            }

            if (src.EventLogProvider != null && tgt.EventLogProvider == null)
            {
                di.Functional.Description += "EventLogProvider is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.EventLogProvider != null && src.EventLogProvider == null)
            {
                di.Functional.Description += "EventLogProvider is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.EventLogProvider != null && tgt.EventLogProvider != null)
            {
                DiffEventLogProvider(di, src.EventLogProvider, tgt.EventLogProvider);
            }

        }

        /// <summary>
        /// Builds the block in a StringBuilder and appends it to Description only when at least one
        /// field differs, so an unchanged WMI provider adds no text.
        /// </summary>
        private void DiffWMIProvider(DiffItem di, WMIProvider src, WMIProvider tgt)
        {
            bool hit = false;
            StringBuilder sb = new StringBuilder();
            // The header shows the source Namespace even when the namespace changed; the changed
            // line below gives both values.
            sb.AppendFormat("WMIProvider: {0}\r\n", src.Namespace);
            if (src.Namespace != tgt.Namespace)
            {
                hit = true;
                sb.AppendFormat("\tNamespace has changed from: \"{0}\" to \"{1}\"\r\n", src.Namespace, tgt.Namespace);
                di.Functional.State = DiffState.Changed;
            }
            if (src.Query != tgt.Query)
            {
                hit = true;
                sb.AppendFormat("\tQuery has changed from: \"{0}\" to \"{1}\"\r\n", src.Query, tgt.Query);
                di.Functional.State = DiffState.Changed;
            }
            if (src.PropertyList != tgt.PropertyList)
            {
                hit = true;
                sb.AppendFormat("\tPropertyList has changed from: \"{0}\" to \"{1}\"\r\n", src.PropertyList, tgt.PropertyList);
                di.Functional.State = DiffState.Changed;
            }
            
            // hit only decides whether the text is added; State was already set to Changed at each
            // difference.
            if (hit) di.Functional.Description += sb.ToString();
        }

        /// <summary>
        /// Follows the same pattern as DiffWMIProvider, a header followed by tab-indented lines,
        /// but with a fixed header and six compared fields.
        /// </summary>
        private void DiffTimedEventProviderSynchronization(DiffItem di, Synchronization src, Synchronization tgt)
        {
            bool hit = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("TimedEventProviderSynchronization:\r\n");
            if (src.ClsID != tgt.ClsID)
            {
                hit = true;
                sb.AppendFormat("\tClsID has changed from: \"{0}\" to \"{1}\"\r\n", src.ClsID, tgt.ClsID);
                di.Functional.State = DiffState.Changed;
            }
            if (src.DayTimeDays != tgt.DayTimeDays)
            {
                hit = true;
                sb.AppendFormat("\tDayTimeDays has changed from: \"{0}\" to \"{1}\"\r\n", src.DayTimeDays, tgt.DayTimeDays);
                di.Functional.State = DiffState.Changed;
            }
            if (src.DayTimeEndTime != tgt.DayTimeEndTime)
            {
                hit = true;
                sb.AppendFormat("\tDayTimeEndTime has changed from: \"{0}\" to \"{1}\"\r\n", src.DayTimeEndTime, tgt.DayTimeEndTime);
                di.Functional.State = DiffState.Changed;
            }
            if (src.DayTimeStartTime != tgt.DayTimeStartTime)
            {
                hit = true;
                sb.AppendFormat("\tDayTimeStartTime has changed from: \"{0}\" to \"{1}\"\r\n", src.DayTimeStartTime, tgt.DayTimeStartTime);
                di.Functional.State = DiffState.Changed;
            }
            if (src.DayTimeInRange != tgt.DayTimeInRange)
            {
                hit = true;
                sb.AppendFormat("\tDayTimeInRange has changed from: \"{0}\" to \"{1}\"\r\n", src.DayTimeInRange, tgt.DayTimeInRange);
                di.Functional.State = DiffState.Changed;
            }
            if (src.Property != tgt.Property)
            {
                hit = true;
                sb.AppendFormat("\tProperty has changed from: \"{0}\" to \"{1}\"\r\n", src.Property, tgt.Property);
                di.Functional.State = DiffState.Changed;
            }
            
            if (hit) di.Functional.Description += sb.ToString();
        }

        /// <summary>
        /// Checks only LogName, so the header block appears only when that value differs.
        /// </summary>
        private void DiffEventLogProvider(DiffItem di, EventLogProvider src, EventLogProvider tgt)
        {
            bool hit = false;
            StringBuilder sb = new StringBuilder();
            // AppendFormat is called with no arguments here, so it simply appends the header text.
            sb.AppendFormat("EventLogProvider:\r\n");
            if (src.LogName != tgt.LogName)
            {
                hit = true;
                sb.AppendFormat("\tLogName has changed from: \"{0}\" to \"{1}\"\r\n", src.LogName, tgt.LogName);
                di.Functional.State = DiffState.Changed;
            }
            

            if (hit) di.Functional.Description += sb.ToString();
        }
        
        /// <summary>
        /// Callers pass only pairs already matched on InstanceName with ==. The header block is
        /// appended only when AllInstances differs, since that branch is the only one that sets
        /// hit.
        /// </summary>
        private void DiffInstance(DiffItem di, Instance src, Instance tgt)
        {
            bool hit = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Instance:\r\n");
            if (src.InstanceName != tgt.InstanceName)
            {
                sb.AppendFormat("\tInstanceName has changed from: \"{0}\" to \"{1}\"\r\n", src.InstanceName, tgt.InstanceName);
                di.Functional.State = DiffState.Changed;
            }
            
            if (src.AllInstances != tgt.AllInstances)
            {
                hit = true;
                sb.AppendFormat("\tAllInstances has changed from: \"{0}\" to \"{1}\"\r\n", src.AllInstances, tgt.AllInstances);
                di.Functional.State = DiffState.Changed;
            }
            

            if (hit) di.Functional.Description += sb.ToString();
        }

        /// <summary>
        /// Follows the same pattern as the other sub-provider diffs, and adds its own instance
        /// comparison using the same removed, compared and added passes as DiffProvider.
        /// </summary>
        private void DiffPerformanceProvider(DiffItem di, PerformanceProvider src, PerformanceProvider tgt)
        {
            bool hit = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("PerformanceProvider:\r\n");
            if (src.CounterName != tgt.CounterName)
            {
                hit = true;
                sb.AppendFormat("\tCounterName has changed from: \"{0}\" to \"{1}\"\r\n", src.CounterName, tgt.CounterName);
                di.Functional.State = DiffState.Changed;
            }
            if (src.ObjectName != tgt.ObjectName)
            {
                hit = true;
                sb.AppendFormat("\tObjectName has changed from: \"{0}\" to \"{1}\"\r\n", src.ObjectName, tgt.ObjectName);
                di.Functional.State = DiffState.Changed;
            }
            if (src.SampleFrequency != tgt.SampleFrequency)
            {
                hit = true;
                sb.AppendFormat("\tSampleFrequency has changed from: \"{0}\" to \"{1}\"\r\n", src.SampleFrequency, tgt.SampleFrequency);
                di.Functional.State = DiffState.Changed;
            }
            if (src.CounterType != tgt.CounterType)
            {
                hit = true;
                sb.AppendFormat("\tCounterType has changed from: \"{0}\" to \"{1}\"\r\n", src.CounterType, tgt.CounterType);
                di.Functional.State = DiffState.Changed;
            }
            if (src.ScaleFactor != tgt.ScaleFactor)
            {
                hit = true;
                sb.AppendFormat("\tScaleFactor has changed from: \"{0}\" to \"{1}\"\r\n", src.ScaleFactor, tgt.ScaleFactor);
                di.Functional.State = DiffState.Changed;
            }
            if (src.ScaleLegend != tgt.ScaleLegend)
            {
                hit = true;
                sb.AppendFormat("\tScaleLegend has changed from: \"{0}\" to \"{1}\"\r\n", src.ScaleLegend, tgt.ScaleLegend);
                di.Functional.State = DiffState.Changed;
            }
            if (src.IsWildCard != tgt.IsWildCard)
            {
                hit = true;
                sb.AppendFormat("\tIsWildCard has changed from: \"{0}\" to \"{1}\"\r\n", src.IsWildCard, tgt.IsWildCard);
                di.Functional.State = DiffState.Changed;
            }
            if (src.Computer != tgt.Computer)
            {
                hit = true;
                sb.AppendFormat("\tComputer has changed from: \"{0}\" to \"{1}\"\r\n", src.Computer, tgt.Computer);
                di.Functional.State = DiffState.Changed;
            }

            // These instance loops append straight to Description rather than to sb. Their
            // messages, including any DiffInstance block, therefore come before the
            // "PerformanceProvider:" header appended at the end, and they are written even when no
            // field of the sub-provider itself changed.
            bool instancehit;
            foreach (Instance s in src.Instances)
            {
                instancehit = false;
                foreach (Instance t in tgt.Instances)
                {
                    if (s.InstanceName == t.InstanceName)
                    {
                        instancehit = true;
                        DiffInstance(di, s, t);
                        break;
                    }
                }
                if (!instancehit)
                {
                    // instance has been removed
                    di.Functional.Description += "Instance \"" + s.InstanceName + "\" has been removed.\r\n";
                    di.Functional.State = DiffState.Changed;
                }
            }
            foreach (Instance t in tgt.Instances)
            {
                instancehit = false;
                foreach (Instance s in src.Instances)
                {
                    if (s.InstanceName == t.InstanceName)
                    {
                        instancehit = true;
                        break;
                    }
                }
                if (!instancehit)
                {
                    // instance has been added
                    di.Functional.Description += "Instance \"" + t.InstanceName + "\" has been added.\r\n";
                    di.Functional.State = DiffState.Changed;
                }
            }

            // Field differences are appended last, after any instance messages written by the
            // loops above.
            if (hit) di.Functional.Description += sb.ToString();
        }

    }
}
