/*
 * Loads every sound effect from the content SFX folder into public fields that other code plays
 * directly. All fields are null until LoadSFX runs with a ContentManager. The scream sounds are
 * loaded only into the screams array, indexed 0 to 9.
 */
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace WindowsGame1
{
    class SFXManager
    {
        public SoundEffect time1;
        public SoundEffect time10;
        public SoundEffect time15;
        public SoundEffect time30;
        public SoundEffect time45;
        public SoundEffect time60;
        public SoundEffect FireworkLoop01;
        public SoundEffect GameBegin01;
        public SoundEffect Impact01;
        public SoundEffect ObjectBounce02;
        public SoundEffect ObjectWooshLR;
        public SoundEffect ObjectWooshRL;
        public SoundEffect Release02;
        public SoundEffect RopeCreakA01;
        public SoundEffect RopeCreakB01;
        public SoundEffect RopeCreakC01;
        public SoundEffect RopeCreakD01;
        public SoundEffect firecracker01;
        public SoundEffect ScreamsV01;
        public SoundEffect ScreamsW01;
        public SoundEffect ScreamsX01;
        public SoundEffect ScreamsY01;
        public SoundEffect ScreamsZ01;
        public SoundEffect SreamA01;
        public SoundEffect SreamB01;
        public SoundEffect SreamC01;
        public SoundEffect SreamD01;
        public SoundEffect SreamE01;
        /// <summary>
        /// Holds the ten scream variants in the fixed order that LoadSFX assigns.
        /// </summary>
        public SoundEffect[] screams;

        public SFXManager()
        {

        }

        /// <summary>
        /// Each Content.Load call resolves its path relative to the ContentManager's root directory
        /// and throws ContentLoadException if the asset is missing, so one absent file stops the
        /// remaining loads. Repeated calls with the same manager return the cached instances.
        /// </summary>
        public void LoadSFX(ContentManager Content)
        {
            time1 = Content.Load<SoundEffect>("SFX\\01seconds");
            time10 = Content.Load<SoundEffect>("SFX\\10seconds");
            time15 = Content.Load<SoundEffect>("SFX\\15seconds");
            time30 = Content.Load<SoundEffect>("SFX\\30seconds");
            time45 = Content.Load<SoundEffect>("SFX\\45seconds");
            time60 = Content.Load<SoundEffect>("SFX\\60seconds");
            FireworkLoop01 = Content.Load<SoundEffect>("SFX\\FireworkLoop01");
            GameBegin01 = Content.Load<SoundEffect>("SFX\\GameBegin01");
            Impact01 = Content.Load<SoundEffect>("SFX\\Impact01");
            ObjectBounce02 = Content.Load<SoundEffect>("SFX\\ObjectBounce02");
            // The left-to-right whoosh field loads the ObjectWhoosh01 asset, while the
            // right-to-left field loads ObjectWhooshRL.
            ObjectWooshLR = Content.Load<SoundEffect>("SFX\\ObjectWhoosh01");
            ObjectWooshRL = Content.Load<SoundEffect>("SFX\\ObjectWhooshRL");
            Release02 = Content.Load<SoundEffect>("SFX\\Release02");
            RopeCreakA01 = Content.Load<SoundEffect>("SFX\\RopeCreakA01");
            RopeCreakB01 = Content.Load<SoundEffect>("SFX\\RopeCreakB01");
            RopeCreakC01 = Content.Load<SoundEffect>("SFX\\RopeCreakC01");
            RopeCreakD01 = Content.Load<SoundEffect>("SFX\\RopeCreakD01");
            firecracker01 = Content.Load<SoundEffect>("SFX\\firecracker01");
            // A new ten-slot array is allocated on every call, so a caller picking a random scream
            // can draw an index from 0 to 9, for example Random.Next(10).
            screams = new SoundEffect[10];
            screams[0] = Content.Load<SoundEffect>("SFX\\ScreamsV01");
            screams[1] = Content.Load<SoundEffect>("SFX\\ScreamsW01");
            screams[2] = Content.Load<SoundEffect>("SFX\\ScreamsX01");
            screams[3] = Content.Load<SoundEffect>("SFX\\ScreamsY01");
            screams[4] = Content.Load<SoundEffect>("SFX\\ScreamsZ01");
            screams[5] = Content.Load<SoundEffect>("SFX\\SreamA01");
            screams[6] = Content.Load<SoundEffect>("SFX\\SreamB01");
            screams[7] = Content.Load<SoundEffect>("SFX\\SreamC01");
            screams[8] = Content.Load<SoundEffect>("SFX\\SreamD01");
            screams[9] = Content.Load<SoundEffect>("SFX\\SreamE01");
        }
    }
}
