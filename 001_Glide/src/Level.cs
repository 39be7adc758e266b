/*
 * Holds a level's name, its bonus value and the block types that the level uses.
 */
using System;

namespace Glide
{
    public struct Level
    {
        public String name;
        public int bonus;
        public BlockType[] types;
        public Level(String newName, int newBonus, BlockType[] typeList)
        {
            name = newName;
            bonus = newBonus;
            types = typeList;
        }
    }
} // namespace Glide
