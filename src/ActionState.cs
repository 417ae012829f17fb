/*
 * Abstract ScriptableObject base for pluggable AI actions run on a StateController.
 */
using UnityEngine;

public abstract class ActionState : ScriptableObject
{
    public abstract void Act(StateController controller);
}
