/*
 * Matches a stream of actions against combo sequences stored in a prefix tree of ComboTreeNode.
 * Each IterateAction starts a tracer at the root and advances every live tracer by one action, so
 * a combo may begin at any action. A tracer dies when no child matches or when it reaches a leaf.
 * Combos ending at a tracer's node count if they are within their time limit and not denied, and
 * each one counted is denied to tracers on ancestor nodes, so overlapping sequences fire it once.
 */
using System.Collections.Generic;
using System.Linq;

public class ComboTree
{
    private readonly LinkedList<ComboTreeTracer> _tracers = new LinkedList<ComboTreeTracer>();
    private readonly ComboTreeNode _root = new ComboTreeNode();
    private readonly Dictionary<System.Guid, ComboProfile> _comboProfiles = new Dictionary<System.Guid, ComboProfile>();

    public class ComboTreeTracer
    {
        private readonly HashSet<ComboProfile> _denitedCombos = new HashSet<ComboProfile>();
        private float _timer;

        public ComboTreeTracer(ComboTreeNode startNode)
        {
            Node = startNode;
            // An empty tree gives a tracer that is inactive from the start and never reports.
            IsInactive = (Node == null || Node.IsLast);
        }

        public ComboTreeNode Node { get; private set; }
        public bool IsInactive { get; private set; }

        public IEnumerable<ComboProfile> CombosOnIteration { get; private set; } 

        public void DenyCombo(ComboProfile combo)
        {
            _denitedCombos.Add(combo);
        }

        public void Update(float deltaTime)
        {
            if (IsInactive) return;
            _timer += deltaTime;
        }

        public void Iterate(ComboProfile.ComboAction.ActionType actionType)
        {
            CombosOnIteration = null;
            if (IsInactive) return;

            Node = Node.GetChildNode(actionType);
            
            if (Node == null)
            {
                IsInactive = true;
                return;
            }
            
            // _timer holds the seconds since the tracer started, and a Time under 0.001 means no
            // limit. Example: a combo with Time 1.5 passes at 1.2 seconds elapsed and fails at
            // 1.6.
            CombosOnIteration = Node.ComboProfiles.Where(x => (x.Time < 0.001f || x.Time >= _timer) && !_denitedCombos.Contains(x));
            if (Node.IsLast)
            {
                IsInactive = true;
            }
        }
    }

    public ComboTree()
    {
        ResetTracers();
    }

    public void AddComboProfile(ComboProfile profile)
    {
        if (_comboProfiles.ContainsKey(profile.Id))
        {
            return;
        }

        _comboProfiles.Add(profile.Id, profile);
        // Creates or reuses one child per action, starting from the root, so shared prefixes share
        // nodes; the profile is stored on the final node only.
        var lastNode =
            profile.ComboActions.Aggregate(_root,
                                           (current, comboAction) => current.AddNode(comboAction.Action));
        lastNode.AddComboProfile(profile);
    }

    public void Update(float deltaTime)
    {
        foreach(var tracer in _tracers)
        {
            tracer.Update(deltaTime);
        }
    }

    public void ResetTracers()
    {
        _tracers.Clear();
    }

    private void RemoveInanctiveTracers()
    {
        var node = _tracers.First;
        while (node != null)
        {
            if (node.Value.IsInactive)
            {
                var curNode = node;
                node = node.Next;
                _tracers.Remove(curNode);
            }
            else
            {
                node = node.Next;
            }
        }
    }

    private void DenyComboAboveNode(ComboProfile combo, ComboTreeNode node)
    {        
        // Example: combo A,A,A is completed after three A actions. The tracers started one and
        // zero actions ago sit on AA and A, get the combo denied, and so don't report it again
        // when they reach AAA.
        var maxIter = combo.ComboActions.Count;
        var curNode = node.Parent;
        for (var iter = 0; iter < maxIter; iter++)
        {
            if (curNode == null) break;
            foreach (var tracer in _tracers.Where(x => x.Node == curNode))
            {
                tracer.DenyCombo(combo);
            }
            curNode = curNode.Parent;
        }
    }

    public ICollection<ComboProfile> IterateAction(ComboProfile.ComboAction.ActionType actionType)
    {
        HashSet<ComboProfile> result = null;
        _tracers.AddLast(new ComboTreeTracer(_root));
        for (var node = _tracers.First; node != null; node = node.Next)
        {
            node.Value.Iterate(actionType);
        }

        foreach (var tracer in _tracers)
        {
            var combos = tracer.CombosOnIteration;
            if (combos == null || combos.Count() == 0) continue;
            foreach (var combo in combos)
            {
                DenyComboAboveNode(combo, tracer.Node);
            }

            if (result == null)
            {
                result = new HashSet<ComboProfile>();
            }
            result.UnionWith(combos);
        }

        // Tracers are dropped only after the results are gathered, so a tracer that just reached a
        // leaf still reports its combos.
        RemoveInanctiveTracers();
        return result;
    }

    public void ResetTree()
    {
        ResetTracers();
    }
}
