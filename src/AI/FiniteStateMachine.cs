/*
 * Holds one state object per ID, each bound to the owner when it is registered, and keeps a single
 * current state. ChangeState calls Exit on the old state before Enter on the new one, and Update
 * forwards to the current state's Execute. Nothing runs until the first ChangeState.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Serialization
{
    /// <summary>
    /// Runs one FSMState of its owner at a time: Exit the old state, Enter the new one, Execute on Update.
    /// </summary>
    public class FiniteStateMachine<T, U>
    {
        private readonly T _owner;
        private readonly Dictionary<U, FSMState<T, U>> _states = new Dictionary<U, FSMState<T, U>>();
        private FSMState<T, U> _current;

        public FiniteStateMachine(T owner)
        {
            _owner = owner;
        }

        public void RegisterState(FSMState<T, U> state)
        {
            state.RegisterState(_owner);
            // Registering a second state with the same ID replaces the first.
            _states[state.StateID] = state;
        }

        public void ChangeState(U stateID)
        {
            FSMState<T, U> state;
            if (!_states.TryGetValue(stateID, out state))
            {
                // An unknown ID is only logged, and the current state keeps running.
                Debug.LogError("State not registered: " + stateID);
                return;
            }
            ChangeState(state);
        }

        public void ChangeState(FSMState<T, U> state)
        {
            if (_current != null)
            {
                _current.Exit();
            }
            _current = state;
            _current.Enter();
        }

        public void Update()
        {
            if (_current != null)
            {
                _current.Execute();
            }
        }
    }
}
