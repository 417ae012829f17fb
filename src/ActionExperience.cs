/// <summary>
/// Indexes Player.actionExperience, so the values follow its entries: Destroy 5, Place 5, Craft 10.
/// </summary>
public enum ActionExperience { Destroy, Place, Craft }
