/*
 * Kinds of board fill: nothing, a solid colour, or an image from a file, a resource or raw
 * content.
 */
namespace ZalveRo.Core.Board
{
	enum ColorStyle
	{
		Transparent = 0,
		SolidColor,
		ImageFile,
		ImageResource,
		ImageContent
	}
}
