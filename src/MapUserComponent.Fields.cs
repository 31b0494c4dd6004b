public partial class MapUserComponent
{
	// 子オブジェクトのディレクション; set in Awake from GetComponentInChildren
	protected UserDirectionComponent _direction;
}
