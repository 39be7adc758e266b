/*
 * One block of the Puckbreaker table: a static rectangle body that only the puck hits. Each hit,
 * counted once a frame, lowers a strong block one step or breaks a colour block; a broken block
 * becomes NONE, leaves the breaker's list, stops colliding and reports itself through onScore.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace Glide
{
    public class Block
    {
        public Body physicsBody;
        private Geom physicsModel;

        public BlockType type;
        public Vector3 color;

        // World transform of the block and its reflection in the table.
        public Matrix worldMatrix;
        public Matrix mirrorMatrix;

        // Set every frame by the owner; a hit is counted once for each value.
        public int currentTime;
        private int hitTime;

        // The owner's list of drawn blocks, left when the block breaks.
        private List<Block> blockList;
        private BlockScore onScore;

        public Block(PhysicsSimulator physics, IAudioInterface newAudio, BlockType newType, Vector3 position,
            List<Block> list, BlockScore newScore)
        {
            blockList = list;
            onScore = newScore;
            hitTime = -1;

            worldMatrix = Matrix.CreateTranslation(position.X, Constants.BASE_PLANE, position.Z);
            mirrorMatrix = Matrix.CreateReflection(new Plane(Vector3.UnitY,
                Constants.BASE_PLANE + Constants.MALLET_BIAS)) * worldMatrix;

            // Physics Y is world Z, as for the mallets and the puck.
            physicsBody = BodyFactory.Instance.CreateRectangleBody(physics, Constants.BLOCK_LENGTH, Constants.BLOCK_WIDTH, 1);
            physicsModel = GeomFactory.Instance.CreateRectangleGeom(physics, physicsBody, Constants.BLOCK_LENGTH, Constants.BLOCK_WIDTH);
            physicsBody.Position = new Vector2(position.X, position.Z);
            physicsBody.IsStatic = true;
            physicsModel.Tag = this;
            physicsModel.CollisionCategories = Constants.BLOCK_COLLIDER;
            physicsModel.CollidesWith = Constants.PUCK_COLLIDER;
            physicsModel.FrictionCoefficient = Constants.TABLE_FRICTION;
            physicsModel.RestitutionCoefficient = Constants.TABLE_BOUNCE;
            physicsModel.OnCollision += OnCollision;
            SetType(newType);
        }

        public void SetType(BlockType newType)
        {
            type = newType;
            color = Constants.BLOCK_COLOR[(int)type];
            // a NONE block lets everything through
            physicsModel.CollisionEnabled = type != BlockType.NONE;
        }

        // The puck wears the block down, once a frame.
        private bool OnCollision(Geom geom1, Geom geom2, ContactList contactList)
        {
            if (hitTime != currentTime && (geom1.Tag is Puck || geom2.Tag is Puck))
            {
                hitTime = currentTime;
                switch (type)
                {
                    case BlockType.PERMANENT:
                        break;
                    case BlockType.STRONG_3:
                        SetType(BlockType.STRONG_2);
                        break;
                    case BlockType.STRONG_2:
                        SetType(BlockType.WHITE);
                        break;
                    default:
                        SetType(BlockType.NONE);
                        blockList.Remove(this);
                        onScore(this);
                        break;
                }
            }
            return true;
        }
    }
}
