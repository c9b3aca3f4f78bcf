/*
 * The states a building can be in: Constructing, Normal or Demolishing.
 */
namespace IXBEROEngine
{
	public enum BuildingState
	{
		Constructing,
		Normal,
		Demolishing
	}
}
