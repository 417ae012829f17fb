/// <summary>
/// Tool tiers come in rising order from Wood, because BetterOREqual ranks by declaration order and
/// a tool's block damage is its value (Wood 1, Stone 2...). Meat is not a tier and comes last;
/// Wood and Meat burn. None is 0, the value of an unassigned field.
/// </summary>
public enum BlockMaterial { None, Wood, Stone, Iron, Diamond, Meat }
