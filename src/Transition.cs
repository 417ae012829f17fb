/*
 * Pairs a decision with the states chosen when it returns true or false.
 */
using UnityEngine;

[System.Serializable]
public class Transition
{
    public Decision decision;
    public State trueState;
    public State falseState;
}
