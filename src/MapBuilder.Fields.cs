/// <summary>
/// The icon factory given to the constructor; makeArrow builds the area arrows with it.
/// </summary>
public partial class MapBuilder
{
	protected MapObjIconFactory factory;
}
