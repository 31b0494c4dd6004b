public partial class MapVehicleComponent
{
	// 子オブジェクトのディレクション; set in Awake and again when the vehicle model changes
	protected VehicleDirectionComponent _direction;
}
