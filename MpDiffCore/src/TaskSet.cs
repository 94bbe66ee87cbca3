/*
 * Compares the tasks of two management packs and records, for each task, whether it was added,
 * deleted or changed. Populate pairs source and target tasks by TaskId in the inherited items
 * collection and marks one-sided entries Added or Deleted on all four aspects. Diff must run
 * afterwards: it visits only the entries Populate left at NotApplicable and casts their Source and
 * Target back to Task. DiffTask walks one pair field by field and recurses into subtasks. It hands
 * responses to DiffResponse and DiffStateAction, which write indented text into a StringBuilder
 * and erase their own header when nothing differed.
 */
using System.Text;
using MpInfoModel;

namespace MpDiff.Core
{
    /// <summary>
    /// Diff set for management pack tasks, matched across the two packs by TaskId and displayed by
    /// the task Name.
    /// </summary>
    public class TaskSet : DiffSet
    {
        /// <summary>
        /// Both arguments go straight to DiffSet; locMode is read later by DiffTask to decide
        /// whether Name and Description are compared.
        /// </summary>
        public TaskSet(string name, bool locMode)
            : base(name, locMode)
        {
        }

        public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
        {
            this.srcMp = srcMp;
            this.tgtMp = tgtMp;

            //Put the src item into the DiffSet
            foreach (Task t in srcMp.Tasks)
            {
                // At this point the entry has only a source; its aspect states are not touched
                // here, so an entry that also appears in the target keeps its initial state until
                // Diff.
                DiffItem di = new DiffItem();
                di.Identifier = t.TaskId;
                di.DisplayName = t.Name;
                di.Source = t;
                // Keyed by TaskId, which is the key the target loop below uses to find a task's
                // partner.
                this.items.Add(di.Identifier, di);
            }

            //Take the tgt item and merge it into
            foreach (Task t in tgtMp.Tasks)
            {
                // A TaskId seen in both packs only gets its Target filled in; its states stay as
                // created so that Diff later picks it up for comparison.
                if (items.ContainsKey(t.TaskId))
                {
                    DiffItem di = (DiffItem)items[t.TaskId];
                    di.Target = t;
                }
                else
                {
                    DiffItem di = new DiffItem();
                    di.Identifier = t.TaskId;
                    di.DisplayName = t.Name;
                    di.Target = t;

                    // A target-only task has nothing to compare, so every aspect is marked Added
                    // here, and Diff skips it because Functional is no longer NotApplicable.
                    di.Informational.State = DiffState.Added;
                    di.Functional.State = DiffState.Added;
                    di.Organizational.State = DiffState.Added;
                    di.Deployment.State = DiffState.Added;

                    this.items.Add(di.Identifier, di);
                }
            }

            //indicate which items have been removed
            foreach (string key in this.items.Keys)
            {
                DiffItem di = (DiffItem)items[key];
                // Every key, including those just added from the target, is looked up among the
                // target tasks by a linear scan. Target-only keys are always found, so only
                // source-only tasks end up Deleted. For example, source A,B and target B,C leave A
                // Deleted, C Added and B for Diff.
                bool found = false;
                foreach (Task t in tgtMp.Tasks)
                {
                    if (t.TaskId == key)
                    {
                        found = true;
                    }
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
        /// Must follow Populate. Only entries present in both packs reach DiffTask, since Populate
        /// already moved the Functional state of Added and Deleted entries away from NotApplicable.
        /// </summary>
        public override void Diff()
        {
            //foreach item in the diff, do the real diffing
            foreach (string key in items.Keys)
            {
                DiffItem di = (DiffItem)items[key];
                if (di.Functional.State == DiffState.NotApplicable)
                {
                    // Both casts are safe to rely on here, because an entry still at NotApplicable
                    // was filled from both packs' Tasks in Populate.
                    Task src = (Task)di.Source;
                    Task tgt = (Task)di.Target;
                    DiffTask(di, src, tgt);
                    // Called after all comparisons for the entry, so any aspect DiffTask marked
                    // Changed is already set when it runs.
                    di.SetUnchanged();
                }
            }
        }

        /// <summary>
        /// Each differing field appends a line to the Description of its aspect and sets that
        /// aspect to Changed. States are only raised to Changed here, never reset, so a single
        /// difference is enough. Nested tasks reuse the same DiffItem, so their differences land in
        /// the same descriptions with no marker of nesting level.
        /// </summary>
        private void DiffTask(DiffItem di, Task src, Task tgt)
        {
            if (src.ClsId != tgt.ClsId)
            {
                di.Functional.Description += "ClsId has changed from \"" + src.ClsId + "\" to \"" + tgt.ClsId + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.RunAsync != tgt.RunAsync)
            {
                di.Functional.Description += "RunAsync has changed from \"" + src.RunAsync + "\" to \"" + tgt.RunAsync + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // In loc mode Name and Description are not compared, so differences in that text never
            // mark the Informational aspect Changed.
            if (!locMode && src.Name != tgt.Name)
            {
                di.Informational.Description += "Name has changed from \"" + src.Name + "\" to \"" + tgt.Name + "\"\r\n";
                di.Informational.State = DiffState.Changed;
            }
            if (!locMode && src.Description != tgt.Description)
            {
                di.Informational.Description += "Description has changed from \"" + src.Description + "\" to \"" + tgt.Description + "\"\r\n";
                di.Informational.State = DiffState.Changed;
            }
            if (src.RunMode != tgt.RunMode)
            {
                di.Functional.Description += "RunMode has changed from \"" + src.RunMode + "\" to \"" + tgt.RunMode + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.KpcType != tgt.KpcType)
            {
                di.Functional.Description += "KpcType has changed from \"" + src.KpcType + "\" to \"" + tgt.KpcType + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.TargetClassId != tgt.TargetClassId)
            {
                di.Functional.Description += "TargetClassId has changed from \"" + src.TargetClassId + "\" to \"" + tgt.TargetClassId + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.TargetClassName != tgt.TargetClassName)
            {
                di.Functional.Description += "TargetClassName has changed from \"" + src.TargetClassName + "\" to \"" + tgt.TargetClassName + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.DataItem != tgt.DataItem)
            {
                di.Functional.Description += "DataItem has changed from \"" + src.DataItem + "\" to \"" + tgt.DataItem + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.CmdLine != tgt.CmdLine)
            {
                di.Functional.Description += "CmdLine has changed from \"" + src.CmdLine + "\" to \"" + tgt.CmdLine + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.WorkingDir != tgt.WorkingDir)
            {
                di.Functional.Description += "WorkingDir has changed from \"" + src.WorkingDir + "\" to \"" + tgt.WorkingDir + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }

            // A subtask present on only one side is reported as a single line; only when both
            // sides have one is it compared field by field through the recursive call.
            if (src.RuntimeTask != null && tgt.RuntimeTask == null)
            {
                di.Functional.Description += "RuntimeTask is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.RuntimeTask != null && src.RuntimeTask == null)
            {
                di.Functional.Description += "RuntimeTask is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.RuntimeTask != null && tgt.RuntimeTask != null)
            {
                DiffTask(di, src.RuntimeTask, tgt.RuntimeTask);
            }

            if (src.ConsoleTask != null && tgt.ConsoleTask == null)
            {
                di.Functional.Description += "ConsoleTask is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.ConsoleTask != null && src.ConsoleTask == null)
            {
                di.Functional.Description += "ConsoleTask is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // Same three-way pattern as RuntimeTask: one line if only one side defines it,
            // recursion if both do, nothing if neither does.
            if (src.ConsoleTask != null && tgt.ConsoleTask != null)
            {
                DiffTask(di, src.ConsoleTask, tgt.ConsoleTask);
            }

            if (src.Response != null && tgt.Response == null)
            {
                di.Functional.Description += "Response is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.Response != null && src.Response == null)
            {
                di.Functional.Description += "Response is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.Response != null && tgt.Response != null)
            {
                // A fresh builder is used so that its length tells whether DiffResponse found
                // anything. DiffResponse removes its own header when nothing differs, leaving the
                // builder empty.
                StringBuilder sb = new StringBuilder();
                DiffResponse(di, src.Response, tgt.Response, sb);
                if (sb.Length > 0)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += sb.ToString();
                }
            }
        }

        /// <summary>
        /// Appends to funcDesc a "Response:" header followed by one tab-indented line per
        /// difference. The start length is remembered so that, if no check sets changed, the
        /// builder is cut back and the caller's text is left as it was. Entering with 40
        /// characters, the 11-character header brings it to 51, and with no difference Length is
        /// set back to 40. A null funcDesc is replaced by a local builder the caller never sees.
        /// </summary>
        public static void DiffResponse(DiffItem di, Response src, Response tgt, StringBuilder funcDesc)
        {
            bool changed = false;
            if (funcDesc == null) { funcDesc = new StringBuilder(); }
            int start = funcDesc.Length;
            funcDesc.AppendFormat("Response:\r\n");
            if (src.ClsId != tgt.ClsId)
            {
                changed = true;
                funcDesc.AppendFormat("\tClsId changed from \"{0}\" to \"{1}\".\r\n", src.ClsId, tgt.ClsId);
            }
            if (src.InitialDirectory != tgt.InitialDirectory)
            {
                changed = true;
                funcDesc.AppendFormat("\tInitialDirectory changed from \"{0}\" to \"{1}\".\r\n", src.InitialDirectory, tgt.InitialDirectory);
            }
            if (src.RespondToDuplicates != tgt.RespondToDuplicates)
            {
                changed = true;
                funcDesc.AppendFormat("\tRespondToDuplicates changed from \"{0}\" to \"{1}\".\r\n", src.RespondToDuplicates, tgt.RespondToDuplicates);
            }
            if (src.Command != tgt.Command)
            {
                changed = true;
                funcDesc.AppendFormat("\tCommand changed from \"{0}\" to \"{1}\".\r\n", src.Command, tgt.Command);
            }
            if (src.CommandLine != tgt.CommandLine)
            {
                changed = true;
                funcDesc.AppendFormat("\tCommandLine changed from \"{0}\" to \"{1}\".\r\n", src.CommandLine, tgt.CommandLine);
            }
            if (src.CommandFormatType != tgt.CommandFormatType)
            {
                changed = true;
                funcDesc.AppendFormat("\tCommandFormatType changed from \"{0}\" to \"{1}\".\r\n", src.CommandFormatType, tgt.CommandFormatType);
            }
            if (src.CommandCommandLine != tgt.CommandCommandLine)
            {
                changed = true;
                funcDesc.AppendFormat("\tCommandCommandLine changed from \"{0}\" to \"{1}\".\r\n", src.CommandCommandLine, tgt.CommandCommandLine);
            }
            if (src.PageFormatType != tgt.PageFormatType)
            {
                changed = true;
                funcDesc.AppendFormat("\tPageFormatType changed from \"{0}\" to \"{1}\".\r\n", src.PageFormatType, tgt.PageFormatType);
            }
            if (src.RunAsync != tgt.RunAsync)
            {
                changed = true;
                funcDesc.AppendFormat("\tRunAsync changed from \"{0}\" to \"{1}\".\r\n", src.RunAsync, tgt.RunAsync);
            }
            if (src.Page != tgt.Page)
            {
                changed = true;
                funcDesc.AppendFormat("\tPage changed from \"{0}\" to \"{1}\".\r\n", src.Page, tgt.Page);
            }
            if (src.Email != tgt.Email)
            {
                changed = true;
                funcDesc.AppendFormat("\tEmail changed from \"{0}\" to \"{1}\".\r\n", src.Email, tgt.Email);
            }
            if (src.EmailFormatType != tgt.EmailFormatType)
            {
                changed = true;
                funcDesc.AppendFormat("\tEmailFormatType changed from \"{0}\" to \"{1}\".\r\n", src.EmailFormatType, tgt.EmailFormatType);
            }
            if (src.EmailSubject != tgt.EmailSubject)
            {
                changed = true;
                funcDesc.AppendFormat("\tEmailSubject changed from \"{0}\" to \"{1}\".\r\n", src.EmailSubject, tgt.EmailSubject);
            }
            if (src.EmailMessage != tgt.EmailMessage)
            {
                changed = true;
                funcDesc.AppendFormat("\tEmailMessage changed from \"{0}\" to \"{1}\".\r\n", src.EmailMessage, tgt.EmailMessage);
            }
            if (src.GroupId != tgt.GroupId)
            {
                changed = true;
                funcDesc.AppendFormat("\tGroupId changed from \"{0}\" to \"{1}\".\r\n", src.GroupId, tgt.GroupId);
            }
            if (src.ScriptId != tgt.ScriptId)
            {
                changed = true;
                funcDesc.AppendFormat("\tScriptId changed from \"{0}\" to \"{1}\".\r\n", src.ScriptId, tgt.ScriptId);
            }
            if (src.Location != tgt.Location)
            {
                changed = true;
                funcDesc.AppendFormat("\tLocation changed from \"{0}\" to \"{1}\".\r\n", src.Location, tgt.Location);
            }
            // Nested responses follow the subtask pattern from DiffTask: one line when only one
            // side has the response, otherwise a recursive call into a fresh builder. That
            // builder's output, opened by its own "Response:" header, is appended only when
            // non-empty.
            if (src.NotifyResponse != null && tgt.NotifyResponse == null)
            {
                changed = true;
                funcDesc.Append("\tNotifyResponse is no longer defined.\r\n");
            }
            if (src.NotifyResponse == null && tgt.NotifyResponse != null)
            {
                changed = true;
                funcDesc.Append("\tNotifyResponse is now defined.\r\n");
            }
            if (src.NotifyResponse != null && tgt.NotifyResponse != null)
            {
                StringBuilder sb = new StringBuilder();
                DiffResponse(di, src.NotifyResponse, tgt.NotifyResponse, sb);
                if (sb.Length > 0)
                {
                    changed = true;
                    funcDesc.Append(sb.ToString());
                }
            }
            if (src.ScriptResponse != null && tgt.ScriptResponse == null)
            {
                changed = true;
                funcDesc.Append("\tScriptResponse is no longer defined.\r\n");
            }
            if (src.ScriptResponse == null && tgt.ScriptResponse != null)
            {
                changed = true;
                funcDesc.Append("\tScriptResponse is now defined.\r\n");
            }
            if (src.ScriptResponse != null && tgt.ScriptResponse != null)
            {
                StringBuilder sb = new StringBuilder();
                DiffResponse(di, src.ScriptResponse, tgt.ScriptResponse, sb);
                if (sb.Length > 0)
                {
                    changed = true;
                    funcDesc.Append(sb.ToString());
                }
            }
            if (src.BatchResponse != null && tgt.BatchResponse == null)
            {
                changed = true;
                funcDesc.Append("\tBatchResponse is no longer defined.\r\n");
            }
            if (src.BatchResponse == null && tgt.BatchResponse != null)
            {
                changed = true;
                funcDesc.Append("\tBatchResponse is now defined.\r\n");
            }
            if (src.BatchResponse != null && tgt.BatchResponse != null)
            {
                StringBuilder sb = new StringBuilder();
                DiffResponse(di, src.BatchResponse, tgt.BatchResponse, sb);
                if (sb.Length > 0)
                {
                    changed = true;
                    funcDesc.Append(sb.ToString());
                }
            }
            if (src.StateResponse != null && tgt.StateResponse == null)
            {
                changed = true;
                funcDesc.Append("\tStateResponse is no longer defined.\r\n");
            }
            if (src.StateResponse == null && tgt.StateResponse != null)
            {
                changed = true;
                funcDesc.Append("\tStateResponse is now defined.\r\n");
            }
            if (src.StateResponse != null && tgt.StateResponse != null)
            {
                StringBuilder sb = new StringBuilder();
                DiffResponse(di, src.StateResponse, tgt.StateResponse, sb);
                if (sb.Length > 0)
                {
                    changed = true;
                    funcDesc.Append(sb.ToString());
                }
            }
            // State actions are paired by VariableName. Each source action is compared with the
            // first target action of that name, and the inner loop then stops, so with duplicate
            // names any later target action of the same name is never compared.
            foreach (StateAction srcAction in src.StateActions)
            {
                bool found = false;
                foreach (StateAction tgtAction in tgt.StateActions)
                {
                    if (srcAction.VariableName == tgtAction.VariableName)
                    {
                        found = true;
                        StringBuilder sb = new StringBuilder();
                        DiffStateAction(di, srcAction, tgtAction, sb);
                        if (sb.Length > 0)
                        {
                            changed = true;
                            funcDesc.Append(sb.ToString());
                        }
                        break;
                    }
                }
                // A source action with no target action of the same name is reported as deleted,
                // without the tab indent the field lines use.
                if (!found)
                {
                    changed = true;
                    funcDesc.AppendFormat("StateAction \"{0}\" was deleted.\r\n", srcAction.VariableName);
                }
            }
            // The reverse pass only looks for target names that are absent from the source; pairs
            // found in both were already compared in the loop above.
            foreach (StateAction tgtAction in tgt.StateActions)
            {
                bool found = false;
                foreach (StateAction srcAction in src.StateActions)
                {
                    if (tgtAction.VariableName == srcAction.VariableName)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    funcDesc.AppendFormat("StateAction \"{0}\" was added.\r\n", tgtAction.VariableName);
                }
            }
            // Every appended difference, nested ones included, sets changed, so the header
            // survives only when at least one line was written below it.
            if (!changed) { funcDesc.Length = start; }
        }

        /// <summary>
        /// Uses the same header-and-rollback scheme as DiffResponse for a pair of state actions, so
        /// the caller's builder grows only when Operation, Value or Occurrences differ.
        /// </summary>
        public static void DiffStateAction(DiffItem di, StateAction src, StateAction tgt, StringBuilder desc)
        {
            bool changed = false;
            if (desc == null) { desc = new StringBuilder(); }
            int start = desc.Length;
            desc.AppendFormat("StateAction:\r\n");
            if (src.Operation != tgt.Operation)
            {
                changed = true;
                desc.AppendFormat("\tOperation has changed from \"{0}\" to \"{1}\".\r\n", src.Operation, tgt.Operation);
            }
            if (src.Value != tgt.Value)
            {
                changed = true;
                desc.AppendFormat("\tValue has changed from \"{0}\" to \"{1}\".\r\n", src.Value, tgt.Value);
            }
            if (src.Occurrences != tgt.Occurrences)
            {
                changed = true;
                desc.AppendFormat("\tOccurrences has changed from \"{0}\" to \"{1}\".\r\n", src.Occurrences, tgt.Occurrences);
            }
            if (!changed) { desc.Length = start; }
        }
    }
}
