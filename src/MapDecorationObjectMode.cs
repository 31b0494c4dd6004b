/// <summary>
/// Display mode of a decoration on the map: NORMAL opaque, PLACE_ENABLE at 80 % alpha, any other
/// value dark grey at 80 % alpha. The spelling of PLASE_DISABLE is the one the sources use.
/// </summary>
public enum MapDecorationObjectMode
{
	NORMAL,
	PLACE_ENABLE,
	PLASE_DISABLE
}
