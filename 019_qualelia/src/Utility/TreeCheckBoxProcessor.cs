using Crownwood.DotNetMagic.Controls;


namespace qualelia.Utility
{
    /// <summary>
    /// Class to be used along with a TreeControl with CheckBoxes. Puts all checkboxes in a logical tree
    /// Also handles the before check event and so on. Use this class instead of filling the events in yourself.
    /// Fill all the nodes in the TreeControl before creating this class.
    /// TreeCheckBoxProcessor.IgnoreCheckChange is initially false, but should be set to true when doing a lot of Check operations.
    /// </summary>
    internal class TreeCheckBoxProcessor
    {
        Crownwood.DotNetMagic.Controls.TreeControl tree;
        private bool bIgnoreCheckChange = true;
        /// <summary>
        /// Constructor. Pass along a TreeControl. The Tree control must have a shadowing tree with the same structure
        /// </summary>
        public TreeCheckBoxProcessor(Crownwood.DotNetMagic.Controls.TreeControl tree) {
            this.tree = tree;
            this.IgnoreCheckChange = false;
        }

        /// <summary>
        /// Use this boolean, must be set to true when doing a number of checkOperations.
        /// </summary>
        public bool IgnoreCheckChange {
            get {
                return bIgnoreCheckChange;
            }
            set {
                if (bIgnoreCheckChange == value)
                    return;
                bIgnoreCheckChange = value;
                if (bIgnoreCheckChange)
                    tree.AfterCheck -= new NodeEventHandler(tree_AfterCheck);
                else
                    tree.AfterCheck += new NodeEventHandler(tree_AfterCheck);
                
            }
        }

        void tree_AfterCheck(Crownwood.DotNetMagic.Controls.TreeControl tc, Crownwood.DotNetMagic.Controls.NodeEventArgs e) {
           if (bIgnoreCheckChange)
               return;

            IgnoreCheckChange = true;

            //Perform the check/uncheck operation on all child nodes
            CheckChildNodes(e.Node, e.Node.Checked);

            //Update the checkstates (=tristate) of parents
            //until hitting the top of the tree or again the same checkstate as before
            if (e.Node.Parent != null)
                UpdateCheckStateNode(e.Node.Parent);
            IgnoreCheckChange = false;
        }

        /// <summary>
        /// Recursive function to uncheck all nodes
        /// </summary>
        public void UncheckAllNodes() {
            IgnoreCheckChange = true;
            UncheckNodes(tree.Nodes);
            IgnoreCheckChange = false;
        }

        /// <summary>
        /// Recursive function to uncheck the given nodes
        /// </summary>
        private void UncheckNodes(NodeCollection nodes) {
            foreach (Crownwood.DotNetMagic.Controls.Node node in nodes) {
                if (node.CheckState != CheckState.Unchecked) {
                    node.CheckState = CheckState.Unchecked;
                    if (node.Nodes.Count > 0)
                        UncheckNodes(node.Nodes);
                }
            }
        }

        /// <summary>
        /// Updates the checkstates of all parent and childnodes of the root nodes. Reruns the checkstate of all nodes
        /// </summary>
        public void UpdateChecks() {
            bool bPrevIgnore = IgnoreCheckChange;
            IgnoreCheckChange = true;
            UpdateChecksForNodes(tree.Nodes);
            IgnoreCheckChange = bPrevIgnore;
        }

        /// <summary>
        /// Recursive function to update the checks of the tree
        /// returns the checkstate of the given nodeCollection
        /// </summary>
        protected CheckState UpdateChecksForNodes(NodeCollection nodes) {
            bool bChecked = false, bUnchecked = false, bIndeterminate = false;

            foreach (Crownwood.DotNetMagic.Controls.Node node in nodes) {
                if (node.Nodes.Count > 0) {
                    //Perform the check/uncheck operation on all child nodes
                    node.CheckState = UpdateChecksForNodes(node.Nodes);
                }
                switch (node.CheckState) {
                    case CheckState.Unchecked:
                        bUnchecked = true;
                        break;
                    case CheckState.Checked:
                        bChecked = true;
                        break;
                    case CheckState.Indeterminate:
                    default:
                        bIndeterminate = true;
                        break;
                }
            }

            if (bIndeterminate || ((bChecked && bUnchecked) == true))
                return CheckState.Indeterminate;

            if (bUnchecked)
                return CheckState.Unchecked;

            return CheckState.Checked; 
        }

        /// <summary>
        /// Check the children's node of tree node parentNode with the boolean bCheck
        /// </summary>
        private void CheckChildNodes(Crownwood.DotNetMagic.Controls.Node parentNode, bool bCheck) {
            foreach (Crownwood.DotNetMagic.Controls.Node node in parentNode.Nodes) {
                node.Checked = bCheck;
                if (node.Nodes.Count > 0)
                    CheckChildNodes(node, bCheck);
            }
        }

        /// <summary>
        /// Updates the tri-state checkstate of the tree node, given
        /// checkstate of child nodes. Recursively repeats this on the parent of node until
        /// no change of checkstate occurs
        /// </summary>
        private void UpdateCheckStateNode(Crownwood.DotNetMagic.Controls.Node node) {
            CheckState currState = node.CheckState;
            int countSelected = 0;
            int countIndeterminate = 0;
            foreach (Crownwood.DotNetMagic.Controls.Node n in node.Nodes) {
                switch (n.CheckState) {
                    case CheckState.Checked:
                        countSelected++;
                        break;
                    case CheckState.Indeterminate:
                        countIndeterminate++;
                        break;
                    default:
                        break;
                }
            }
            
            if (countSelected == 0 && countIndeterminate == 0)
                node.CheckState = CheckState.Unchecked;
           
            else if (countSelected == node.Nodes.Count && countIndeterminate == 0)
                node.CheckState = CheckState.Checked;
           
            else
                node.CheckState = CheckState.Indeterminate;
            
            // Recursively call this method on the parent node if it has changed otherwise return
            if (currState != node.CheckState && node.Parent != null)
                UpdateCheckStateNode(node.Parent);
        }
    }
}
