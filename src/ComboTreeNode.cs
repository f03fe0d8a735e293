/*
 * A node of the combo prefix tree. Each child is keyed by one action type, and profiles are
 * attached to the node where their sequence ends.
 */
using System.Collections.Generic;
using System.Linq;

public class ComboTreeNode
{
    private readonly HashSet<ComboTreeNode> _children = new HashSet<ComboTreeNode>();
    private readonly HashSet<ComboProfile> _comboProfiles = new HashSet<ComboProfile>(); 


    public ComboTreeNode()
    {
    }

    public ComboTreeNode(ComboProfile.ComboAction.ActionType actionType)
    {
        ActionType = actionType;
    }

    public ComboTreeNode(ComboProfile.ComboAction comboAction)
    {
        ActionType = comboAction.Action;
    }

    public ComboTreeNode Parent { get; private set; }

    public ComboProfile.ComboAction.ActionType ActionType { get; private set; }

    public IEnumerable<ComboProfile> ComboProfiles { get { return _comboProfiles; } }

    public bool IsLast
    {
        // A node without children ends every path through it, which stops any tracer that reaches
        // it.
        get { return !_children.Any(); }
    }

    public ComboTreeNode AddNode(ComboProfile.ComboAction.ActionType actionType)
    {
        // Reusing an existing child keeps at most one child per action type for nodes built here,
        // so GetChildNode's first match is the only match.
        var currentNode = GetChildNode(actionType);
        if (currentNode != null)
        {
            return currentNode;
        }

        currentNode = new ComboTreeNode(actionType);
        currentNode.AttachTo(this);
        return currentNode;
    }

    public void AddComboProfile(ComboProfile comboProfile)
    {
        _comboProfiles.Add(comboProfile);
    }

    public void AttachTo(ComboTreeNode parent)
    {
        // Detaching first keeps a node in only one parent's child set at a time.
        Detach();
        Parent = parent;
        parent._children.Add(this);
    }

    public void Detach()
    {
        if(Parent == null) return;
        Parent._children.Remove(this);
        Parent = null;
    }

    public ComboTreeNode GetChildNode(ComboProfile.ComboAction.ActionType actionType)
    {
        return _children.FirstOrDefault(x => x.ActionType == actionType);
    }
}
