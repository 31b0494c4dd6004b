/// <summary>
/// MapMaker and MapBaseController write "using Master;" and use no type from it. C# accepts the
/// directive only for a namespace that holds a type, hence this empty holder.
/// </summary>
namespace Master
{
	internal static class MasterNamespace
	{
	}
}
