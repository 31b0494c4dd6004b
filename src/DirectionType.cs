/// <summary>
/// Facing of the user and vehicle direction components. NONE is the "not yet set" value the
/// components start with; DEFAULT is returned only for an angle that matches no sector (NaN).
/// The four cardinal values are used by AirplaneDirectionComponent only.
/// </summary>
public enum DirectionType
{
	NONE,
	DEFAULT,
	NORTH_EAST,
	NORTH_WEST,
	SOUTH_EAST,
	SOUTH_WEST,
	NORTH,
	SOUTH,
	EAST,
	WEST
}
