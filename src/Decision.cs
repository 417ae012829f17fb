/*
 * Abstract ScriptableObject base for AI checks that return true or false.
 */
using UnityEngine;

public abstract class Decision : ScriptableObject
{
    public abstract bool Decide(StateController controller);
}
