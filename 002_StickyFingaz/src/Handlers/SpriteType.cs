/*
 * Chooses whether a Sprite is drawn at its Position or into its Rectangle.
 */
namespace StickyFingaz.Handlers
{
    public enum SpriteType
    {
        NORMAL,
        DESTINATION_RECTANGLE
    }
}
