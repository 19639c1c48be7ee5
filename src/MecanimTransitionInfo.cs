/*
 * Stores Animator transition data per animator name in a ScriptableObject and answers lookups on
 * it. Each AnimatorTransition keeps a serialized list of Transition structs. On first request it
 * builds hash-keyed dictionaries from that list: by transition hash, by source state, by
 * destination state, and a merged state table. ReverseStateHash uses these dictionaries to turn a
 * hash back into a name. The outer object's entries are replaced or appended by InsertOrUpdate and
 * found by GetAnimatorTransition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MecanimTransitionInfo : ScriptableObject
{
    #region Public Subtypes

    [Serializable]
    public class AnimatorTransition
    {
        #region Public Fields

        /// <summary>
        /// This is the key used by InsertOrUpdate and GetAnimatorTransition. It is compared with
        /// ==, so matching is exact and case sensitive.
        /// </summary>
        public string animatorName;

        [SerializeField]
        public List<Transition> transitionData;

        #endregion

        #region Private Fields

        /// <summary>
        /// Lazy caches filled from transitionData on first access. They are never rebuilt
        /// afterwards, so later changes to transitionData do not show up in them.
        /// </summary>
        private Dictionary<int, Transition> _transitionHashData;
        private Dictionary<int, Transition> _transitionDestinationData;
        private Dictionary<int, Transition> _transitionSourceData;
        private Dictionary<int, State> _stateData;

        #endregion

        #region Public Properties

        /// <summary>
        /// Keyed by each transition's own uniqueNameHash. If two transitions share a hash, the
        /// later one in the list wins.
        /// </summary>
        public Dictionary<int, Transition> transitionHashData
        {
            get
            {
                if (_transitionHashData == null)
                {
                    _transitionHashData = new Dictionary<int, Transition>();
                    foreach (Transition transition in transitionData)
                    {
                        _transitionHashData[transition.uniqueNameHash] = transition;
                    }
                }

                return _transitionHashData;
            }
        }

        public Dictionary<int, Transition> transitionDestinationData
        {
            get
            {
                if (_transitionDestinationData == null)
                {
                    _transitionDestinationData = new Dictionary<int, Transition>();
                    foreach (Transition transition in transitionData)
                    {
                        _transitionDestinationData[transition.dstState.uniqueNameHash] = transition;
                    }
                }

                return _transitionDestinationData;
            }
        }

        /// <summary>
        /// When several transitions leave the same state, only the last one in list order is kept.
        /// This table tells which state has a hash, not every transition that leaves it.
        /// </summary>
        public Dictionary<int, Transition> transitionSourceData
        {
            get
            {
                if (_transitionSourceData == null)
                {
                    _transitionSourceData = new Dictionary<int, Transition>();
                    foreach (Transition transition in transitionData)
                    {
                        _transitionSourceData[transition.srcState.uniqueNameHash] = transition;
                    }
                }

                return _transitionSourceData;
            }
        }

        /// <summary>
        /// A source state whose hash is 0 is not added, while destination states always are. A
        /// state seen more than once keeps its last copy.
        /// </summary>
        public Dictionary<int, State> stateData
        {
            get
            {
                if (_stateData == null)
                {
                    _stateData = new Dictionary<int, State>();
                    foreach (Transition transition in transitionData)
                    {
                        if (transition.srcState.uniqueNameHash != 0)
                        {
                            _stateData[transition.srcState.uniqueNameHash] = transition.srcState;
                        }
                        _stateData[transition.dstState.uniqueNameHash] = transition.dstState;
                    }

                }

                return _stateData;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Tries source states, then destination states, then transition hashes, and returns the
        /// first name found. A hash found in none of them comes back as text such as "N/A: 1234".
        /// Only the caches it consults get built.
        /// </summary>
        public string ReverseStateHash(int hash)
        {
            if (transitionSourceData.ContainsKey(hash))
            {
                Transition transition = transitionSourceData[hash];
                return transition.srcState.uniqueName;
            }

            if (transitionDestinationData.ContainsKey(hash))
            {
                Transition transition = transitionDestinationData[hash];
                return transition.dstState.uniqueName;
            }

            if (transitionHashData.ContainsKey(hash))
            {
                return transitionHashData[hash].uniqueName;
            }

            return string.Format("N/A: {0}", hash);
        }

        #endregion
    }

    [Serializable]
    public struct Transition
    {
        public bool atomic;
        public bool canTransitionToSelf;
        [SerializeField]
        public Condition[] conditions;
        [SerializeField]
        public State dstState;
        public float duration;
        public bool mute;
        public float offset;
        [SerializeField]
        public State srcState;
        public string uniqueName;
        public int uniqueNameHash;

        #region Public Methods

        /// <summary>
        /// Returns true as soon as one condition uses a Trigger parameter with the given hash.
        /// Conditions on Float, Int or Bool parameters never match, and an empty array returns
        /// false.
        /// </summary>
        public bool IsTriggeredBy(int triggerHash)
        {
            foreach (Condition cond in conditions)
            {
                Parameter p = cond.parameter;

                if (p.type == AnimatorControllerParameterType.Trigger && p.hash == triggerHash)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }

    /// <summary>
    /// Unity stores serialized enum fields by their numbers, so renumbering these values would
    /// change what already saved assets mean.
    /// </summary>
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9,
    }

    [Serializable]
    public struct Condition
    {
        public float exitTime;
        [SerializeField]
        public Parameter parameter;
        public float threshold;
        public TransitionConditionMode mode;
    }

    [Serializable]
    public struct Parameter
    {
        public bool defaultBool;
        public float defaultFloat;
        public int defaultInt;
        public string name;
        public int hash;
        public AnimatorControllerParameterType type;
    }

    [Serializable]
    public struct State
    {
        public string tag;
        public string uniqueName;
        public int uniqueNameHash;
        public float length;
    }

    /// <summary>
    /// These values are also stored as numbers, so they must keep their explicit values.
    /// </summary>
    public enum TransitionConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        ExitTime = 5,
        Equals = 6,
        NotEqual = 7,
    }

    #endregion

    #region Private Fields

    [SerializeField]
    private List<AnimatorTransition> _animatorTransitionData;

    #endregion

    #region Unity Callbacks

    /// <summary>
    /// Makes sure the list exists before Clear, InsertOrUpdate or GetAnimatorTransition iterate
    /// over it.
    /// </summary>
    private void OnEnable()
    {
        if (_animatorTransitionData == null)
            _animatorTransitionData = new List<AnimatorTransition>();
    }

    #endregion

    #region Public Methods

    public void Clear()
    {
        _animatorTransitionData.Clear();
    }

    /// <summary>
    /// An existing entry with the same name gets the new list. If the old list was a different
    /// object, it is emptied first, which empties it for anyone else holding that reference.
    /// Passing the same list again leaves it untouched. With no match, a new entry is appended. The
    /// entry's lookup caches are left as they were.
    /// </summary>
    public void InsertOrUpdate(string p_animatorName, List<Transition> p_transitionData)
    {
        foreach (AnimatorTransition at in _animatorTransitionData)
        {
            if (at.animatorName == p_animatorName)
            {
                if (at.transitionData != p_transitionData)
                    at.transitionData.Clear();
                at.transitionData = p_transitionData;
                return;
            }
        }

        _animatorTransitionData.Add(
            new AnimatorTransition
            {
                animatorName = p_animatorName,
                transitionData = p_transitionData
            });
    }

    /// <summary>
    /// A linear scan that returns the first entry whose name matches, or null when none does.
    /// </summary>
    public AnimatorTransition GetAnimatorTransition(string animatorName)
    {
        foreach (AnimatorTransition at in _animatorTransitionData)
        {
            if (at.animatorName == animatorName)
            {
                return at;
            }
        }

        return null;
    }

    #endregion
}
