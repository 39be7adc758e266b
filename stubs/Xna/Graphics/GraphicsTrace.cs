// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): routes what is drawn to the
// screen trace (StandIn.Draw) or, while a render target is set, into that target.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    internal static class GraphicsTrace
    {
        private static RenderTarget2D target;
        private static Model model;
        private static int lastMesh = -1;
        private static readonly List<string> meshes = new List<string>();

        /// <summary>Effect between Begin and End, whose draws go through the device.</summary>
        internal static Effect ActiveEffect;

        public static void Reset()
        {
            target = null;
            model = null;
            meshes.Clear();
            ActiveEffect = null;
        }

        public static void Add(string item)
        {
            Flush();
            if (target != null)
                target.Drawn.Add(item);
            else
                StandIn.Draw(item);
        }

        /// <summary>
        /// A mesh drawn: meshes of one model drawn in the model's order make one item,
        /// "Models/7-segment(segA segB)", a mesh whose effect holds a texture "mesh[texture]".
        /// </summary>
        public static void Mesh(ModelMesh mesh, int index)
        {
            if (mesh.Model != model || index <= lastMesh)
                Flush();
            model = mesh.Model;
            lastMesh = index;
            string texture = null;
            foreach (Effect effect in mesh.Effects)
                if ((texture = effect.TraceTexture()) != null)
                    break;
            meshes.Add(texture == null ? mesh.Name : mesh.Name + "[" + texture + "]");
        }

        public static void Flush()
        {
            if (model == null)
                return;
            string item = model.AssetName + "(" + string.Join(" ", meshes) + ")";
            model = null;
            lastMesh = -1;
            meshes.Clear();
            Add(item);
        }

        /// <summary>Vertices drawn through the device: named by their buffer's asset, else by the effect's texture or name.</summary>
        public static void Primitives(VertexBuffer source)
        {
            string item = source != null ? source.Name : null;
            if (string.IsNullOrEmpty(item) && ActiveEffect != null)
                item = ActiveEffect.TraceTexture() ?? ActiveEffect.Name;
            Add(string.IsNullOrEmpty(item) ? "primitives" : item);
        }

        public static void SetTarget(RenderTarget2D renderTarget)
        {
            Flush();
            if (target != null)
                target.Resolve();
            target = renderTarget;
            if (target != null)
                target.Drawn.Clear();
        }

        public static void ClearTarget()
        {
            Flush();
            if (target != null)
                target.Drawn.Clear();
        }

        /// <summary>How a texture reads in the trace.</summary>
        public static string Name(Texture texture)
        {
            if (!string.IsNullOrEmpty(texture.Name))
                return texture.Name;
            Texture2D texture2D = texture as Texture2D;
            if (texture2D != null && texture2D.Drawn != null)
                return texture2D.Drawn;
            return texture2D != null ? "texture " + texture2D.Width + "x" + texture2D.Height : "texture";
        }
    }
}
