/*
 * Compares the diagrams of two management packs and records, per diagram, whether it was added,
 * deleted or changed, with a text description of each change. Populate must run first: it stores
 * both packs and fills the inherited items table keyed by DiagramId, and Diff then walks that
 * table. Diff compares top-level diagram properties itself and hands matched class definitions and
 * class relations to private helpers, which descend through annotations, attributes and shapes.
 * Each nested helper returns its text through an out StringBuilder that is null when nothing
 * differed, so a parent appends child text only for real differences. All change text ends up in
 * the Functional or Informational description of the shared DiffItem.
 */
using System;
using System.Linq;
using System.Text;
using MpInfoModel;

namespace MpDiff.Core
{
    /// <summary>
    /// Diff set for diagrams; the locMode flag passed to the base constructor is read by Diff to
    /// suppress diagram-level Description differences.
    /// </summary>
    public class DiagramSet : DiffSet
    {
        public DiagramSet(string name, Boolean locMode) : base(name, locMode) { }

        /// <summary>
        /// Builds one DiffItem per distinct DiagramId across both packs in three passes. Source
        /// diagrams first create items with Source set. Target diagrams then either fill Target on
        /// a matching item or create an item marked Added. A final pass marks items whose key has
        /// no target diagram as Deleted. Items found in both packs get no state here, which leaves
        /// them for Diff to compare.
        /// </summary>
        public override void Populate(ManagementPack srcMp, ManagementPack tgtMp)
        {
            // The third pass below reads the target pack through this field rather than through
            // the parameter.
            this.srcMp = srcMp;
            this.tgtMp = tgtMp;

            DiffItem di;

            // Every source diagram becomes an item keyed by DiagramId, with its Description as the
            // display name; a second source diagram with the same DiagramId would reach items.Add
            // with a key already present.
            foreach (MpInfoModel.Diagram d in this.srcMp.Diagrams)
            {
                di = new DiffItem();
                di.Identifier = d.DiagramId;
                di.DisplayName = d.Description;
                di.Source = d;
                items.Add(di.Identifier, di);
            }
            foreach (MpInfoModel.Diagram d in this.tgtMp.Diagrams)
            {
                // A matching key means the diagram exists on both sides, so only Target is filled
                // in and no state is assigned; for example id "D1" in both packs ends with Source
                // and Target set and is compared later by Diff.
                if (items.ContainsKey(d.DiagramId))
                {
                    DiffItem item = (DiffItem)items[d.DiagramId];
                    item.Target = d;
                }
                else
                {
                    DiffItem item = new DiffItem();
                    item.Identifier = d.DiagramId;
                    item.DisplayName = d.Description;
                    item.Target = d;
                    // A target-only diagram is new: all four categories are set to Added and
                    // Source is never assigned, and Diff skips it because its Functional state is
                    // no longer NotApplicable.
                    item.Informational.State = DiffState.Added;
                    item.Functional.State = DiffState.Added;
                    item.Organizational.State = DiffState.Added;
                    item.Deployment.State = DiffState.Added;
                    items.Add(item.Identifier, item);
                }
            }
            // Iterates every key, including those just created from the target; those always find
            // their diagram in tgtMp and are left alone. Only item states change inside the loop,
            // never the key set, so the enumeration of items.Keys is not disturbed.
            foreach (string key in items.Keys)
            {
                DiffItem item = (DiffItem)items[key];
                Boolean found = false;
                // Linear scan of the target pack for each key, so this pass costs keys times
                // target diagrams comparisons; found stays true once set, so repeated target ids
                // change nothing.
                foreach (MpInfoModel.Diagram d in this.tgtMp.Diagrams)
                {
                    if (d.DiagramId == key)
                        found = true;
                }
                // A source-only key, for example "D2" missing from the target pack, is marked
                // Deleted in all four categories, which also makes Diff skip it since it has no
                // Target to compare.
                if (!found)
                {
                    item.Informational.State = DiffState.Deleted;
                    item.Functional.State = DiffState.Deleted;
                    item.Organizational.State = DiffState.Deleted;
                    item.Deployment.State = DiffState.Deleted;
                }
            }
        }

        /// <summary>
        /// Compares each item whose Functional state is still NotApplicable, which excludes the
        /// items Populate marked Added or Deleted because they hold only one of Source and Target.
        /// For the rest, scalar properties are compared first, then class definitions and class
        /// relations are paired by id in both directions so that deletions and additions are both
        /// reported. Text lines accumulate in the item's descriptions in the order the checks run.
        /// </summary>
        public override void Diff()
        {
            foreach (string key in items.Keys)
            {
                DiffItem di = (DiffItem)items[key];
                if (di.Functional.State == DiffState.NotApplicable)
                {
                    MpInfoModel.Diagram src = (MpInfoModel.Diagram)di.Source;
                    MpInfoModel.Diagram tgt = (MpInfoModel.Diagram)di.Target;

                    // Each differing style property appends one line and sets Functional to
                    // Changed; for example Style "A" against "B" adds the line Style has changed
                    // from "A" to "B", and further differences add further lines.
                    if (src.Style != tgt.Style)
                    {
                        di.Functional.Description += "Style has changed from \"" + src.Style + "\" to \"" + tgt.Style + "\"" + "\r\n";
                        di.Functional.State = DiffState.Changed;
                    }
                    if (src.RoutingStyle != tgt.RoutingStyle)
                    {
                        di.Functional.Description += "RoutingStyle has changed from \"" + src.RoutingStyle + "\" to \"" + tgt.RoutingStyle + "\"" + "\r\n";
                        di.Functional.State = DiffState.Changed;
                    }
                    if (src.PlacementStyle != tgt.PlacementStyle)
                    {
                        di.Functional.Description += "PlacementStyle has changed from \"" + src.PlacementStyle + "\" to \"" + tgt.PlacementStyle + "\"" + "\r\n";
                        di.Functional.State = DiffState.Changed;
                    }
                    // locMode only suppresses this diagram-level Description check; relation
                    // descriptions in DiffDiagramClassRelation are compared either way.
                    if (!locMode)
                    {
                        if (src.Description != tgt.Description)
                        {
                            di.Informational.Description += "Description has changed from \"" + src.Description + "\" to \"" + tgt.Description + "\"" + "\r\n";
                            di.Informational.State = DiffState.Changed;
                        }
                    }
                    // Pairs each source class definition with the first target definition of equal
                    // DiagramClassId; the inner break stops at that first match, and the pair is
                    // compared in detail. A source definition with no partner is reported as
                    // deleted.
                    foreach (DiagramClassDefinition dcd in src.DiagramClassDefinitions)
                    {
                        Boolean found = false;
                        foreach (DiagramClassDefinition dct in tgt.DiagramClassDefinitions)
                        {
                            if (dcd.DiagramClassId == dct.DiagramClassId)
                            {
                                found = true;
                                DiffDiagramClassDefinition(di, dcd, dct);
                                break;
                            }
                        }
                        if (!found)
                        {
                            di.Functional.State = DiffState.Changed;
                            di.Functional.Description += "\tDiagramClassDefinition \"" + dcd.DiagramClassId + "\" has been deleted.\r\n";
                        }
                    }
                    // Reverse pass that only reports target definitions with no source partner as
                    // added; matched pairs were already compared in the loop above, so they are
                    // not compared again.
                    foreach (DiagramClassDefinition dct in tgt.DiagramClassDefinitions)
                    {
                        Boolean found = false;
                        foreach (DiagramClassDefinition dcd in src.DiagramClassDefinitions)
                        {
                            if (dcd.DiagramClassId == dct.DiagramClassId)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            di.Functional.State = DiffState.Changed;
                            di.Functional.Description += "\tDiagramClassDefinition \"" + dct.DiagramClassId + "\" has been added.\r\n";
                        }
                    }
                    // Class relations follow the same two-pass pattern keyed by RelationId;
                    // matched pairs go to DiffDiagramClassRelation, which can change both the
                    // Functional and Informational parts of the item.
                    foreach (DiagramClassRelation dcr in src.DiagramClassRelations)
                    {
                        Boolean found = false;
                        foreach (DiagramClassRelation dt in tgt.DiagramClassRelations)
                        {
                            if (dcr.RelationId == dt.RelationId)
                            {
                                found = true;
                                DiffDiagramClassRelation(di, dcr, dt);
                                break;
                            }
                        }
                        if (!found)
                        {
                            di.Functional.State = DiffState.Changed;
                            di.Functional.Description += "\tDiagramClassRelation \"" + dcr.RelationId + "\" has been deleted.\r\n";
                        }
                    }
                    // Reports target relations whose RelationId has no source counterpart as
                    // added, without comparing anything else.
                    foreach (DiagramClassRelation tgtDCR in tgt.DiagramClassRelations)
                    {
                        Boolean found = false;
                        foreach (DiagramClassRelation srcDCR in src.DiagramClassRelations)
                        {
                            if (srcDCR.RelationId == tgtDCR.RelationId)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            di.Functional.State = DiffState.Changed;
                            di.Functional.Description += "\tDiagramClassRelation \"" + tgtDCR.RelationId + "\" has been added.\r\n";
                        }
                    }
                    // Runs once per compared item, after every property and child comparison above
                    // has had its chance to set the item's states.
                    di.SetUnchanged();
                }
            }
        }

        /// <summary>
        /// Compares one matched pair of class definitions and writes to di only when something
        /// differs. The header line is always started in funcDesc but kept only if changed is set,
        /// so an identical pair leaves the item untouched. Child annotations and attributes are
        /// paired by id in both directions; a child helper that returns a non-null builder
        /// contributes its text and counts as a change. Example: definition "C1" with ClsId "A"
        /// against "B" appends the header DiagramClassDefinition: C1 followed by a tabbed ClsId
        /// changed from "A" to "B". line.
        /// </summary>
        private void DiffDiagramClassDefinition(DiffItem di, DiagramClassDefinition src, DiagramClassDefinition tgt)
        {
            Boolean changed = false;
            StringBuilder funcDesc = new StringBuilder();

            // The header comes first so that every detail line appended below is grouped under
            // this definition's id in the final text.
            funcDesc.AppendFormat("DiagramClassDefinition: {0}\r\n", src.DiagramClassId);
            if (src.ClsId != tgt.ClsId)
            {
                changed = true;
                funcDesc.AppendFormat("\tClsId changed from \"{0}\" to \"{1}\".\r\n", src.ClsId, tgt.ClsId);
            }
            if (src.DiagramId != tgt.DiagramId)
            {
                changed = true;
                funcDesc.AppendFormat("\tDiagramId changed from \"{0}\" to \"{1}\".\r\n", src.DiagramId, tgt.DiagramId);
            }
            if (src.ClassId != tgt.ClassId)
            {
                changed = true;
                funcDesc.AppendFormat("\tClassId changed from \"{0}\" to \"{1}\".\r\n", src.ClassId, tgt.ClassId);
            }
            if (src.ShapeId != tgt.ShapeId)
            {
                changed = true;
                funcDesc.AppendFormat("\tShapeId changed from \"{0}\" to \"{1}\".\r\n", src.ShapeId, tgt.ShapeId);
            }
            if (src.DiagramLevel != tgt.DiagramLevel)
            {
                changed = true;
                funcDesc.AppendFormat("\tDiagramLevel changed from \"{0}\" to \"{1}\".\r\n", src.DiagramLevel, tgt.DiagramLevel);
            }
            // Annotations are matched by DiagramClassAnnotationId; a null result from the helper
            // means the pair is identical, so it adds no lines, not even its own header.
            foreach (DiagramClassAnnotation srcDCA in src.DiagramClassAnnotations)
            {
                Boolean found = false;
                foreach (DiagramClassAnnotation tgtDCA in tgt.DiagramClassAnnotations)
                {
                    if (srcDCA.DiagramClassAnnotationId == tgtDCA.DiagramClassAnnotationId)
                    {
                        found = true;
                        StringBuilder funcDescAnno = null;
                        DiffDiagramClassAnnotation(di, srcDCA, tgtDCA, out funcDescAnno);
                        if (funcDescAnno != null)
                        {
                            changed = true;
                            funcDesc.Append(funcDescAnno.ToString());
                        }
                        break;
                    }
                }
                // A source annotation with no target partner counts as a change and is reported as
                // deleted under this definition's header.
                if (!found)
                {
                    changed = true;
                    funcDesc.AppendFormat("\tDiagramClassAnnotation \"{0}\" has been deleted.\r\n", srcDCA.DiagramClassAnnotationId);
                }
            }
            foreach (DiagramClassAnnotation tgtDCA in tgt.DiagramClassAnnotations)
            {
                Boolean found = false;
                foreach (DiagramClassAnnotation srcDCA in src.DiagramClassAnnotations)
                {
                    if (srcDCA.DiagramClassAnnotationId == tgtDCA.DiagramClassAnnotationId)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    funcDesc.AppendFormat("\tDiagramClassAnnotation \"{0}\" has been added.\r\n", tgtDCA.DiagramClassAnnotationId);
                }
            }
            // Attributes use the same pairing, keyed by DiagramClassAttrID; matched pairs are
            // compared by DiffDiagramClassAttribute, which itself descends into attribute shapes.
            foreach(DiagramClassAttribute srcDCA in src.DiagramClassAttributes)
            {
                Boolean found = false;
                foreach(DiagramClassAttribute tgtDCA in tgt.DiagramClassAttributes)
                {
                    if (srcDCA.DiagramClassAttrID == tgtDCA.DiagramClassAttrID)
                    {
                        found = true;
                        StringBuilder funcDescAttr = null;
                        DiffDiagramClassAttribute(di, srcDCA, tgtDCA, out funcDescAttr);
                        if (funcDescAttr != null)
                        {
                            changed = true;
                            funcDesc.Append(funcDescAttr.ToString());
                        }
                        break;
                    }
                }
                if(!found)
                {
                    changed = true;
                    funcDesc.AppendFormat("\tDiagramClassAttribute \"{0}\" has been deleted.\r\n", srcDCA.DiagramClassAttrID);
                }
            }
            // Reverse pass reports target attributes with no source partner as added.
            foreach (DiagramClassAttribute tgtDCA in tgt.DiagramClassAttributes)
            {
                Boolean found = false;
                foreach (DiagramClassAttribute srcDCA in src.DiagramClassAttributes)
                {
                    if (srcDCA.DiagramClassAttrID == tgtDCA.DiagramClassAttrID)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    funcDesc.AppendFormat("\tDiagramClassAttribute \"{0}\" has been added.\r\n", tgtDCA.DiagramClassAttrID);
                }
            }
            // State and text are set together only here, so a definition with no differences never
            // writes its lone header line and never marks the item Changed.
            if (changed)
            {
                di.Functional.State = DiffState.Changed;
                di.Functional.Description += funcDesc.ToString();
            }
        }
        /// <summary>
        /// Compares one matched attribute pair and hands its text back through desc, which is null
        /// when no property and no shape differs; callers treat null as unchanged. The three id
        /// properties are checked first, then shapes are paired by ShapeID in both directions.
        /// </summary>
        private void DiffDiagramClassAttribute(DiffItem di, DiagramClassAttribute src, DiagramClassAttribute tgt, out StringBuilder desc)
        {
            Boolean changed = false;
            desc = new StringBuilder();
            desc.AppendFormat("\tDiagramClassAttribute: {0}\r\n", src.DiagramClassAttrID);
            if (src.DiagramClassID != tgt.DiagramClassID)
            {
                changed = true;
                desc.AppendFormat("\t\tDiagramClassID changed from \"{0}\" to \"{1}\".\r\n", src.DiagramClassID, tgt.DiagramClassID);
            }
            if (src.AttrID != tgt.AttrID)
            {
                changed = true;
                desc.AppendFormat("\t\tAttrID changed from \"{0}\" to \"{1}\".\r\n", src.AttrID, tgt.AttrID);
            }
            if (src.AttrType != tgt.AttrType)
            {
                changed = true;
                desc.AppendFormat("\t\tAttrType changed from \"{0}\" to \"{1}\".\r\n", src.AttrType, tgt.AttrType);
            }
            // Each source shape is compared with the first target shape of the same ShapeID;
            // differing shape text is appended after this attribute's own lines.
            foreach (DiagramClassAttributeShape srcDCAS in src.DiagramClassAttributeShapes)
            {
                Boolean found = false;
                foreach (DiagramClassAttributeShape tgtDCAS in tgt.DiagramClassAttributeShapes)
                {
                    if (srcDCAS.ShapeID == tgtDCAS.ShapeID)
                    {
                        found = true;
                        StringBuilder shapeDesc = null;
                        DiffDiagramClassAttributeShape(di, srcDCAS, tgtDCAS, out shapeDesc);
                        if (shapeDesc != null)
                        {
                            changed = true;
                            desc.Append(shapeDesc.ToString());
                        }
                        break;
                    }
                }
                if(!found)
                {
                    changed = true;
                    desc.AppendFormat("\tDiagramClassAttributeShape \"{0}\" has been deleted.\r\n", srcDCAS.ShapeID);
                }
            }
            // Reverse pass that only reports target shapes with no source partner as added.
            foreach (DiagramClassAttributeShape tgtDCAS in tgt.DiagramClassAttributeShapes)
            {
                Boolean found = false;
                foreach (DiagramClassAttributeShape srcDCAS in src.DiagramClassAttributeShapes)
                {
                    if (srcDCAS.ShapeID == tgtDCAS.ShapeID)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("\tDiagramClassAttributeShape \"{0}\" has been added.\r\n", tgtDCAS.ShapeID);
                }
            }
            // Replacing the builder with null rather than returning the header alone is what lets
            // the caller tell a real difference from an identical pair.
            if(!changed)
            {
                desc = null;
            }
        }
        /// <summary>
        /// Compares DiagramClassAttrID and Value of one shape pair; same contract as the other
        /// helpers, with desc set to null when both match and no nested children to visit.
        /// </summary>
        private void DiffDiagramClassAttributeShape(DiffItem di, DiagramClassAttributeShape src, DiagramClassAttributeShape tgt, out StringBuilder desc)
        {
            Boolean changed = false;
            desc = new StringBuilder();
            desc.AppendFormat("\tDiagramClassAttributeShape: {0}\r\n", src.ShapeID);
            if (src.DiagramClassAttrID != tgt.DiagramClassAttrID)
            {
                changed = true;
                desc.AppendFormat("\t\tDiagramClassAttrID changed from \"{0}\" to \"{1}\".\r\n", src.DiagramClassAttrID, tgt.DiagramClassAttrID);
            }
            if (src.Value != tgt.Value)
            {
                changed = true;
                desc.AppendFormat("\t\tValue changed from \"{0}\" to \"{1}\".\r\n", src.Value, tgt.Value);
            }
            if(!changed)
            {
                desc = null;
            }
        }
        /// <summary>
        /// Compares four id properties and the nested annotation attributes of one matched
        /// annotation pair. desc is null when nothing differs; otherwise it starts with the
        /// annotation header and holds one line per difference, followed by any text from the
        /// nested attribute comparisons.
        /// </summary>
        private void DiffDiagramClassAnnotation(DiffItem di, DiagramClassAnnotation src, DiagramClassAnnotation tgt, out StringBuilder desc)
        {
            Boolean changed = false;
            desc = new StringBuilder();

            desc.AppendFormat("\tDiagramClassAnnotation: {0}\r\n", src.DiagramClassAnnotationId);
            if (src.DiagramClassId != tgt.DiagramClassId)
            {
                changed = true;
                desc.AppendFormat("\t\tDiagramClassId changed from \"{0}\" to \"{1}\".\r\n", src.DiagramClassId, tgt.DiagramClassId);
            }
            if (src.ClassId != tgt.ClassId)
            {
                changed = true;
                desc.AppendFormat("\t\tClassId changed from \"{0}\" to \"{1}\".\r\n", src.ClassId, tgt.ClassId);
            }
            if (src.ShapeId != tgt.ShapeId)
            {
                changed = true;
                desc.AppendFormat("\t\tShapeId changed from \"{0}\" to \"{1}\".\r\n", src.ShapeId, tgt.ShapeId);
            }
            if (src.RelationId != tgt.RelationId)
            {
                changed = true;
                desc.AppendFormat("\t\tRelationId changed from \"{0}\" to \"{1}\".\r\n", src.RelationId, tgt.RelationId);
            }
            // Annotation attributes are paired by DiagramClassAnnotationAttrId; only non-null
            // helper output is appended and counts as a change.
            foreach(DiagramClassAnnotationAttribute srcDCAA in src.DiagramClassAnnotationAttributes)
            {
                Boolean found = false;
                foreach(DiagramClassAnnotationAttribute tgtDCAA in tgt.DiagramClassAnnotationAttributes)
                {
                    if(srcDCAA.DiagramClassAnnotationAttrId == tgtDCAA.DiagramClassAnnotationAttrId)
                    {
                        found = true;
                        StringBuilder anoAttrDesc = null;
                        DiffDiagramClassAnnotationAttribute(di, srcDCAA, tgtDCAA, out anoAttrDesc);
                        if(anoAttrDesc != null)
                            {
                            changed = true;
                            desc.Append(anoAttrDesc.ToString());
                        }
                        break;
                    }
                }
                if(!found)
                {
                    changed = true;
                    desc.AppendFormat("\tDiagramClassAnnotationAttribute \"{0}\" has been deleted.\r\n", srcDCAA.DiagramClassAnnotationAttrId);
                }
            }
            // Reverse pass reports target annotation attributes with no source partner as added.
            foreach (DiagramClassAnnotationAttribute tgtDCAA in tgt.DiagramClassAnnotationAttributes)
            {
                Boolean found = false;
                foreach (DiagramClassAnnotationAttribute srcDCAA in src.DiagramClassAnnotationAttributes)
                {
                    if (srcDCAA.DiagramClassAnnotationAttrId == tgtDCAA.DiagramClassAnnotationAttrId)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("\tDiagramClassAnnotationAttribute \"{0}\" has been added.\r\n", tgtDCAA.DiagramClassAnnotationAttrId);
                }
            }
            if(!changed)
            {
                desc = null;
            }
        }
        /// <summary>
        /// Compares one matched annotation attribute pair: three properties, then its shapes paired
        /// by ShapeID in both directions, returning null through desc when nothing differs.
        /// </summary>
        private void DiffDiagramClassAnnotationAttribute(DiffItem di, DiagramClassAnnotationAttribute src, DiagramClassAnnotationAttribute tgt, out StringBuilder desc)
        {
            Boolean changed = false;
            desc = new StringBuilder();
            desc.AppendFormat("\t\tDiagramClassAnnotationAttribute: {0}\r\n", src.DiagramClassAnnotationAttrId);
            if (src.DiagramClassAnnotationId != tgt.DiagramClassAnnotationId)
            {
                changed = true;
                desc.AppendFormat("\t\t\tDiagramClassAnnotationId changed from \"{0}\" to \"{1}\".\r\n", src.DiagramClassAnnotationId, tgt.DiagramClassAnnotationId);
            }
            if (src.AttrId != tgt.AttrId)
            {
                changed = true;
                desc.AppendFormat("\t\t\tAttrId changed from \"{0}\" to \"{1}\".\r\n", src.AttrId, tgt.AttrId);
            }
            if (src.AttrType != tgt.AttrType)
            {
                changed = true;
                desc.AppendFormat("\t\t\tAttrType changed from \"{0}\" to \"{1}\".\r\n", src.AttrType, tgt.AttrType);
            }
            foreach (DiagramClassAnnotationAttributeShape srcDCAAS in src.DiagramClassAnnotationAttributeShapes)
            {
                Boolean found = false;
                foreach (DiagramClassAnnotationAttributeShape tgtDCAAS in tgt.DiagramClassAnnotationAttributeShapes)
                {
                    if (srcDCAAS.ShapeID == tgtDCAAS.ShapeID)
                    {
                        found = true;
                        StringBuilder anoAttrShapeDesc = null;
                        // The out argument selects the private overload further below, not the
                        // public one that takes a plain StringBuilder.
                        DiffDiagramClassAnnotationAttributeShape(di, srcDCAAS, tgtDCAAS, out anoAttrShapeDesc);
                        if (anoAttrShapeDesc != null)
                        {
                            changed = true;
                            desc.Append(anoAttrShapeDesc.ToString());
                        }
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("\tDiagramClassAnnotationAttributeShape \"{0}\" has been deleted.\r\n", srcDCAAS.ShapeID);
                }
            }
            // Reverse pass reports target shapes with no source partner as added.
            foreach (DiagramClassAnnotationAttributeShape tgtDCAAS in tgt.DiagramClassAnnotationAttributeShapes)
            {
                Boolean found = false;
                foreach (DiagramClassAnnotationAttributeShape srcDCAAS in src.DiagramClassAnnotationAttributeShapes)
                {
                    if (srcDCAAS.ShapeID == tgtDCAAS.ShapeID)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    changed = true;
                    desc.AppendFormat("\tDiagramClassAnnotationAttributeShape \"{0}\" has been added.\r\n", tgtDCAAS.ShapeID);
                }
            }
            if(!changed)
            {
                desc = null;
            }
        }
        /// <summary>
        /// Public wrapper that appends shape differences to a builder supplied by the caller; when
        /// the pair is identical desc is left as it was. The inner call uses out, so it binds to
        /// the private overload instead of calling itself.
        /// </summary>
        public void DiffDiagramClassAnnotationAttributeShape(DiffItem di, DiagramClassAnnotationAttributeShape src, DiagramClassAnnotationAttributeShape tgt, StringBuilder desc)
        {
            StringBuilder shapeDesc;
            DiffDiagramClassAnnotationAttributeShape(di, src, tgt, out shapeDesc);
            if (shapeDesc != null)
                desc.Append(shapeDesc.ToString());
        }
        /// <summary>
        /// Compares DiagramClassAnnotationAttrID and Value of one shape pair and returns null
        /// through desc when both match.
        /// </summary>
        private void DiffDiagramClassAnnotationAttributeShape(DiffItem di, DiagramClassAnnotationAttributeShape src, DiagramClassAnnotationAttributeShape tgt, out StringBuilder desc)
        {
            Boolean changed = false;
            desc = new StringBuilder();
            desc.AppendFormat("\t\t\tDiagramClassAnnotationAttributeShape: {0}\r\n", src.ShapeID);
            if (src.DiagramClassAnnotationAttrID != tgt.DiagramClassAnnotationAttrID)
            {
                changed = true;
                desc.AppendFormat("\t\t\t\tDiagramClassAnnotationAttrID changed from \"{0}\" to \"{1}\".\r\n", src.DiagramClassAnnotationAttrID, tgt.DiagramClassAnnotationAttrID);
            }
            if (src.Value != tgt.Value)
            {
                changed = true;
                desc.AppendFormat("\t\t\t\tValue changed from \"{0}\" to \"{1}\".\r\n", src.Value, tgt.Value);
            }
            if(!changed)
                desc = null;
        }
        /// <summary>
        /// Compares one matched relation pair while keeping functional and informational text
        /// apart. Id changes and attribute differences go to Functional; a Description change goes
        /// to Informational. Unlike the definition helper, this method sets a state as soon as a
        /// property differs, and at the end it appends the collected text only for the part that
        /// changed.
        /// </summary>
        private void DiffDiagramClassRelation(DiffItem di, DiagramClassRelation src, DiagramClassRelation tgt)
        {
            Boolean funcChanged = false;
            Boolean infoChanged = false;
            StringBuilder funcDesc = new StringBuilder();
            StringBuilder infoDesc = new StringBuilder();
            funcDesc.AppendFormat("DiagramClassRelation: {0}\r\n", src.RelationId);
            infoDesc.AppendFormat("DiagramClassRelation: {0}\r\n", src.RelationId);
            if (src.DiagramRelationId != tgt.DiagramRelationId)
            {
                funcChanged = true;
                di.Functional.State = DiffState.Changed;
                funcDesc.AppendFormat("\tDiagramRelationId has changed from \"{0}\" to \"{1}\"\r\n.", src.DiagramRelationId, tgt.DiagramRelationId);
            }
            if (src.DiagramId != tgt.DiagramId)
            {
                funcChanged = true;
                di.Functional.State = DiffState.Changed;
                funcDesc.AppendFormat("\tDiagramId has changed from \"{0}\" to \"{1}\"\r\n.", src.DiagramId, tgt.DiagramId);
            }
            // Informational.State is set here directly; the block at the end of the method only
            // appends the text.
            if (src.Description != tgt.Description)
            {
                infoChanged = true;
                di.Informational.State = DiffState.Changed;
                infoDesc.AppendFormat("\tDescription has changed from \"{0}\" to \"{1}\"\r\n.", src.Description, tgt.Description);
            }
            // Relation attributes are paired by RelationAttrId; DiffDiagramClassRelationAttribute
            // also sets the Functional state itself when a property differs.
            foreach (DiagramClassRelationAttribute srcDRA in src.DiagramClassRelationAttrs)
            {
                Boolean found = false;
                foreach (DiagramClassRelationAttribute tgtDRA in tgt.DiagramClassRelationAttrs)
                {
                    if (srcDRA.RelationAttrId == tgtDRA.RelationAttrId)
                    {
                        found = true;
                        StringBuilder funcDescAttr = null;
                        DiffDiagramClassRelationAttribute(di, srcDRA, tgtDRA, out funcDescAttr);
                        if (funcDescAttr != null)
                        {
                            funcChanged = true;
                            funcDesc.Append(funcDescAttr.ToString());
                        }
                        break;
                    }
                }
                if(!found)
                {
                    funcChanged = true;
                    funcDesc.AppendFormat("\tDiagramClassRelationAttribute \"{0}\" has been deleted.\r\n", srcDRA.RelationAttrId);
                }
            }
            // Reverse pass reports target relation attributes with no source partner as added.
            foreach (DiagramClassRelationAttribute tgtDRA in tgt.DiagramClassRelationAttrs)
            {
                Boolean found = false;
                foreach (DiagramClassRelationAttribute srcDRA in src.DiagramClassRelationAttrs)
                {
                    if (tgtDRA.RelationAttrId == srcDRA.RelationAttrId)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    funcChanged = true;
                    funcDesc.AppendFormat("\tDiagramClassRelationAttribute \"{0}\" has been added.\r\n", tgtDRA.RelationAttrId);
                }
            }
            // Setting the state here also covers attribute additions and deletions, which only set
            // funcChanged above.
            if (funcChanged)
            {
                di.Functional.State = DiffState.Changed;
                di.Functional.Description += funcDesc.ToString();
            }
            if (infoChanged)
            {
                di.Informational.Description += infoDesc.ToString();
            }
        }

        /// <summary>
        /// Compares DiagramRelationId and AttrType of one relation attribute pair; any difference
        /// sets di's Functional state directly, and the text comes back through funcDesc, which is
        /// null when both match.
        /// </summary>
        private void DiffDiagramClassRelationAttribute(DiffItem di, DiagramClassRelationAttribute src, DiagramClassRelationAttribute tgt, out StringBuilder funcDesc)
        {
            Boolean changed = false;
            funcDesc = new StringBuilder();
            funcDesc.AppendFormat("\tDiagramClassRelationAttribute: {0}\r\n", src.RelationAttrId);
            if (src.DiagramRelationId != tgt.DiagramRelationId)
            {
                changed = true;
                di.Functional.State = DiffState.Changed;
                funcDesc.AppendFormat("\t\tDiagramRelationId has changed from \"{0}\" to \"{1}\"\r\n.", src.DiagramRelationId, tgt.DiagramRelationId);
            }
            if (src.AttrType != tgt.AttrType)
            {
                changed = true;
                di.Functional.State = DiffState.Changed;
                funcDesc.AppendFormat("\t\tAttrType has changed from \"{0}\" to \"{1}\"\r\n.", src.AttrType, tgt.AttrType);
            }
            if(!changed)
            {
                funcDesc = null;
            }
        }
    }
}
