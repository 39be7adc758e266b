// Small replacement of Farseer Physics 2.x, own code written from its callers (not Farseer): collision categories.
using System;

namespace FarseerGames.FarseerPhysics
{
    [Flags]
    public enum CollisionCategory
    {
        Cat1 = 1, Cat2 = 1 << 1, Cat3 = 1 << 2, Cat4 = 1 << 3, Cat5 = 1 << 4, Cat6 = 1 << 5, Cat7 = 1 << 6, All = -1
    }
}
