/*
 * A decision table. Each condition gets two bits, one for true and one for false; a decision runs
 * its action when the bits of one of its When rules all hold and those of none of its Except rules
 * do. Execute goes through the decisions in the order they were made and evaluates the conditions
 * afresh for each one, so an action can change what the later decisions see.
 */
using System;
using System.Collections.Generic;

namespace Beltelio.Util
{
	public class DecisionTable
	{
		readonly List<Condition> _conditions = new List<Condition>();
		readonly List<Decision> _decisions = new List<Decision>();

		public ICondition AddCondition(Func<bool> predicate)
		{
			var condition = new Condition(predicate, _conditions.Count);
			_conditions.Add(condition);
			return condition;
		}

		public IDecision MakeDecision(Action action)
		{
			var decision = new Decision(action);
			_decisions.Add(decision);
			return decision;
		}

		public void Execute()
		{
			foreach (var decision in _decisions)
			{
				long truths = 0;
				foreach (var condition in _conditions)
				{
					truths |= condition.Predicate() ? condition.IsTrue : condition.IsFalse;
				}
				if (decision.Matches(truths))
				{
					decision.Action();
				}
			}
		}

		class Condition : ICondition
		{
			public readonly Func<bool> Predicate;
			readonly int _index;

			public Condition(Func<bool> predicate, int index)
			{
				Predicate = predicate;
				_index = index;
			}

			public long IsTrue
			{
				get { return 1L << (_index * 2); }
			}

			public long IsFalse
			{
				get { return 1L << (_index * 2 + 1); }
			}
		}

		class Decision : IDecision
		{
			public readonly Action Action;
			readonly List<long> _when = new List<long>();
			readonly List<long> _except = new List<long>();

			public Decision(Action action)
			{
				Action = action;
			}

			public IDecision When(params long[] truths)
			{
				_when.Add(Combine(truths));
				return this;
			}

			public IDecision Except(params long[] truths)
			{
				_except.Add(Combine(truths));
				return this;
			}

			public bool Matches(long truths)
			{
				return _when.Exists(rule => (truths & rule) == rule) && !_except.Exists(rule => (truths & rule) == rule);
			}

			static long Combine(long[] truths)
			{
				long rule = 0;
				foreach (var truth in truths)
				{
					rule |= truth;
				}
				return rule;
			}
		}
	}
}
