/*
 * Builds Puckbreaker's fixed tables once: the 48 block positions, the two score constants and
 * thirty levels. Each level's layout is a letter pattern that Types turns into one BlockType per
 * position. Block i of a layout sits at position i, so pattern order and position order must
 * agree. Both step through the eight rows of one column before moving to the next. The levels
 * array holds the levels in number order, LEVEL_01 first.
 */
namespace Glide
{
    using Microsoft.Xna.Framework;
    using System;

    // The Puckbreaker data: the block grid, the scores and the thirty levels.
    public static partial class LevelManager
    {
        // Block types by letter, in BlockType order: '.' is NONE.
        private const String TYPE_LETTERS = "P23WRGBCMY.";

        /// <summary>
        /// As a static constructor this runs once, before LevelManager is first used. MAX_BLOCKS is
        /// set first because the position array and every Types call take their size from it.
        /// </summary>
        static LevelManager()
        {
            // Six columns of eight blocks in the right half, between the centre zone (x 10) and
            // the goal rails (x 45); each column reads from y -17.5 to 17.5.
            MAX_BLOCKS = 48;
            PB_BLOCK_POSITION = new Vector3[MAX_BLOCKS];
            for (int i = 0; i < MAX_BLOCKS; i++)
            {
                // Column i / 8 gives x and row i % 8 gives z. For example, i = 13 is column 1, row
                // 5, so x = 14 + 4 = 18 and z = -17.5 + 25 = 7.5. The columns run from x 14 to x
                // 34.
                PB_BLOCK_POSITION[i] = new Vector3(14 + (i / 8) * 4, 0, -17.5f + (i % 8) * 5);
            }

            BLOCK_SCORE = 100;
            EXTRA_LIFE = 10000;

            // Each pattern is six groups of eight letters, one group per column. In Warm Up,
            // letters 18 to 21 are R, so column 2 (x 22) gets that type in rows 2 to 5, which is z
            // -7.5 to 7.5. The second argument climbs from 1000 to 5000 over the thirty levels.
            LEVEL_01 = new Level("Warm Up", 1000, Types("......../......../..RRRR../......../......../........"));
            LEVEL_02 = new Level("Two Lines", 1000, Types("......../..GGGG../......../......../..GGGG../........"));
            LEVEL_03 = new Level("Column", 1250, Types("......../......../BBBBBBBB/......../......../........"));
            LEVEL_04 = new Level("Checker", 1250, Types("C.C.C.C./.C.C.C.C/C.C.C.C./......../......../........"));
            LEVEL_05 = new Level("Rainbow", 1500, Types("RRRRRRRR/GGGGGGGG/BBBBBBBB/......../......../........"));
            LEVEL_06 = new Level("Diamond", 1500, Types("......../...YY.../..YMMY../.YMWWMY./..YMMY../...YY..."));
            LEVEL_07 = new Level("White Walls", 1750, Types("......../WWWWWWWW/......../WWWWWWWW/......../........"));
            LEVEL_08 = new Level("First Strong", 1750, Types("......../..2222../.RRRRRR./..2222../......../........"));
            LEVEL_09 = new Level("Stripes", 2000, Types("RRRRRRRR/......../GGGGGGGG/......../BBBBBBBB/........"));
            LEVEL_10 = new Level("Arrow", 2000, Types("...22.../..2CC2../.2CMMC2./2CMYYMC2/......../........"));
            LEVEL_11 = new Level("Posts", 2250, Types("P......P/......../.CCCCCC./.MMMMMM./......../P......P"));
            LEVEL_12 = new Level("Strong Row", 2250, Types("......../22222222/......../RRRRRRRR/......../........"));
            LEVEL_13 = new Level("Box", 2500, Types("......../.333333./.3....3./.3.YY.3./.3....3./.333333."));
            LEVEL_14 = new Level("Twins", 2500, Types("..GG..GG/..GG..GG/......../..BB..BB/..BB..BB/........"));
            LEVEL_15 = new Level("Gate", 2750, Types("PP....PP/......../22222222/RRRRRRRR/......../PP....PP"));
            LEVEL_16 = new Level("Heavy", 2750, Types("......../33333333/......../22222222/......../WWWWWWWW"));
            LEVEL_17 = new Level("Zigzag", 3000, Types("RR....../.RR...../..RR..../...RR.../....RR../.....RR."));
            LEVEL_18 = new Level("Fortress", 3000, Types("P......P/P.3333.P/P.3YY3.P/P.3YY3.P/P.3333.P/P......P"));
            LEVEL_19 = new Level("Colours", 3250, Types("RGBCMYRG/GBCMYRGB/BCMYRGBC/CMYRGBCM/MYRGBCMY/YRGBCMYR"));
            LEVEL_20 = new Level("Strong Colours", 3250, Types("22222222/RGBCMYRG/33333333/......../......../........"));
            LEVEL_21 = new Level("Pillars", 3500, Types("P.P..P.P/......../33333333/......../22222222/........"));
            LEVEL_22 = new Level("Maze", 3500, Types("PPP..PPP/......../..2222../......../PP....PP/33333333"));
            LEVEL_23 = new Level("Split", 3750, Types("3333..../....3333/3333..../....3333/WWWWWWWW/........"));
            LEVEL_24 = new Level("Wall of Three", 3750, Types("33333333/33333333/......../RGBCMYRG/......../........"));
            LEVEL_25 = new Level("Cross", 4000, Types("...33.../...33.../33333333/33333333/...33.../...33..."));
            LEVEL_26 = new Level("Bunker", 4000, Types("P.PPPP.P/..2222../.3RGBC3./.3MYRG3./..2222../P.PPPP.P"));
            LEVEL_27 = new Level("Strong Checker", 4250, Types("3.3.3.3./.3.3.3.3/3.3.3.3./.3.3.3.3/......../........"));
            LEVEL_28 = new Level("Gauntlet", 4250, Types("P......P/.P....P./..3333../..3333../.P....P./P......P"));
            LEVEL_29 = new Level("Full House", 4500, Types("22222222/33333333/RGBCMYRG/GBCMYRGB/33333333/22222222"));
            LEVEL_30 = new Level("Finale", 5000, Types("P333333P/P222222P/PRGBCMYP/PYMCBGRP/P222222P/P333333P"));

            // The array is built after all thirty assignments, so no entry is still null; index 0
            // is LEVEL_01.
            levels = new Level[] { LEVEL_01, LEVEL_02, LEVEL_03, LEVEL_04, LEVEL_05, LEVEL_06, LEVEL_07, LEVEL_08,
                LEVEL_09, LEVEL_10, LEVEL_11, LEVEL_12, LEVEL_13, LEVEL_14, LEVEL_15, LEVEL_16, LEVEL_17, LEVEL_18,
                LEVEL_19, LEVEL_20, LEVEL_21, LEVEL_22, LEVEL_23, LEVEL_24, LEVEL_25, LEVEL_26, LEVEL_27, LEVEL_28,
                LEVEL_29, LEVEL_30 };
        }

        // One letter a position, column by column ('/' between columns).
        private static BlockType[] Types(String pattern)
        {
            // The slashes only separate the columns for the reader; once they are removed, letter
            // i belongs to position i.
            String letters = pattern.Replace("/", "");
            BlockType[] types = new BlockType[MAX_BLOCKS];
            // Only the first MAX_BLOCKS letters are read. A shorter pattern makes letters[i]
            // throw, and any extra letters are ignored.
            for (int i = 0; i < MAX_BLOCKS; i++)
            {
                // A letter's index in TYPE_LETTERS is its enum value, so '.' at index 10 gives
                // NONE and 'P' at index 0 gives the first type. A letter that is not in
                // TYPE_LETTERS gives -1.
                types[i] = (BlockType)TYPE_LETTERS.IndexOf(letters[i]);
            }
            return types;
        }
    }
}
