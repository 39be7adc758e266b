/*
 * Loads the four music tracks from the content Music folder as SoundEffect objects. The fields
 * stay null until LoadMusic is called with a ContentManager.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace WindowsGame1
{
    class MusicManager
    {
        public SoundEffect inGame;
        public SoundEffect intro;
        public SoundEffect lost;
        public SoundEffect winning;

        public MusicManager()
        {

        }

        public void LoadMusic(ContentManager Content)
        {
            // Asset names contain spaces and must match the content names exactly.
            inGame = Content.Load<SoundEffect>("Music\\Game Jam - IN GAME");
            intro = Content.Load<SoundEffect>("Music\\Game Jam - Intro");
            lost = Content.Load<SoundEffect>("Music\\Game Jam Ending lost");
            winning = Content.Load<SoundEffect>("Music\\TREX - winning");
        }
    }
}
