/// <summary>
/// Footprint checked by GridLayoutChecker: ONE is one cell, TWO four cells, THREE nine cells.
/// </summary>
public enum GridSizeType
{
	ONE,
	TWO,
	THREE
}
