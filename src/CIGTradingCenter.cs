/// <summary>
/// A trading building: the building popup offers its upgrade whenever it is below maximumLevel.
/// </summary>
public class CIGTradingCenter : CIGBuilding
{
}
