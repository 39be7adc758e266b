/*
 * Holds the table, rail and shield models and draws them each frame with a shared view matrix. The
 * constructor does all the fixed setup once. It caches each model's absolute bone transforms as
 * per-bone world matrices and configures every BasicEffect with lighting, color, texture and the
 * projection. Draw then only pushes the world and view matrices into each effect before drawing
 * each mesh. The constructor must therefore run before any Draw call, and the projection cannot
 * change later without building a new instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Glide
{
    public class TableModel
    {
        //These are public specifically for the collison handlers.
        public Model tableModel;        //The model for the table.
        public Model railModel;         //The model for the rail.
        public Model shieldModel;       //The model for the shields.

        private Vector3 tableColor;     //The color of the table.
        private Vector3 railColor;      //The color of the rail.

        /// <summary>
        /// Each transform array is sized to its model's bone count and indexed by bone index,
        /// matching the ParentBone.Index lookups in the constructor and Draw.
        /// </summary>
        private Matrix[] tableTransforms;       //The table model's transforms.
        private Matrix[] railTransforms;        //The rail model's transforms.
        private Matrix[] shieldTransforms;      //The shield model's transforms.

        private Texture2D tableTexture;         //The table's texture.
        private Texture2D surfaceTexture;       //The surface's texture.

        /// <summary>
        /// Filled in the constructor only for bones that are some mesh's parent; slots for other
        /// bones stay as default zero matrices and are never read by Draw.
        /// </summary>
        private Matrix[] tableWorld;            //The table's world transformation.
        private Matrix[] railWorld;             //The rail's world transformation.
        private Matrix[] shieldWorld;           //The shields' world transformation.

        private Matrix projMatrix;              //The projection matrix for the table.

        /// <summary>
        /// Constructs the table.
        /// </summary>
        /// <param name="newTableModel">The model for the table.</param>
        /// <param name="newRailModel">The model for the rail.</param>
        /// <param name="newShieldModel">The model for the shields.</param>
        /// <param name="newTable">The texture for the table.</param>
        /// <param name="newSurface">The texture for the surface.</param>
        /// <param name="newTableColor">The color of the table.</param>
        /// <param name="newRailColor">The color of the rail.</param>
        /// <param name="newProjection">The projection matrix.</param>
        public TableModel(Model newTableModel, Model newRailModel,
            Model newShieldModel,
            Texture2D newTable, Texture2D newSurface,
            Vector3 newTableColor, Vector3 newRailColor,
           Matrix newProjection)
        {
            tableModel = newTableModel;
            railModel = newRailModel;
            tableColor = newTableColor;
            railColor = newRailColor;
            tableTexture = newTable;
            shieldModel = newShieldModel;
            surfaceTexture = newSurface;

            // Absolute transforms fold each bone's whole parent chain into one matrix, so a mesh
            // can be placed using its parent bone alone.
            tableTransforms = new Matrix[tableModel.Bones.Count];
            tableWorld = new Matrix[tableModel.Bones.Count];
            tableModel.CopyAbsoluteBoneTransformsTo(tableTransforms);

            railTransforms = new Matrix[railModel.Bones.Count];
            railWorld = new Matrix[railModel.Bones.Count];
            railModel.CopyAbsoluteBoneTransformsTo(railTransforms);

            shieldTransforms = new Matrix[shieldModel.Bones.Count];
            shieldWorld = new Matrix[shieldModel.Bones.Count];
            shieldModel.CopyAbsoluteBoneTransformsTo(shieldTransforms);

            projMatrix = newProjection;

            foreach (ModelMesh mesh in tableModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    // Multiplying by a translation of Vector3.Zero leaves the bone transform
                    // unchanged, so the stored world matrix equals the absolute bone transform. It
                    // is written once per effect of the mesh, with the same value each time.
                    tableWorld[mesh.ParentBone.Index] =
                    tableTransforms[mesh.ParentBone.Index] *
                    Matrix.CreateTranslation(Vector3.Zero);
                    effect.DiffuseColor = tableColor;
                    // Only the table effects are given a texture here; the rail and shield effects
                    // keep the texture settings they were loaded with.
                    effect.Texture = tableTexture;
                    effect.TextureEnabled = true;
                    // Projection is set once here and never again by Draw.
                    effect.Projection = projMatrix;
                }
            }

            foreach (ModelMesh mesh in railModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    railWorld[mesh.ParentBone.Index] =
                    railTransforms[mesh.ParentBone.Index] *
                    Matrix.CreateTranslation(Vector3.Zero);
                    effect.DiffuseColor = railColor;
                    effect.Projection = projMatrix;
                }
            }
            foreach (ModelMesh mesh in shieldModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    shieldWorld[mesh.ParentBone.Index] =
                    shieldTransforms[mesh.ParentBone.Index] *
                    Matrix.CreateTranslation(Vector3.Zero);
                    // Shields take their color from Constants rather than from a constructor
                    // argument, so every table built this way shares one shield color.
                    effect.DiffuseColor = Constants.SHIELD_COLOR;
                    effect.Projection = projMatrix;
                }
            }
        }

        /// <summary>
        /// Draws the table, the rail, and the surface.
        /// </summary>
        /// <param name="viewMatrix">The view matrix, shared by all components.</param>
        public void Draw(ref Matrix viewMatrix)
        {
            // Only World and View are refreshed per draw, while lighting, color, texture and
            // projection persist in the effects from the constructor. The view matrix is passed by
            // ref to avoid copying it and is only read.
            foreach (ModelMesh mesh in tableModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = tableWorld[mesh.ParentBone.Index];
                    effect.View = viewMatrix;
                }
                mesh.Draw();
            }

            foreach (ModelMesh mesh in railModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = railWorld[mesh.ParentBone.Index];
                    effect.View = viewMatrix;
                }
                mesh.Draw();
            }

            // Shields are drawn last, after the table and rail, using whatever depth and blend
            // state the caller left on the device.
            foreach (ModelMesh mesh in shieldModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = shieldWorld[mesh.ParentBone.Index];
                    effect.View = viewMatrix;
                }
                mesh.Draw();
            }
        }
    }
}
