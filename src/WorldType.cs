/*
 * World variants Regular, Space and Primal; Regular is the zero default.
 */
using UnityEngine;

public enum WorldType { Regular, Space, Primal }
