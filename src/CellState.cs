/// <summary>
/// Names four cell states: Normal, NoRes, Upgradeable and Locked.
/// </summary>
public enum CellState { Normal, NoRes, Upgradeable, Locked }
