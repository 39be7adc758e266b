/*
 * Enumerates timer states: game start, game end, match end, goal scored and stopped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide {
    public enum TimerState { GAME_START, GAME_END, MATCH_END, GOAL_SCORED, STOPPED };
}
