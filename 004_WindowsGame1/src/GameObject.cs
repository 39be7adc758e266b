/*
 * Holds a sprite texture and, once imgToPoly runs, a Farseer body and geometry whose shape is
 * traced from that texture's pixels. Body and _geom stay null and Origin stays zero until
 * imgToPoly is called, so it must run before any physics or origin use. Texture and IsAlive are
 * plain stored state.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace WindowsGame1
{
    class GameObject
    {
        Texture2D _texture;
        Vector2 _origin;
        Body _body;
        public Geom _geom;
        private int _type;
        private bool isAlive;

        public GameObject(Texture2D texture, int type, bool isAlive)
        {
            _texture = texture;
            _type = type;
            this.isAlive = isAlive;
        }

        /// <summary>
        /// Reads every pixel as one uint, so the array length must equal Width × Height (a 64×32
        /// texture gives 2048 entries). CreatePolygon then builds the polygon outline from those
        /// pixels.
        /// </summary>
        public void imgToPoly(ref PhysicsSimulator _physicsSimulator, Vector2 pos)
        {
            uint[] data = new uint[(_texture.Width) * (_texture.Height)];
            _texture.GetData(data);
            Vertices recsVertices = FarseerGames.FarseerPhysics.Collisions.Vertices.CreatePolygon(data, _texture.Width, _texture.Height);

            // The origin is the centroid of the traced vertices in texture pixel coordinates, not
            // the body's world position.
            _origin = recsVertices.GetCentroid();

            _body = BodyFactory.Instance.CreatePolygonBody(_physicsSimulator, recsVertices, 5f);
            _body.Position = pos;

            _geom = GeomFactory.Instance.CreatePolygonGeom(_physicsSimulator, _body, recsVertices, 0.0f);

            // Type 1 geoms share the nonzero collision group 1, which Farseer uses to keep geoms
            // of the same group from colliding with each other; they also ignore anything in Cat1.
            if (_type == 1)
            {
                _geom.CollisionGroup = 1;
                _geom.CollisionCategories = CollisionCategory.Cat2;
                _geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1;
            }
        }

        public Texture2D Texture
        {
            get { return _texture; }
            set { _texture = value; }
        }

        public Body Body
        {
            get { return _body; }
        }

        public Vector2 Origin
        {
            get { return _origin; }
        }

        public bool IsAlive
        {
            get { return isAlive; }
            set { isAlive = value; }
        }
    }
}
