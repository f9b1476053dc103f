/*
 * Lists the two sizes, Normal and Mini, that a FabSize value can take.
 */
namespace ESAnywhere.Controls
{
	public enum FabSize
	{
		Normal,
		Mini
	}
}
