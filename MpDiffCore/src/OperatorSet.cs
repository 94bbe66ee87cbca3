/*
 * Compares the operators of two management packs, matched by OperatorId. Populate must run first:
 * it stores both packs and builds one item per id. It marks target-only ids Added and source-only
 * ids Deleted in all four categories. Diff then visits only the items left in neither state,
 * compares the source and target operator member by member, and appends one line per difference to
 * the item's Informational or Functional description.
 */
namespace MpDiff.Core
{
    public class OperatorSet : DiffSet
    {
        public OperatorSet(string name, bool locMode) : base(name, locMode) { }

        public override void Populate(MpInfoModel.ManagementPack srcMp, MpInfoModel.ManagementPack tgtMp)
        {
            this.srcMp = srcMp;
            this.tgtMp = tgtMp;
            DiffItem newItem;

            // create items from source mp
            foreach (MpInfoModel.Operator op in this.srcMp.Operators)
            {
                newItem = new DiffItem();
                newItem.Identifier = op.OperatorId;
                newItem.DisplayName = op.Name;
                newItem.Source = op;

                items.Add(newItem.Identifier, newItem);
            }

            DiffItem diffItem;
            foreach (MpInfoModel.Operator op in this.tgtMp.Operators)
            {
                //set target if had match in src
                if (items.ContainsKey(op.OperatorId))
                {
                    diffItem = (DiffItem)items[op.OperatorId];
                    diffItem.Target = op;
                }
                //create new item for the addition
                else
                {
                    newItem = new DiffItem();
                    newItem.Identifier = op.OperatorId;
                    newItem.DisplayName = op.Name;
                    newItem.Target = op;
                    // A target-only operator has no Source; marking every category Added keeps
                    // Diff from casting and comparing it.
                    newItem.Informational.State = DiffState.Added;
                    newItem.Functional.State = DiffState.Added;
                    newItem.Organizational.State = DiffState.Added;
                    newItem.Deployment.State = DiffState.Added;

                    items.Add(newItem.Identifier, newItem);
                }
            }

            //check for deletions
            foreach (string key in items.Keys)
            {
                diffItem = (DiffItem)items[key];
                bool isFound = false;

                foreach (MpInfoModel.Operator op in this.tgtMp.Operators)
                {
                    if (op.OperatorId == key)
                    {
                        isFound = true;
                    }
                }

                if (!isFound)
                {
                    diffItem.Informational.State = DiffState.Deleted;
                    diffItem.Functional.State = DiffState.Deleted;
                    diffItem.Organizational.State = DiffState.Deleted;
                    diffItem.Deployment.State = DiffState.Deleted;
                }
            }
        }

        public override void Diff()
        {
            DiffItem diffItem;
            foreach (string key in items.Keys)
            {
                diffItem = (DiffItem)items[key];
                // Only items still NotApplicable are compared; the one-sided items that Populate
                // marked Added or Deleted never reach the casts below, where one side would be
                // missing.
                if (diffItem.Functional.State == DiffState.NotApplicable)
                {
                    MpInfoModel.Operator srcOp = (MpInfoModel.Operator)diffItem.Source;
                    MpInfoModel.Operator tgtOp = (MpInfoModel.Operator)diffItem.Target;

                    //Diff Functional
                    if (srcOp.ClsId != tgtOp.ClsId)
                    {
                        diffItem.Functional.Description += "ClsId has changed from \"" + srcOp.ClsId + "\" to \"" + tgtOp.ClsId + "\"\r\n";
                        diffItem.Functional.State = DiffState.Changed;
                    }
                    // In localization mode a rename is not compared at all; otherwise this is the
                    // only check that touches Informational.
                    if (!locMode && srcOp.Name != tgtOp.Name)
                    {
                        diffItem.Informational.Description += "Name has changed from \"" + srcOp.Name + "\" to \"" + tgtOp.Name + "\"\r\n";
                        diffItem.Informational.State = DiffState.Changed;
                    }
                    if (srcOp.EmailEnabled != tgtOp.EmailEnabled)
                    {
                        diffItem.Functional.Description += "EmailEnabled has changed from \"" + srcOp.EmailEnabled + "\" to \"" + tgtOp.EmailEnabled + "\"\r\n";
                        diffItem.Functional.State = DiffState.Changed;
                    }
                    if (srcOp.EmailAddress != tgtOp.EmailAddress)
                    {
                        diffItem.Functional.Description += "EmailAddress has changed from \"" + srcOp.EmailAddress + "\" to \"" + tgtOp.EmailAddress + "\"\r\n";
                        diffItem.Functional.State = DiffState.Changed;
                    }
                    if (srcOp.PageEnabled != tgtOp.PageEnabled)
                    {
                        diffItem.Functional.Description += "PageEnabled has changed from \"" + srcOp.PageEnabled + "\" to \"" + tgtOp.PageEnabled + "\"\r\n";
                        diffItem.Functional.State = DiffState.Changed;
                    }
                    if (srcOp.PageAddress != tgtOp.PageAddress)
                    {
                        diffItem.Functional.Description += "PageAddress has changed from \"" + srcOp.PageAddress + "\" to \"" + tgtOp.PageAddress + "\"\r\n";
                        diffItem.Functional.State = DiffState.Changed;
                    }

                    // Runs after every comparison, so it sees each category's final state for this
                    // item.
                    diffItem.SetUnchanged();
                }
            }
        }//end - Diff
    }
}
