// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): models, meshes, parts and bones;
// drawing a mesh names the model's asset and the mesh in the screen trace.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Model
    {
        /// <summary>
        /// The real Model also has Root and Tag; this stub holds only bones, meshes and the asset
        /// name for the trace.
        /// </summary>
        internal Model(string assetName, IList<ModelBone> bones, IList<ModelMesh> meshes)
        {
            AssetName = assetName;
            Bones = new ModelBoneCollection(bones);
            Meshes = new ModelMeshCollection(meshes);
            foreach (ModelMesh mesh in meshes)
                mesh.Model = this;
        }

        internal string AssetName { get; private set; }
        public ModelBoneCollection Bones { get; private set; }
        public ModelMeshCollection Meshes { get; private set; }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            if (destinationBoneTransforms == null)
                throw new ArgumentNullException("destinationBoneTransforms");
            if (destinationBoneTransforms.Length < Bones.Count)
                throw new ArgumentOutOfRangeException("destinationBoneTransforms");
            foreach (ModelBone bone in Bones)
                destinationBoneTransforms[bone.Index] = bone.Parent == null
                    ? bone.Transform : bone.Transform * destinationBoneTransforms[bone.Parent.Index];
        }
    }

    public class ModelBone
    {
        internal ModelBone(int index, ModelBone parent)
        {
            Index = index;
            Parent = parent;
            Transform = Matrix.Identity;
        }

        public int Index { get; private set; }
        public ModelBone Parent { get; private set; }
        public Matrix Transform { get; set; }
    }

    public class ModelMesh
    {
        internal ModelMesh(string name, ModelBone parentBone, IList<ModelMeshPart> parts)
        {
            Name = name;
            ParentBone = parentBone;
            MeshParts = new ModelMeshPartCollection(parts);
            foreach (ModelMeshPart part in parts)
                part.Mesh = this;
            UpdateEffects();
        }

        internal Model Model { get; set; }
        public string Name { get; private set; }
        public ModelBone ParentBone { get; private set; }
        public ModelMeshPartCollection MeshParts { get; private set; }
        public ModelEffectCollection Effects { get; private set; }

        internal void UpdateEffects()
        {
            Effects = new ModelEffectCollection(MeshParts.Select(p => p.Effect).Where(e => e != null).Distinct().ToList());
        }

        /// <summary>
        /// Renders nothing and, unlike XNA, draws no parts with their effects. It adds the mesh to
        /// the trace under its index in the model, so it needs Model set, which happens only when
        /// the mesh is passed to a Model.
        /// </summary>
        public void Draw()
        {
            GraphicsTrace.Mesh(this, Model.Meshes.IndexOf(this));
        }
    }

    public class ModelMeshPart
    {
        private Effect effect;

        internal ModelMeshPart(Effect effect)
        {
            this.effect = effect;
        }

        internal ModelMesh Mesh { get; set; }

        public Effect Effect
        {
            get { return effect; }
            set
            {
                effect = value;
                Mesh.UpdateEffects();
            }
        }
    }

    public class ModelBoneCollection : ReadOnlyCollection<ModelBone>
    {
        internal ModelBoneCollection(IList<ModelBone> list) : base(list) { }
    }

    public class ModelMeshCollection : ReadOnlyCollection<ModelMesh>
    {
        internal ModelMeshCollection(IList<ModelMesh> list) : base(list) { }
    }

    public class ModelMeshPartCollection : ReadOnlyCollection<ModelMeshPart>
    {
        internal ModelMeshPartCollection(IList<ModelMeshPart> list) : base(list) { }
    }

    public class ModelEffectCollection : ReadOnlyCollection<Effect>
    {
        internal ModelEffectCollection(IList<Effect> list) : base(list) { }
    }
}
