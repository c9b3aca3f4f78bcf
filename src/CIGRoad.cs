using IXBEROEngine;

/// <summary>
/// A road tile (road, walkway, river or rail prefab). A building with one beside it has its road.
/// </summary>
public class CIGRoad : GridTile
{
}
