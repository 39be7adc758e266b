/*
 * The enemy kinds a level file names, matched ignoring case.
 */
namespace StickyFingaz.Level.Enemies
{
    public enum EnemyType
    {
        BUNNY,
        BEAR
    }
}
