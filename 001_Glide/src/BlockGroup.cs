/*
 * Declares the BlockScore callback type, which receives one Block, and the BlockType values:
 * PERMANENT, two strength levels, WHITE and six colours, with NONE last.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace Glide {
    public delegate void BlockScore(Block reference);
    
    public enum BlockType {
        PERMANENT, STRONG_2, STRONG_3, WHITE, RED, GREEN, BLUE, CYAN, MAGENTA, YELLOW, NONE
    };    
}
