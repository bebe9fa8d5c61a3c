/*
 * Wraps an alarm State flag value as a comparable, equatable object. GetWrapper hands out one
 * shared instance per state from a static collection, which is also exposed as ValuesCollection.
 * Comparison ranks states by a priority derived from their flags.
 */
using System;
using System.Collections.ObjectModel;

using RALROVO.AlarmServer.Shared.Data;
using RALROVO.Controls.Wpf.DataGridExtensions;
using RALROVO.DataModel.Collections;

namespace RALROVO.AlarmServer.DataModel.Data
{
    public class AlarmState : IComparable, IComparable<AlarmState>, IValuesCollection, IEquatable<AlarmState>
    {
        #region Fields

        /// <summary>
        /// Static, so every instance shares it; it holds one wrapper for each state ever requested
        /// through GetWrapper.
        /// </summary>
        private static BindableCollectionWithDictionary<State, object> m_ValuesDictionary =
            new BindableCollectionWithDictionary<State, object>();
        private State m_Value;
        #endregion Fields

        #region Public properties
        public State Value
        {
            get { return m_Value; }
            private set { m_Value = value; }
        }

        public bool IsActive
        {
            get
            {
                return GetState(Value, State.Active);
            }
        }

        public bool IsAcknowledged
        {
            get
            {
                return GetState(Value, State.Acknowledged);
            }
        }

        public bool IsOk
        {
            get
            {
                return GetState(Value, State.Ok);
            }
        }

        public bool IsMemory
        {
            get
            {
                return GetState(Value, State.Memory);
            }
        }

        public bool IsUnknown
        {
            get
            {
                {
                    return GetState(Value, State.Unknown);
                }
            }
        }
        #endregion Public properties

        #region Constructor
        public AlarmState()
            : this(State.Unknown)
        {
        }

        private AlarmState(State state)
        {
            Value = state;
        }
        #endregion Constructor

        #region Public methods

        /// <summary>
        /// Returns the cached wrapper, creating it on first request, so two calls for the same
        /// state return the same object.
        /// </summary>
        public static AlarmState GetWrapper(State state)
        {
            if (!m_ValuesDictionary.ContainsKey(state))
                m_ValuesDictionary.Add(state, new AlarmState(state));
            return m_ValuesDictionary.GetValue(state) as AlarmState;
        }
        public override string ToString()
        {
            return Value.ToString();
        }

        #endregion Public methods

        #region IComparable Members

        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (!(obj is AlarmState))
                throw new ArgumentException("Object to compare must be of type State.");

            AlarmState other = obj as AlarmState;
            return this.CompareTo(other);
        }

        /// <summary>
        /// Subtracts priorities: an active, unacknowledged, non-memory state (64) against one that
        /// is only Ok (2) gives 62, so it sorts after it in ascending order.
        /// </summary>
        public int CompareTo(AlarmState other)
        {
            return GetComparableIntValue() - other.GetComparableIntValue();
        }

        /// <summary>
        /// Active states rank above all inactive ones: acknowledged 16, memory 32, otherwise 64.
        /// Inactive states rank memory 8, acknowledged 4, Ok 2, anything else 0. Acknowledged is
        /// tested before memory, so an active state carrying both flags gets 16.
        /// </summary>
        private int GetComparableIntValue()
        {
            if (IsActive)
            {
                if (IsAcknowledged) return 16;
                if (IsMemory) return 32;
                return 64;
            }
            if (IsMemory) return 8;
            if (IsAcknowledged) return 4;
            if (IsOk) return 2;
            return 0;
        }

        /// <summary>
        /// Unknown is matched by equality and the other flags by bit test. A value with other flags
        /// set is therefore never reported as unknown, while any shared bit makes a flag count.
        /// </summary>
        private bool GetState(State state, State askedState)
        {
            bool isAsked = false;
            if (askedState == State.Unknown)
            {
                isAsked = state == State.Unknown;
            }
            else
            {
                isAsked = ((state & askedState) > 0);
            }
            return isAsked;
        }
        #endregion IComparable Members

        #region IValuesCollection Members
        public ObservableCollection<object> ValuesCollection
        {
            get { return m_ValuesDictionary; }
        }
        #endregion IValuesCollection Members

        #region IEquatable Members
        /// <summary>
        /// Equal states give equal hash codes, consistent with Equals comparing only Value.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Value;
        }

        public override bool Equals(object obj)
        {
            return obj is AlarmState && Equals(obj as AlarmState);
        }

        public bool Equals(AlarmState other)
        {
            return this.Value == other.Value;
        }
        #endregion IEquatable Members

    }
}
