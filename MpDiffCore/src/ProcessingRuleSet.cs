/*
 * Compares the processing rules of a source and a target management pack, matching them by RuleId.
 * Populate must run first: it builds one DiffItem per rule ID found in either pack and marks
 * target-only rules Added and source-only rules Deleted in all four categories. Diff then compares
 * every rule present in both packs through DiffProcessingRule. That method appends readable change
 * lines to the Functional or Informational description and sets that category to Changed. Nested
 * threshold, collection, consolidation and filter rules are compared recursively into the same
 * DiffItem, and locMode skips comparing names, alert descriptions and aggregated comment text.
 */
using System;
using System.Text;
using System.Collections;
using MpInfoModel;

namespace MpDiff.Core
{
    /// <summary>
    /// Diff set for processing rules; keys in the inherited items collection are rule IDs, and each
    /// value is a DiffItem holding the source rule, the target rule, or both.
    /// </summary>
    public class ProcessingRuleSet : DiffSet
    {
        public ProcessingRuleSet(string name, bool locMode) : base(name, locMode) {}
        /// <summary>
        /// Fills items from both packs in three passes: source rules, then target rules (pairing or
        /// adding), then a pass that flags keys with no target rule as Deleted.
        /// </summary>
        public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
        {
            this.srcMp = srcMp;
            this.tgtMp = tgtMp;

            // Every source rule gets its own entry, so a rule's ID must be unique within the
            // source pack to get one entry per rule.
            foreach (ProcessingRule pr in this.srcMp.ProcessingRules)
            {
                DiffItem di = new DiffItem();
                di.Identifier = pr.RuleId;
                // The display name is resolved against the source pack, so a rule present in both
                // packs shows its source group path; it is null when no rule group lists the rule.
                di.DisplayName = GetFullPrName(pr.RuleId, this.srcMp);
                di.Source = pr;
                items.Add(di.Identifier, di);
            }
            foreach (ProcessingRule pr in this.tgtMp.ProcessingRules)
            {
                // A rule found in both packs only gets its Target attached; its states are left as
                // created so that Diff will pick it up later.
                if (items.ContainsKey(pr.RuleId))
                {
                    DiffItem di = (DiffItem)items[pr.RuleId];
                    di.Target = pr;
                }
                else
                {
                    // Target-only rule: it gets all four categories set to Added, and its display
                    // name comes from the target pack because there is no source rule.
                    DiffItem di = new DiffItem();
                    di.Identifier = pr.RuleId;
                    di.DisplayName = GetFullPrName(pr.RuleId, this.tgtMp);
                    di.Target = pr;
                    di.Informational.State = DiffState.Added;
                    di.Functional.State = DiffState.Added;
                    di.Organizational.State = DiffState.Added;
                    di.Deployment.State = DiffState.Added;

                    items.Add(di.Identifier, di);
                }
            }

            // Entries added from the target pack always match here. Only source-only entries end
            // up Deleted. Each key triggers a full scan of the target rules, so the pass costs
            // keys × target rules comparisons.
            foreach(string key in items.Keys)
            {
                DiffItem di = (DiffItem)items[key];
                bool found = false;
                foreach(ProcessingRule pr in this.tgtMp.ProcessingRules)
                {
                    if (pr.RuleId == key)
                    {
                        found = true;
                    }
                }
                if (found == false)
                {
                    di.Informational.State = DiffState.Deleted;
                    di.Functional.State = DiffState.Deleted;
                    di.Organizational.State = DiffState.Deleted;
                    di.Deployment.State = DiffState.Deleted;
                }
            }
        }
        /// <summary>
        /// Only items whose Functional state is NotApplicable are compared. Added and Deleted
        /// entries fail this check, and every remaining entry had both Source and Target assigned
        /// in Populate.
        /// </summary>
        public override void Diff()
        {
            foreach (string key in items.Keys)
            {
                DiffItem di = (DiffItem)items[key];
                if (di.Functional.State == DiffState.NotApplicable)
                {
                    ProcessingRule s = (ProcessingRule)di.Source;
                    ProcessingRule t = (ProcessingRule)di.Target;

                    DiffProcessingRule(di, s, t);

                    // Called only after DiffProcessingRule has recorded every Changed state for
                    // this item.
                    di.SetUnchanged();
                }
            }
        }

        /// <summary>
        /// Compares one source/target rule pair field by field and writes into di. States are only
        /// ever set to Changed here, never reset, so a single difference anywhere, including in a
        /// nested rule, marks the whole category. Nested rules recurse with the same di, so their
        /// lines are appended without any prefix and read as if they belonged to the parent.
        /// </summary>
        private void DiffProcessingRule(DiffItem di, ProcessingRule src, ProcessingRule tgt)
        {
            if (src.ClsId != tgt.ClsId)
            {
                di.Functional.Description += "ClsId has changed from \"" + src.ClsId + "\" to \"" + tgt.ClsId + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigOwner != tgt.AlertConfigOwner)
            {
                di.Functional.Description += "AlertConfigOwner has changed from \"" + src.AlertConfigOwner + "\" to \"" + tgt.AlertConfigOwner + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.CustomField1 != tgt.CustomField1)
            {
                di.Functional.Description += "CustomField1 has changed from \"" + src.CustomField1 + "\" to \"" + tgt.CustomField1 + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.RuleOverride != tgt.RuleOverride)
            {
                di.Functional.Description += "RuleOverride has changed from \"" + src.RuleOverride + "\" to \"" + tgt.RuleOverride + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // The three Analyzer checks cover removal, addition and both present. When both are
            // null, nothing is reported.
            if (src.Analyzer != null && tgt.Analyzer == null)
            {
                di.Functional.Description += "Analyzer is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.Analyzer != null && src.Analyzer == null)
            {
                di.Functional.Description += "Analyzer is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.Analyzer != null && tgt.Analyzer != null)
            {
                DiffAnalyzer(src.Analyzer, tgt.Analyzer, di);
            }
            if (src.AuthorInfoEnabled != tgt.AuthorInfoEnabled)
            {
                di.Functional.Description += "AuthorInfoEnabled has changed from \"" + src.AuthorInfoEnabled + "\" to \"" + tgt.AuthorInfoEnabled + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AuthorInfoDeleted != tgt.AuthorInfoDeleted)
            {
                di.Functional.Description += "AuthorInfoDeleted has changed from \"" + src.AuthorInfoDeleted + "\" to \"" + tgt.AuthorInfoDeleted + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // With locMode set, a changed rule Name is not reported at all.
            if (locMode == false)
            {
                if (src.Name != tgt.Name)
                {
                    di.Informational.Description += "Name has changed from \"" + src.Name + "\" to \"" + tgt.Name + "\"\r\n";
                    di.Informational.State = DiffState.Changed;
                }
            }
            if (src.Parameters != tgt.Parameters)
            {
                di.Functional.Description += "Parameters has changed from \"" + src.Parameters + "\" to \"" + tgt.Parameters + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.RuleType != tgt.RuleType)
            {
                di.Functional.Description += "RuleType has changed from \"" + src.RuleType + "\" to \"" + tgt.RuleType + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ProviderId != tgt.ProviderId)
            {
                di.Functional.Description += "ProviderId has changed from \"" + src.ProviderId + "\" to \"" + tgt.ProviderId + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.FilterType != tgt.FilterType)
            {
                di.Functional.Description += "FilterType has changed from \"" + src.FilterType + "\" to \"" + tgt.FilterType + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // Criteria are paired by Property, and the first target with the same Property is the
            // one compared. For example, source criteria on properties P and Q against target
            // criteria on P alone give a field diff for P plus "Criteria "Q" has been deleted.".
            foreach (Criteria srcCrit in src.Criteria)
            {
                bool found = false;
                foreach (Criteria tgtCrit in tgt.Criteria)
                {
                    if (srcCrit.Property == tgtCrit.Property)
                    {
                        found = true;
                        DiffCriteria(di, srcCrit, tgtCrit);
                        break;
                    }
                }
                if (found == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "Criteria \"" + srcCrit.Property.ToString() + "\" has been deleted.\r\n";
                }
            }
            // This reverse pass only reports additions; pairs that matched were already compared
            // in the loop above.
            foreach (Criteria tgtCrit in tgt.Criteria)
            {
                bool found = false;
                foreach (Criteria srcCrit in src.Criteria)
                {
                    if (srcCrit.Property == tgtCrit.Property)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "Criteria \"" + tgtCrit.Property.ToString() + "\" has been added.\r\n";
                }
            }
            // Responses have no key, so they are paired by content. A target response matches a
            // source response when TaskSet.DiffResponse writes nothing into the scratch builder.
            // matchedResps stops one target response from being claimed twice. For example, source
            // [A, A] against target [A] reports one deletion. An edited response therefore appears
            // as one deleted plus one added, not as a change.
            ArrayList matchedResps = new ArrayList();
            foreach (Response srcResp in src.Responses)
            {
                bool foundResp = false;
                foreach (Response tgtResp in tgt.Responses)
                {
                    if (matchedResps.Contains(tgtResp))
                    {
                        continue;
                    }
                    // A new builder for each pair means a non-empty result reflects only this
                    // pair, not earlier comparisons.
                    StringBuilder tempTbDesc = new StringBuilder();
                    TaskSet.DiffResponse(di, srcResp, tgtResp, tempTbDesc);
                    if (tempTbDesc.Length == 0)
                    {
                        foundResp = true;
                        matchedResps.Add(tgtResp);
                        break;
                    }
                }
                if (foundResp == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "A response has been deleted.\r\n";
                }
            }
            // Any target response not claimed by a source response in the loop above is reported
            // as added.
            foreach (Response tgtResp in tgt.Responses)
            {
                if (matchedResps.Contains(tgtResp) == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "A response has been added.\r\n";
                }
            }
            if (src.KnowledgeBaseId != tgt.KnowledgeBaseId)
            {
                di.Functional.Description += "KnowledgeBaseId has changed from \"" + src.KnowledgeBaseId + "\" to \"" + tgt.KnowledgeBaseId + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.KpcType != tgt.KpcType)
            {
                di.Functional.Description += "KpcType has changed from \"" + src.KpcType + "\" to \"" + tgt.KpcType + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.GenerateAlert != tgt.GenerateAlert)
            {
                di.Functional.Description += "GenerateAlert has changed from \"" + src.GenerateAlert + "\" to \"" + tgt.GenerateAlert + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigSeverity != tgt.AlertConfigSeverity)
            {
                di.Functional.Description += "AlertConfigSeverity has changed from \"" + src.AlertConfigSeverity + "\" to \"" + tgt.AlertConfigSeverity + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigResolutionState != tgt.AlertConfigResolutionState)
            {
                di.Functional.Description += "AlertConfigResolutionState has changed from \"" + src.AlertConfigResolutionState + "\" to \"" + tgt.AlertConfigResolutionState + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigServerRole != tgt.AlertConfigServerRole)
            {
                di.Functional.Description += "AlertConfigServerRole has changed from \"" + src.AlertConfigServerRole + "\" to \"" + tgt.AlertConfigServerRole + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigServerRoleInstance != tgt.AlertConfigServerRoleInstance)
            {
                di.Functional.Description += "AlertConfigServerRoleInstance has changed from \"" + src.AlertConfigServerRoleInstance + "\" to \"" + tgt.AlertConfigServerRoleInstance + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigSubGroupRole != tgt.AlertConfigSubGroupRole)
            {
                di.Functional.Description += "AlertConfigSubGroupRole has changed from \"" + src.AlertConfigSubGroupRole + "\" to \"" + tgt.AlertConfigSubGroupRole + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.AlertConfigSource != tgt.AlertConfigSource)
            {
                di.Functional.Description += "AlertConfigSource has changed from \"" + src.AlertConfigSource + "\" to \"" + tgt.AlertConfigSource + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // Skipped under locMode like Name, but when it differs it is recorded under
            // Functional, not Informational.
            if (locMode == false)
            {
                if (src.AlertConfigDescription != tgt.AlertConfigDescription)
                {
                    di.Functional.Description += "AlertConfigDescription has changed from \"" + src.AlertConfigDescription + "\" to \"" + tgt.AlertConfigDescription + "\"\r\n";
                    di.Functional.State = DiffState.Changed;
                }
            }
            if (src.AlertSuppression != tgt.AlertSuppression)
            {
                di.Functional.Description += "AlertSuppression has changed from \"" + src.AlertSuppression + "\" to \"" + tgt.AlertSuppression + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ConsolidationPeriod != tgt.ConsolidationPeriod)
            {
                di.Functional.Description += "ConsolidationPeriod has changed from \"" + src.ConsolidationPeriod + "\" to \"" + tgt.ConsolidationPeriod + "\"\r\n";
                di.Functional.State = DiffState.Changed;
            }
            // Severity criteria are paired by their Criteria value, and DiffSeverityCriteria
            // compares only the Severity of a pair.
            foreach (SeverityCriteria srcSc in src.AlertConfigSeverityCriteria)
            {
                bool found = false;
                foreach (SeverityCriteria tgtSc in tgt.AlertConfigSeverityCriteria)
                {
                    if (srcSc.Criteria == tgtSc.Criteria)
                    {
                        DiffSeverityCriteria(di, srcSc, tgtSc);
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "SeverityCriteria \"" + srcSc.Criteria + "\"has been deleted.\r\n";
                }
            }
            foreach (SeverityCriteria tgtSc in tgt.AlertConfigSeverityCriteria)
            {
                bool found = false;
                foreach (SeverityCriteria srcSc in src.AlertConfigSeverityCriteria)
                {
                    if (tgtSc.Criteria == srcSc.Criteria)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "SeverityCriteria \"" + tgtSc.Criteria + "\"has been added.\r\n";
                }
            }
            // Suppression properties are compared as plain string sets, so order and repeats are
            // ignored. For example, [a, b] against [b, a] reports nothing, and so does [a, a]
            // against [a].
            foreach (string srcSp in src.SuppressionProperties)
            {
                bool found = false;
                foreach (string tgtSp in tgt.SuppressionProperties)
                {
                    if (srcSp == tgtSp)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "SuppressionProperty \"" + srcSp + "\"has been deleted.\r\n";
                }
            }
            foreach (string tgtSp in tgt.SuppressionProperties)
            {
                bool found = false;
                foreach (string srcSp in src.SuppressionProperties)
                {
                    if (tgtSp == srcSp)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Functional.State = DiffState.Changed;
                    di.Functional.Description += "SuppressionProperty \"" + tgtSp + "\"has been added.\r\n";
                }
            }
            // Comments are paired by CommentId, and all comment differences go to the
            // Informational category.
            foreach (PrComment srcPrC in src.PrComments)
            {
                bool found = false;
                foreach (PrComment tgtPrC in tgt.PrComments)
                {
                    if (srcPrC.CommentId == tgtPrC.CommentId)
                    {
                        DiffPrComment(di, srcPrC, tgtPrC);
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Informational.State = DiffState.Changed;
                    di.Informational.Description += "PrComment \"" + srcPrC.CommentId + "\" has been deleted.\r\n";
                }
            }
            foreach (PrComment tgtPrC in tgt.PrComments)
            {
                bool found = false;
                foreach (PrComment srcPrC in src.PrComments)
                {
                    if (srcPrC.CommentId == tgtPrC.CommentId)
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    di.Informational.State = DiffState.Changed;
                    di.Informational.Description += "PrComment \"" + tgtPrC.CommentId + "\" has been added.\r\n";
                }
            }
            // Besides the per-comment diff above, the comment texts are joined in Sequence order,
            // separately for Type "1" and for all other types, and the joined strings are
            // compared. Sequence must parse as an int, or int.Parse throws. Within one type group
            // a Sequence may appear only once, because Hashtable.Add throws on a duplicate key.
            if (locMode == false)
            {
                Hashtable srcMSPrComments = new Hashtable();
                Hashtable srcCoPrComments = new Hashtable();
                foreach (PrComment pc in src.PrComments)
                {
                    if (pc.Type == "1")
                    {
                        srcMSPrComments.Add(int.Parse(pc.Sequence), pc.Comment);
                    }
                    else
                    {
                        srcCoPrComments.Add(int.Parse(pc.Sequence), pc.Comment);
                    }
                }
                // For example, comments with Sequence 2 "world" and Sequence 1 "hello " give
                // "hello world".
                string srcMSAgComm = GetAggregateComment(srcMSPrComments);
                string srcCoAgComm = GetAggregateComment(srcCoPrComments);

                Hashtable tgtMSPrComments = new Hashtable();
                Hashtable tgtCoPrComments = new Hashtable();
                foreach (PrComment pc in tgt.PrComments)
                {
                    if (pc.Type == "1")
                    {
                        tgtMSPrComments.Add(int.Parse(pc.Sequence), pc.Comment);
                    }
                    else
                    {
                        tgtCoPrComments.Add(int.Parse(pc.Sequence), pc.Comment);
                    }
                }
                string tgtMSAgComm = GetAggregateComment(tgtMSPrComments);
                string tgtCoAgComm = GetAggregateComment(tgtCoPrComments);
                // GetAggregateComment returns an empty string when a pack has no comments of a
                // type, so a type present on only one side is reported as a change from or to "".
                if (string.Compare(srcMSAgComm, tgtMSAgComm) != 0)
                {
                    di.Informational.Description += "PrComment: MS Knowledge has changed from \"" + srcMSAgComm +
                        "\" to \"" + tgtMSAgComm + "\"\r\n";
                    di.Informational.State = DiffState.Changed;
                }
                if (string.Compare(srcCoAgComm, tgtCoAgComm) != 0)
                {
                    di.Informational.Description += "PrComment: Company Knowledge has changed from \"" + srcCoAgComm +
                        "\" to \"" + tgtCoAgComm + "\"\r\n";
                    di.Informational.State = DiffState.Changed;
                }
            }
            // Each nested rule follows the same pattern: report removal or addition, or recurse
            // into DiffProcessingRule when both sides have one. Both null reports nothing.
            if (src.ThresholdRule != null && tgt.ThresholdRule == null)
            {
                di.Functional.Description += "ThresholdRule is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.ThresholdRule != null && src.ThresholdRule == null)
            {
                di.Functional.Description += "ThresholdRule is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ThresholdRule != null && tgt.ThresholdRule != null)
            {
                // The recursion writes into the same di, so nested changes mark the parent item
                // Changed.
                DiffProcessingRule(di, src.ThresholdRule, tgt.ThresholdRule);
            }
            if (src.CollectionRule != null && tgt.CollectionRule == null)
            {
                di.Functional.Description += "CollectionRule is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.CollectionRule != null && src.CollectionRule == null)
            {
                di.Functional.Description += "CollectionRule is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.CollectionRule != null && tgt.CollectionRule != null)
            {
                DiffProcessingRule(di, src.CollectionRule, tgt.CollectionRule);
            }
            if (src.ConsolidationRule != null && tgt.ConsolidationRule == null)
            {
                di.Functional.Description += "ConsolidationRule is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.ConsolidationRule != null && src.ConsolidationRule == null)
            {
                di.Functional.Description += "ConsolidationRule is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.ConsolidationRule != null && tgt.ConsolidationRule != null)
            {
                DiffProcessingRule(di, src.ConsolidationRule, tgt.ConsolidationRule);
            }
            if (src.FilterRule != null && tgt.FilterRule == null)
            {
                di.Functional.Description += "FilterRule is no longer defined\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (tgt.FilterRule != null && src.FilterRule == null)
            {
                di.Functional.Description += "FilterRule is now defined.\r\n";
                di.Functional.State = DiffState.Changed;
            }
            if (src.FilterRule != null && tgt.FilterRule != null)
            {
                DiffProcessingRule(di, src.FilterRule, tgt.FilterRule);
            }
        }

        /// <summary>
        /// Concatenates comment texts in ascending numeric key order. Hashtable enumeration order
        /// is not defined, so the keys are copied and sorted first. For example, {3:"c", 1:"a",
        /// 2:"b"} gives "abc", and an empty table gives "".
        /// </summary>
        private string GetAggregateComment(Hashtable comments)
        {
            ArrayList keys = new ArrayList();
            foreach (int key in comments.Keys)
            {
                keys.Add(key);
            }
            // The keys are boxed ints, so the default comparer sorts them numerically (2 before
            // 10), not as text.
            keys.Sort();
            StringBuilder sb = new StringBuilder();
            foreach (int key in keys)
            {
                sb.Append(comments[key]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares only Severity. The header line is built first but appended only if something
        /// differed, so an unchanged pair adds no text.
        /// </summary>
        private void DiffSeverityCriteria(DiffItem di, SeverityCriteria src, SeverityCriteria tgt)
        {
            bool changed = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("SeverityCriteria: {0}\r\n", src.Criteria);
            if (src.Severity != tgt.Severity)
            {
                changed = true;
                sb.AppendFormat("\tSeverity changed from \"{0}\" to \"{1}\".\r\n", src.Severity, tgt.Severity);
            }
            if (changed == true)
            {
                di.Functional.State = DiffState.Changed;
                di.Functional.Description += sb.ToString();
            }
        }

        /// <summary>
        /// Builds a block with a "Criteria: &lt;property&gt;" header and one tab-indented line per
        /// differing field. The block is appended and Functional set to Changed only when at least
        /// one field differs.
        /// </summary>
        private void DiffCriteria(DiffItem di, Criteria src, Criteria tgt)
        {
            bool changed = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Criteria: {0}\r\n", src.Property.ToString());
            if (src.ClassId != tgt.ClassId)
            {
                changed = true;
                sb.AppendFormat("\tClassId changed from \"{0}\" to \"{1}\".\r\n", src.ClassId, tgt.ClassId);
            }
            if (src.CompareType != tgt.CompareType)
            {
                changed = true;
                sb.AppendFormat("\tCompareType changed from \"{0}\" to \"{1}\".\r\n", src.CompareType.ToString(), tgt.CompareType.ToString());
            }
            if (src.ValueOrPattern != tgt.ValueOrPattern)
            {
                changed = true;
                sb.AppendFormat("\tValueOrPattern changed from \"{0}\" to \"{1}\".\r\n", src.ValueOrPattern, tgt.ValueOrPattern);
            }
            if (src.StartTime != tgt.StartTime)
            {
                changed = true;
                sb.AppendFormat("\tStartTime changed from \"{0}\" to \"{1}\".\r\n", src.StartTime, tgt.StartTime);
            }
            if (src.EndTime != tgt.EndTime)
            {
                changed = true;
                sb.AppendFormat("\tEndTime changed from \"{0}\" to \"{1}\".\r\n", src.EndTime, tgt.EndTime);
            }
            if (src.Days != tgt.Days)
            {
                changed = true;
                sb.AppendFormat("\tDays changed from \"{0}\" to \"{1}\".\r\n", src.Days, tgt.Days);
            }
            if (src.InRange != tgt.InRange)
            {
                changed = true;
                sb.AppendFormat("\tInRange changed from \"{0}\" to \"{1}\".\r\n", src.InRange, tgt.InRange);
            }
            if (changed == true)
            {
                di.Functional.State = DiffState.Changed;
                di.Functional.Description += sb.ToString();
            }
        }

        /// <summary>
        /// Same header-then-details pattern as DiffCriteria, but it records into the Informational
        /// category. Each differing field sets the state right away, and the text is appended once
        /// at the end.
        /// </summary>
        private void DiffPrComment(DiffItem di, PrComment srcPrC, PrComment tgtPrC)
        {
            bool changed = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("PrComment: {0}\r\n", srcPrC.CommentId);
            if (srcPrC.Comment != tgtPrC.Comment)
            {
                changed = true;
                sb.AppendFormat("\tComment has changed from: \"{0}\" to \"{1}\"\r\n", srcPrC.Comment, tgtPrC.Comment);
                di.Informational.State = DiffState.Changed;
            }
            if (srcPrC.Sequence != tgtPrC.Sequence)
            {
                changed = true;
                sb.AppendFormat("\tSequence has changed from: \"{0}\" to \"{1}\"\r\n", srcPrC.Sequence, tgtPrC.Sequence);
                di.Informational.State = DiffState.Changed;
            }
            if (srcPrC.Type != tgtPrC.Type)
            {
                changed = true;
                sb.AppendFormat("\tType has changed from: \"{0}\" to \"{1}\"\r\n", srcPrC.Type, tgtPrC.Type);
                di.Informational.State = DiffState.Changed;
            }
            if (changed == true)
            {
                di.Informational.Description += sb.ToString();
            }
        }

        /// <summary>
        /// Builds "Group\SubGroup\RuleName" from the first rule group whose RulesMembers lists the
        /// rule. It returns null when no group lists it. prId must belong to a rule in mp, because
        /// a missing rule makes pr null and pr.RuleId would throw. Populate only passes IDs taken
        /// from mp.
        /// </summary>
        private string GetFullPrName(string prId, ManagementPack mp)
        {
            ProcessingRule pr = GetProcessingRuleById(prId, mp);
            foreach (RuleGroup rg in mp.RuleGroups)
            {
                foreach (string member in rg.RulesMembers)
                {
                    if (member == pr.RuleId)
                    {
                        // The group path already ends with a backslash, so the rule name is
                        // appended directly after it.
                        return RecursiveGetRgPath(rg.RuleGroupId, mp) + pr.Name;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks up the group hierarchy: it finds the first group whose Members contain rgId and
        /// prepends that group's path. For example, with Root containing Child, a call for Child
        /// gives "Root\" + "Child\" = "Root\Child\". The recursion stops only at a group no other
        /// group contains, so membership must form a tree. rgId must name an existing group, or
        /// GetRuleGroupById returns null and .Name throws.
        /// </summary>
        private string RecursiveGetRgPath(string rgId, ManagementPack mp)
        {
            string path = GetRuleGroupById(rgId, mp).Name + "\\";
            foreach (RuleGroup rg in mp.RuleGroups)
            {
                bool found = false;
                foreach (string member in rg.Members)
                {
                    if (member == rgId)
                    {
                        path = RecursiveGetRgPath(rg.RuleGroupId, mp) + path;
                        found = true;
                        break;
                    }
                }
                // Only the first parent found is used. The outer loop stops as soon as the inner
                // loop finds one.
                if (found)
                {
                    break;
                }
            }
            return path;
        }

        /// <summary>
        /// Linear search that returns the first group with this ID, or null when none matches.
        /// </summary>
        private RuleGroup GetRuleGroupById(string id, ManagementPack mp)
        {
            foreach (RuleGroup rg in mp.RuleGroups)
            {
                if (rg.RuleGroupId == id)
                {
                    return rg;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search that returns the first rule with this ID, or null when none matches.
        /// </summary>
        private ProcessingRule GetProcessingRuleById(string id, ManagementPack mp)
        {
            foreach (ProcessingRule pr in mp.ProcessingRules)
            {
                if (pr.RuleId == id)
                {
                    return pr;
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the analyzer fields and sets Functional to Changed for each difference. The
        /// block is headed by the source ClsId even when ClsId itself changed, and the text is
        /// appended only when some field differed.
        /// </summary>
        private void DiffAnalyzer(Analyzer src, Analyzer tgt, DiffItem di)
        {
            bool changed = false;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Analyzer: {0}\r\n", src.ClsId);
            if (src.ClsId != tgt.ClsId)
            {
                changed = true;
                sb.AppendFormat("\tClsId has changed from: \"{0}\" to \"{1}\"\r\n", src.ClsId, tgt.ClsId);
                di.Functional.State = DiffState.Changed;
            }
            if (src.Samples != tgt.Samples)
            {
                changed = true;
                sb.AppendFormat("\tSamples has changed from: \"{0}\" to \"{1}\"\r\n", src.Samples, tgt.Samples);
                di.Functional.State = DiffState.Changed;
            }
            if (src.Direction != tgt.Direction)
            {
                changed = true;
                sb.AppendFormat("\tDirection has changed from: \"{0}\" to \"{1}\"\r\n", src.Direction, tgt.Direction);
                di.Functional.State = DiffState.Changed;
            }
            if (src.OverrideName != tgt.OverrideName)
            {
                changed = true;
                sb.AppendFormat("\tOverrideName has changed from: \"{0}\" to \"{1}\"\r\n", src.OverrideName, tgt.OverrideName);
                di.Functional.State = DiffState.Changed;
            }
            if (src.Threshold != tgt.Threshold)
            {
                changed = true;
                sb.AppendFormat("\tThreshold has changed from: \"{0}\" to \"{1}\"\r\n", src.Threshold, tgt.Threshold);
                di.Functional.State = DiffState.Changed;
            }
            if (changed)
            {
                di.Functional.Description += sb.ToString();
            }
        }
    }
}
