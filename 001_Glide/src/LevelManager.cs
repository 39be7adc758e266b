/*
 * Holds shared, static game state for levels: three public integer settings, an array of 3D
 * positions, thirty private Level slots and a public Level array, all declared here without
 * initial values.
 */
namespace Glide
{
    using Microsoft.Xna.Framework;
    using System;

    public static partial class LevelManager
    {
        /// <summary>
        /// Being a non-const public static field, this stays 0 until some code assigns it, and any
        /// caller can change it at runtime.
        /// </summary>
        public static Int32 MAX_BLOCKS;

        public static Int32 BLOCK_SCORE;

        public static Int32 EXTRA_LIFE;

        /// <summary>
        /// Null until an array is assigned, so indexing it before then throws.
        /// </summary>
        public static Vector3[] PB_BLOCK_POSITION;

        /// <summary>
        /// Each of the thirty Level slots starts as null.
        /// </summary>
        private static Level LEVEL_01;

        private static Level LEVEL_02;

        private static Level LEVEL_03;

        private static Level LEVEL_04;

        private static Level LEVEL_05;

        private static Level LEVEL_06;

        private static Level LEVEL_07;

        private static Level LEVEL_08;

        private static Level LEVEL_09;

        private static Level LEVEL_10;

        private static Level LEVEL_11;

        private static Level LEVEL_12;

        private static Level LEVEL_13;

        private static Level LEVEL_14;

        private static Level LEVEL_15;

        private static Level LEVEL_16;

        private static Level LEVEL_17;

        private static Level LEVEL_18;

        private static Level LEVEL_19;

        private static Level LEVEL_20;

        private static Level LEVEL_21;

        private static Level LEVEL_22;

        private static Level LEVEL_23;

        private static Level LEVEL_24;

        private static Level LEVEL_25;

        private static Level LEVEL_26;

        private static Level LEVEL_27;

        private static Level LEVEL_28;

        private static Level LEVEL_29;

        private static Level LEVEL_30;

        /// <summary>
        /// Null until assigned.
        /// </summary>
        public static Level[] levels;
    }
}
