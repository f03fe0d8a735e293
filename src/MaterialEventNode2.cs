/*
 * Maintains a tree of material-parameter nodes in which each leaf owns a list of material handlers
 * and writes its shade, rim, lumination and fill values to them. StartEvent grows the tree at its
 * leaves, either with one child that copies the leaf's handlers or with a split into an exclusive
 * child and a rest child. Update runs from the root down, so each node computes its values after
 * its parent has. ApplyMaterialParams then writes only leaf values to handlers. StopEvent removes
 * nodes by holder and splices their children into the grandparent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaterialEventNode2
{
	private MaterialEventNode2 _parent;

	/// <summary>
	/// A node with any children is interior, and ApplyMaterialParams never writes its own handlers.
	/// </summary>
	private readonly List<MaterialEventNode2> _children = new List<MaterialEventNode2>(3);

	public MaterialProfile MaterialProfile { get; set; }

	private float _shadePower;

	private Color _shadeColor;

	private Color _rimColor;

	private float _rimPower;

	private float _lumination;

	private float _fillColorPower;

	private Color _fillColor;

	/// <summary>
	/// Compared by reference in StopEvent to pick which nodes to detach.
	/// </summary>
	public object Holder;

	public bool IsExclusive { get; private set; }

	/// <summary>
	/// Interior nodes keep this list so that StartEvent can copy or split it into new children.
	/// </summary>
	private List<MaterialHandler2> _handlers = new List<MaterialHandler2>();

	/// <summary>
	/// Elapsed blend time, kept within 0.._switchDuration by UpdateMaterialParams.
	/// </summary>
	private float _switchTimer;

	private float _switchDuration;

	public void AttachTo(MaterialEventNode2 parent)
	{
		// If the node already had a parent, Detach hands this node's own children to that old
		// parent, so the node arrives here as a leaf.
		Detach();
		if (parent == null)
		{
			return;
		}
		_parent = parent;
		if (!_parent._children.Contains(this))
		{
			_parent._children.Add(this);
		}
	}

	/// <summary>
	/// A root node returns at once and keeps its children; any other node is replaced in its parent
	/// by its own children, so events deeper in the tree survive.
	/// </summary>
	public void Detach()
	{
		if (_parent == null)
		{
			return;
		}
		_parent._children.Remove(this);
		if (_children.Any())
		{
			// Iterates a copy because each re-attach removes the child from this node's child list.
			List<MaterialEventNode2> list = new List<MaterialEventNode2>(_children);
			foreach (MaterialEventNode2 item in list)
			{
				_children.Remove(item);
				// Clearing the link first makes the Detach inside AttachTo return early, so the
				// child keeps its own subtree.
				item._parent = null;
				item.AttachTo(_parent);
			}
		}
		_parent = null;
	}

	/// <summary>
	/// Pre-order traversal, because children copy or blend from their parent's values for this
	/// frame.
	/// </summary>
	public void Update(float dt)
	{
		UpdateMaterialParams(dt);
		foreach (MaterialEventNode2 child in _children)
		{
			child.Update(dt);
		}
	}

	private void UpdateMaterialParams(float dt)
	{
		// Without a profile the node mirrors its parent, which is how the rest node of an
		// exclusive split keeps the parent's look.
		if (MaterialProfile == null)
		{
			if (_parent != null)
			{
				_shadePower = _parent._shadePower;
				_shadeColor = _parent._shadeColor;
				_rimColor = _parent._rimColor;
				_rimPower = _parent._rimPower;
				_lumination = _parent._lumination;
				_fillColorPower = _parent._fillColorPower;
				_fillColor = _parent._fillColor;
			}
			return;
		}
		// Nodes created without a switch duration, including every non-exclusive event node, snap
		// straight to the profile.
		if (_parent == null || _switchDuration <= 0.0001f)
		{
			_shadePower = MaterialProfile.ShadePower;
			_shadeColor = MaterialProfile.ShadeColor;
			_rimColor = MaterialProfile.RimColor;
			_rimPower = MaterialProfile.RimPower;
			_lumination = MaterialProfile.Lumination;
			_fillColorPower = MaterialProfile.FillColorPower;
			_fillColor = MaterialProfile.FillColor;
			return;
		}
		// Example: duration 0.5 and dt 0.1, so after three frames the timer is 0.3, progress is
		// 0.6, and each value lies 60% of the way from the parent's to the profile's.
		_switchTimer = Mathf.Clamp(_switchTimer + dt, 0f, _switchDuration);
		float progress = _switchTimer / _switchDuration;
		_shadePower = Mathf.Lerp(_parent._shadePower, MaterialProfile.ShadePower, progress);
		_rimPower = Mathf.Lerp(_parent._rimPower, MaterialProfile.RimPower, progress);
		_lumination = Mathf.Lerp(_parent._lumination, MaterialProfile.Lumination, progress);
		_fillColorPower = Mathf.Lerp(_parent._fillColorPower, MaterialProfile.FillColorPower, progress);
		LerpColor(ref _parent._shadeColor, ref MaterialProfile.ShadeColor, progress, out _shadeColor);
		LerpColor(ref _parent._rimColor, ref MaterialProfile.RimColor, progress, out _rimColor);
		LerpColor(ref _parent._fillColor, ref MaterialProfile.FillColor, progress, out _fillColor);
	}

	private static void LerpColor(ref Color startColor, ref Color targetColor, float lerpValue, out Color resultColor)
	{
		resultColor = new Color
		{
			a = Mathf.Lerp(startColor.a, targetColor.a, lerpValue),
			r = Mathf.Lerp(startColor.r, targetColor.r, lerpValue),
			g = Mathf.Lerp(startColor.g, targetColor.g, lerpValue),
			b = Mathf.Lerp(startColor.b, targetColor.b, lerpValue)
		};
	}

	/// <summary>
	/// Each handler therefore receives the values of the deepest node that holds it.
	/// </summary>
	public void ApplyMaterialParams()
	{
		if (_children.Count == 0)
		{
			foreach (MaterialHandler2 handler in _handlers)
			{
				SetMaterialParams(handler);
			}
			return;
		}
		foreach (MaterialEventNode2 child in _children)
		{
			child.ApplyMaterialParams();
		}
	}

	public void SetMaterialParams(MaterialHandler2 materialHandler)
	{
		materialHandler.ShadePower = _shadePower;
		materialHandler.ShadeColor = _shadeColor;
		materialHandler.RimColor = _rimColor;
		materialHandler.RimPower = _rimPower;
		materialHandler.Lumination = _lumination;
		materialHandler.FillColorPower = _fillColorPower;
		materialHandler.FillColor = _fillColor;
	}

	/// <summary>
	/// Recurses to every leaf. Example split: handlers {A,B,C} with exclusive {B} give an exclusive
	/// child {B} that blends in, and a rest child {A,C} that mirrors this node.
	/// </summary>
	public void StartEvent(object holder, MaterialProfile materialProfile, float switchDuration, IEnumerable<MaterialHandler2> exclusiveHandlers = null)
	{
		if (_children.Any())
		{
			foreach (MaterialEventNode2 child in _children)
			{
				child.StartEvent(holder, materialProfile, switchDuration, exclusiveHandlers);
			}
			return;
		}
		if (exclusiveHandlers == null)
		{
			MaterialEventNode2 materialEventNode = new MaterialEventNode2
			{
				_handlers = new List<MaterialHandler2>(_handlers),
				Holder = holder,
				MaterialProfile = materialProfile
			};
			materialEventNode.AttachTo(this);
			return;
		}
		List<MaterialHandler2> exclusiveList = _handlers.Where((MaterialHandler2 x) => exclusiveHandlers.Contains(x)).ToList();
		List<MaterialHandler2> restList = _handlers.Where((MaterialHandler2 x) => !exclusiveHandlers.Contains(x)).ToList();
		MaterialEventNode2 exclusiveNode = new MaterialEventNode2
		{
			_handlers = exclusiveList,
			Holder = holder,
			MaterialProfile = materialProfile,
			IsExclusive = true,
			_switchDuration = switchDuration
		};
		MaterialEventNode2 restNode = new MaterialEventNode2
		{
			_handlers = restList,
			Holder = holder,
			MaterialProfile = null
		};
		exclusiveNode.AttachTo(this);
		restNode.AttachTo(this);
	}

	public void StopEvent(object holder)
	{
		// The loop runs on a copy, because a child's Detach edits this node's child list.
		List<MaterialEventNode2> list = new List<MaterialEventNode2>(_children);
		foreach (MaterialEventNode2 item in list)
		{
			item.StopEvent(holder);
		}
		if (Holder == holder)
		{
			Detach();
		}
	}

	public void RemovematerialHandler(MaterialHandler2 materialHandler)
	{
		_handlers.Remove(materialHandler);
		foreach (MaterialEventNode2 child in _children)
		{
			child.RemovematerialHandler(materialHandler);
		}
	}

	/// <summary>
	/// Exclusive nodes do not take the new handler but still pass it on. applyParams writes at once
	/// only at leaves.
	/// </summary>
	public void AddMaterialHandler(MaterialHandler2 materialHandler, bool applyParams = false)
	{
		if (!IsExclusive)
		{
			_handlers.Add(materialHandler);
			if (applyParams && _children.Count == 0)
			{
				SetMaterialParams(materialHandler);
			}
		}
		foreach (MaterialEventNode2 child in _children)
		{
			child.AddMaterialHandler(materialHandler, applyParams);
		}
	}

	/// <summary>
	/// Unlinks the direct children but leaves their subtrees intact.
	/// </summary>
	public void Reset()
	{
		foreach (MaterialEventNode2 child in _children)
		{
			child._parent = null;
		}
		_children.Clear();
		_handlers.Clear();
	}

	/// <summary>
	/// Leaves return before removing anything, so only interior nodes lose these handlers.
	/// </summary>
	public void RemoveHandlersFromParentNodes(IEnumerable<MaterialHandler2> handlers)
	{
		if (!_children.Any())
		{
			return;
		}
		_handlers.RemoveAll((MaterialHandler2 x) => handlers.Contains(x));
		foreach (MaterialEventNode2 child in _children)
		{
			child.RemoveHandlersFromParentNodes(handlers);
		}
	}
}
