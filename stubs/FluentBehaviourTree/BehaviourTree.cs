// Stands in for FluentBehaviourTree (ashleydavis, 2015 API with TimeData.deltaTime), called members only.
using System;
using System.Collections.Generic;

namespace FluentBehaviourTree
{
	public enum BehaviourTreeStatus
	{
		Success, Failure, Running
	}

	public struct TimeData
	{
		public float deltaTime;

		public TimeData(float deltaTime)
		{
			this.deltaTime = deltaTime;
		}
	}

	public interface IBehaviourTreeNode
	{
		BehaviourTreeStatus Tick(TimeData time);
	}

	class ActionNode : IBehaviourTreeNode
	{
		readonly Func<TimeData, BehaviourTreeStatus> fn;

		public ActionNode(Func<TimeData, BehaviourTreeStatus> fn) { this.fn = fn; }

		public BehaviourTreeStatus Tick(TimeData time) { return fn(time); }
	}

	// Sequence stops at the first child that does not succeed; Selector at the first that does not fail.
	class CompositeNode : IBehaviourTreeNode
	{
		public readonly List<IBehaviourTreeNode> children = new List<IBehaviourTreeNode>();
		readonly BehaviourTreeStatus passOn;

		public CompositeNode(BehaviourTreeStatus passOn) { this.passOn = passOn; }

		public BehaviourTreeStatus Tick(TimeData time)
		{
			foreach (var child in children)
			{
				var status = child.Tick(time);
				if (status != passOn)
					return status;
			}
			return passOn;
		}
	}

	public class BehaviourTreeBuilder
	{
		IBehaviourTreeNode curNode;
		readonly Stack<CompositeNode> parentNodeStack = new Stack<CompositeNode>();

		/// <summary>
		/// Every name argument is dropped in this stub, while FluentBehaviourTree passes it on to
		/// the node it builds.
		/// </summary>
		public BehaviourTreeBuilder Do(string name, Func<TimeData, BehaviourTreeStatus> fn)
		{
			if (parentNodeStack.Count <= 0)
				throw new ApplicationException("Can't create an unnested ActionNode, it must be a leaf node.");
			parentNodeStack.Peek().children.Add(new ActionNode(fn));
			return this;
		}

		public BehaviourTreeBuilder Condition(string name, Func<TimeData, bool> fn)
		{
			return Do(name, t => fn(t) ? BehaviourTreeStatus.Success : BehaviourTreeStatus.Failure);
		}

		public BehaviourTreeBuilder Sequence(string name) { return Push(new CompositeNode(BehaviourTreeStatus.Success)); }

		public BehaviourTreeBuilder Selector(string name) { return Push(new CompositeNode(BehaviourTreeStatus.Failure)); }

		public BehaviourTreeBuilder Splice(IBehaviourTreeNode subTree)
		{
			if (subTree == null)
				throw new ArgumentNullException("subTree");
			if (parentNodeStack.Count <= 0)
				throw new ApplicationException("Can't splice an unnested sub-tree, there must be a parent-tree.");
			parentNodeStack.Peek().children.Add(subTree);
			return this;
		}

		public BehaviourTreeBuilder End()
		{
			curNode = parentNodeStack.Pop();
			return this;
		}

		public IBehaviourTreeNode Build()
		{
			if (curNode == null)
				throw new ApplicationException("Can't create a behaviour tree with zero nodes");
			return curNode;
		}

		BehaviourTreeBuilder Push(CompositeNode node)
		{
			if (parentNodeStack.Count > 0)
				parentNodeStack.Peek().children.Add(node);
			parentNodeStack.Push(node);
			return this;
		}
	}
}
