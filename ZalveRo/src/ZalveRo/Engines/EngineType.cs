/*
 * Names the supported Go engine kinds, numbered from zero in declared order.
 */
namespace  ZalveRo.Engines
{
	enum EngineType
	{
		GNUGo = 0,
		Fuego,
		AmiGoGtp,
		Orego,
		Oakfoam,
		Pachi,
	}
}
