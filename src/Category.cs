/*
 * Lists the item categories Building, Tools, Materials and Smelting.
 */
using UnityEngine;

public enum Category { Building, Tools, Materials, Smelting}
