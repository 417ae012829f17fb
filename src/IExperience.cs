/*
 * Declares adding experience by action or raw amount, and subtracting it.
 */
using UnityEngine;

public interface IExperience
{
    void AddExperience(ActionExperience action, int quantity = 1);

    void AddExperience(int newExperience, int quantity = 1);

    void SubstractExperience(int newExperience);
}
