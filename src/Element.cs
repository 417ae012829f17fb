/*
 * Damage elements Normal, Fire, Water, Heal and Sun, used by IDamageable.
 */
using UnityEngine;

public enum Element { Normal, Fire, Water, Heal, Sun }
