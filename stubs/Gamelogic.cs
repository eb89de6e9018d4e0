// Plain stand-in for the Gamelogic Extensions library: the labelled state machine PlayerController uses.
using System;
using System.Collections.Generic;

namespace Gamelogic.Extensions
{
    public class StateMachine<TLabel>
    {
        private class State
        {
            public Action onStart;
            public Action onUpdate;
            public Action onFixedUpdate;
        }

        private readonly Dictionary<TLabel, State> states = new Dictionary<TLabel, State>();
        private State current;
        private TLabel currentLabel;

        public void AddState(TLabel label, Action onStart = null, Action onUpdate = null, Action onFixedUpdate = null)
        {
            states[label] = new State { onStart = onStart, onUpdate = onUpdate, onFixedUpdate = onFixedUpdate };
        }

        // Setting switches to the state and runs its onStart.
        public TLabel CurrentState
        {
            get { return currentLabel; }
            set
            {
                current = states[value];
                currentLabel = value;
                current.onStart?.Invoke();
            }
        }

        public void Update()
        {
            current?.onUpdate?.Invoke();
        }

        public void FixedUpdate()
        {
            current?.onFixedUpdate?.Invoke();
        }
    }
}
