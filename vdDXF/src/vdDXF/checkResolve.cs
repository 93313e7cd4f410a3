/*
 * Six named cases with explicit values 0 through 5.
 */
namespace vdDXF
{
	internal enum checkResolve
	{
		LineTypeWithText = 0,
		DimArrowBlock = 1,
		HeaderValues = 2,
		DimStyleTextStyle = 3,
		DimensionBlock = 4,
		InvInsert = 5
	}
}
