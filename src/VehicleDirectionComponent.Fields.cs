using UnityEngine;

public partial class VehicleDirectionComponent
{
	// 方向ごとのオブジェクト (inspector)
	public GameObject northEast;
	public GameObject northWest;
	public GameObject southEast;
	public GameObject southWest;

	// 現在表示中のオブジェクトと方向; NONE until the first setDirection
	protected GameObject _currentObj;
	protected DirectionType _currentDirection = DirectionType.NONE;
}
