// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): effects hold the parameters and
// techniques their .fx declares (an undeclared name gives null) and the values set on them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : GraphicsResource
    {
        private bool begun;

        internal Effect(GraphicsDevice graphicsDevice, IEnumerable<string> parameters, IEnumerable<EffectTechnique> techniques)
        {
            GraphicsDevice = graphicsDevice;
            Parameters = new EffectParameterCollection(parameters.Select(p => new EffectParameter(p)).ToList());
            Techniques = new EffectTechniqueCollection(techniques.ToList());
            CurrentTechnique = Techniques.Count > 0 ? Techniques[0] : null;
        }

        public EffectParameterCollection Parameters { get; private set; }
        public EffectTechniqueCollection Techniques { get; private set; }
        public EffectTechnique CurrentTechnique { get; set; }

        public void Begin()
        {
            if (begun)
                throw new InvalidOperationException("End must be called before Begin can be called again.");
            begun = true;
            // Recording the effect lets DrawPrimitives name its draws in the trace; the real Begin
            // applies the technique to the device instead.
            GraphicsTrace.ActiveEffect = this;
        }

        public void End()
        {
            if (!begun)
                throw new InvalidOperationException("Begin must be called before End.");
            begun = false;
            if (GraphicsTrace.ActiveEffect == this)
                GraphicsTrace.ActiveEffect = null;
        }

        /// <summary>
        /// Empty, because parameter values live only in their EffectParameter objects and no device
        /// reads them, unlike XNA, where this pushes changed values to the running pass.
        /// </summary>
        public void CommitChanges()
        {
        }

        public virtual Effect Clone(GraphicsDevice device)
        {
            Effect clone = (Effect)MemberwiseClone();
            clone.GraphicsDevice = device;
            clone.begun = false;
            clone.Parameters = new EffectParameterCollection(Parameters.Select(p => p.Copy()).ToList());
            return clone;
        }

        /// <summary>The texture the trace names a draw with this effect by: the first declared texture parameter set.</summary>
        internal virtual string TraceTexture()
        {
            foreach (EffectParameter parameter in Parameters)
                if (parameter.Value is Texture)
                    return GraphicsTrace.Name((Texture)parameter.Value);
            return null;
        }
    }

    public class BasicEffect : Effect
    {
        internal BasicEffect(GraphicsDevice device)
            : base(device, new string[0], new[] { new EffectTechnique("BasicEffect", new[] { "P0" }) })
        {
            World = View = Projection = Matrix.Identity;
            DiffuseColor = Vector3.One;
            Alpha = 1;
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public Vector3 DiffuseColor { get; set; }
        public Vector3 AmbientLightColor { get; set; }
        public Vector3 SpecularColor { get; set; }
        public Vector3 EmissiveColor { get; set; }
        public float Alpha { get; set; }
        public bool LightingEnabled { get; set; }
        public bool TextureEnabled { get; set; }
        public Texture2D Texture { get; set; }

        public void EnableDefaultLighting()
        {
            // Only lighting and the ambient colour are set, while the real method also configures
            // the three directional lights, which this stub does not have.
            LightingEnabled = true;
            AmbientLightColor = new Vector3(0.05333332f, 0.09882354f, 0.1819608f);
        }

        internal override string TraceTexture()
        {
            return TextureEnabled && Texture != null ? GraphicsTrace.Name(Texture) : null;
        }
    }

    public class EffectParameter
    {
        internal EffectParameter(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        /// <summary>
        /// There are no GetValue methods as in XNA; the value is kept as an object that only the
        /// trace reads.
        /// </summary>
        internal object Value { get; private set; }

        internal EffectParameter Copy()
        {
            return new EffectParameter(Name) { Value = Value };
        }

        public void SetValue(bool value) { Value = value; }
        public void SetValue(int value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Matrix[] value) { Value = value.Clone(); }
        public void SetValue(Vector3[] value) { Value = value.Clone(); }
        public void SetValue(Texture value) { Value = value; }
    }

    public class EffectParameterCollection : ReadOnlyCollection<EffectParameter>
    {
        internal EffectParameterCollection(IList<EffectParameter> list) : base(list) { }

        public EffectParameter this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique(string name, IEnumerable<string> passes)
        {
            Name = name;
            Passes = new EffectPassCollection(passes.Select(p => new EffectPass(p)).ToList());
        }

        public string Name { get; private set; }
        public EffectPassCollection Passes { get; private set; }
    }

    public class EffectTechniqueCollection : ReadOnlyCollection<EffectTechnique>
    {
        internal EffectTechniqueCollection(IList<EffectTechnique> list) : base(list) { }

        public EffectTechnique this[string name]
        {
            get { return this.FirstOrDefault(t => t.Name == name); }
        }
    }

    public class EffectPass
    {
        internal EffectPass(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        /// <summary>
        /// Both are empty, whereas the real pass applies its shaders and states on Begin.
        /// </summary>
        public void Begin() { }
        public void End() { }
    }

    public class EffectPassCollection : ReadOnlyCollection<EffectPass>
    {
        internal EffectPassCollection(IList<EffectPass> list) : base(list) { }
    }
}
