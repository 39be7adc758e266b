/*
 * Keeps a position and a quaternion rotation, plus a view matrix rebuilt from the rotation whose
 * direction vectors drive every move and heading query. The matrix changes only in the
 * constructor, rotate and reset, so moves use the orientation from the last of these calls. Orbit
 * mode makes moveIn and moveOut change only Z within zoom limits, and makes rotate work from the
 * negated current rotation.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    public class Camera
    {
        protected Vector3 position;
        /// <summary>
        /// Built from the rotation alone, so it holds orientation and no translation.
        /// </summary>
        protected Matrix view;
        protected Quaternion rotation;
        /// <summary>
        /// Copy of the constructor's rotation that reset goes back to.
        /// </summary>
        protected Quaternion defaultRotation;

        protected bool orbitMode;
        public bool isOrbit { get { return orbitMode; } set { orbitMode = value; } }

        public Camera(Vector3 newPosition, Quaternion newRotation, bool newOrbitMode)
        {
            position = newPosition;

            rotation = newRotation;
            defaultRotation = newRotation;

            orbitMode = newOrbitMode;

            view = Matrix.CreateFromQuaternion(rotation);
        }

        public Vector3 getPosition()
        {
            return (position);
        }

        public Quaternion getRotation()
        {
            return (rotation);
        }

        public Vector3 getHeading()
        {
            return (view.Forward);
        }

        public Vector3 getUp()
        {
            return (view.Up);
        }

        public Vector3 getRight()
        {
            return (view.Right);
        }

        public void moveIn(float distance)
        {
            // In orbit mode only Z changes, capped at MAX_ZOOM; otherwise the camera moves along
            // its current heading.
            if (orbitMode == true)
            {
                position.Z += distance;

                if (position.Z > Constants.MAX_ZOOM)
                {
                    position.Z = Constants.MAX_ZOOM;
                }
            }
            else
            {
                position += view.Forward * distance;
            }
        }

        public void moveOut(float distance)
        {
            if (orbitMode == true)
            {
                // Mirror of moveIn: Z decreases but is held at or above MIN_ZOOM.
                position.Z -= distance;

                if (position.Z < Constants.MIN_ZOOM)
                {
                    position.Z = Constants.MIN_ZOOM;
                }
            }
            else
            {
                position += view.Backward * distance;
            }
        }

        public void moveUp(float distance)
        {
            position += view.Up * distance;
        }

        public void moveDown(float distance)
        {
            position += view.Down * distance;
        }

        public void moveLeft(float distance)
        {
            position += view.Left * distance;
        }

        public void moveRight(float distance)
        {
            position += view.Right * distance;
        }

        public bool rotate(float x, float y, float z)
        {
            if (orbitMode == true)
            {
                // Yaw comes from y and pitch from x; the new turn is multiplied on the left of the
                // current rotation, negated here.
                rotation = Quaternion.CreateFromYawPitchRoll(y, x, z) * (-rotation);
            }
            else
            {
                rotation = Quaternion.CreateFromYawPitchRoll(y, x, z) * rotation;
            }

            // Normalizing stops repeated small turns from drifting the quaternion off unit length.
            rotation.Normalize();
            view = Matrix.CreateFromQuaternion(rotation);

            // Reports only whether any angle was non-zero; rotation and matrix are rebuilt either
            // way, so rotate(0, 0, 0) still recomputes them and returns false.
            if ((x != 0) || (y != 0) || (z != 0))
                return true;
            else
                return false;
        }

        public void reset()
        {
            // Only orientation is restored; position is kept.
            rotation = defaultRotation;
            view = Matrix.CreateFromQuaternion(rotation);
        }
    }
}
