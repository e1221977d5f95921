// Replacement for the utility library's state machine, written from the scripts' calls.
using System;
using System.Collections.Generic;

namespace Cratesmith;

[Serializable]
public abstract class State<TState, TMachine>
{
    public TMachine stateMachine { get; internal set; }

    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }
}

/// <summary>
/// States by id; SetState exits the current state and enters the new one.
/// </summary>
public class StateMachineWithId<TState, TMachine, TId>
    where TState : State<TState, TMachine>
    where TMachine : StateMachineWithId<TState, TMachine, TId>
{
    private readonly Dictionary<TId, TState> m_states = new Dictionary<TId, TState>();
    private TState m_current;

    public TId currentStateId { get; private set; }

    public void AddState(TId id, TState state)
    {
        state.stateMachine = (TMachine)this;
        m_states[id] = state;
    }

    public void SetState(TId id)
    {
        m_current?.OnExit();
        currentStateId = id;
        m_current = m_states[id];
        m_current.OnEnter();
    }

    public void Invoke(Action<TState> action)
    {
        if (m_current != null)
        {
            action(m_current);
        }
    }
}
