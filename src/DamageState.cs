/// <summary>
/// Ordered from least to most damaged; the damage code compares states with &lt;=, so a block only
/// moves forward.
/// </summary>
public enum DamageState {
    Whole,
    Fine,
    HalfBroken,
    Broken,
}
