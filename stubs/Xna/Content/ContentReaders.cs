// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): readers of the plain placeholder
// formats: PNG (StbImageSharp), .spritefont XML, Wavefront .obj, and the declarations of an .fx file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    internal static class ContentReaders
    {
        public static Texture2D Texture(string file, GraphicsDevice device, string name)
        {
            ImageResult image = Decode(file);
            uint[] argb = new uint[image.Width * image.Height];
            for (int i = 0; i < argb.Length; i++)
            {
                byte[] d = image.Data;
                argb[i] = (uint)d[4 * i + 3] << 24 | (uint)d[4 * i] << 16 | (uint)d[4 * i + 1] << 8 | d[4 * i + 2];
            }
            return new Texture2D(device, image.Width, image.Height, argb) { Name = name };
        }

        public static TextureCube TextureCube(string file, GraphicsDevice device, string name)
        {
            // The image is decoded only to check it, and the cube gets none of its pixels, unlike
            // an XNA TextureCube, which holds the data of its six faces.
            Decode(file);
            return new TextureCube(device) { Name = name };
        }

        private static ImageResult Decode(string file)
        {
            try
            {
                return ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading \"" + file + "\": not a PNG image.", e);
            }
        }

        /// <summary>An XNA .spritefont description: only Size and Spacing are used.</summary>
        public static SpriteFont Font(string file)
        {
            XElement root = XDocument.Load(file).Root;
            Func<string, float> number = tag =>
            {
                XElement e = root.Descendants().FirstOrDefault(x => x.Name.LocalName == tag);
                return e == null ? 0 : float.Parse(e.Value.Trim(), CultureInfo.InvariantCulture);
            };
            float size = number("Size");
            if (size <= 0)
                throw new ContentLoadException("Error loading \"" + file + "\": the font has no Size.");
            return new SpriteFont((int)Math.Round(size), number("Spacing"));
        }

        /// <summary>A Wavefront .obj: each "o" line names a mesh (none: one mesh named after the file), each mesh one part with a BasicEffect.</summary>
        public static Model Model(string file, GraphicsDevice device, string name)
        {
            List<string> names = File.ReadLines(file).Select(l => l.Trim())
                .Where(l => l.StartsWith("o ")).Select(l => l.Substring(2).Trim()).ToList();
            if (names.Count == 0)
                names.Add(Path.GetFileNameWithoutExtension(file));
            ModelBone root = new ModelBone(0, null);
            List<ModelBone> bones = new List<ModelBone> { root };
            List<ModelMesh> meshes = new List<ModelMesh>();
            foreach (string mesh in names)
            {
                ModelBone bone = new ModelBone(bones.Count, root);
                bones.Add(bone);
                // No vertex or face lines of the .obj are read, so the part has no geometry,
                // unlike an XNA model part, which carries vertex and index data.
                meshes.Add(new ModelMesh(mesh, bone, new[] { new ModelMeshPart(new BasicEffect(device)) }));
            }
            return new Model(name, bones, meshes);
        }

        /// <summary>
        /// An .fx file's top-level declarations: each variable a parameter ("float3 DiffuseColor;",
        /// "float4x4 InstanceTransforms[60];", textures, samplers), each "technique Name { pass P0 { } }" a technique.
        /// </summary>
        public static Effect Effect(string file, GraphicsDevice device, string name)
        {
            string text = Regex.Replace(File.ReadAllText(file), @"//[^\n]*|/\*.*?\*/", " ", RegexOptions.Singleline);
            List<string> parameters = new List<string>();
            List<EffectTechnique> techniques = new List<EffectTechnique>();
            foreach (string statement in Statements(text))
            {
                Match technique = Regex.Match(statement, @"^technique\w*\s+(\w+)[^{]*\{(.*)\}$", RegexOptions.Singleline);
                if (technique.Success)
                {
                    techniques.Add(new EffectTechnique(technique.Groups[1].Value,
                        Regex.Matches(technique.Groups[2].Value, @"\bpass\s+(\w+)").Select(m => m.Groups[1].Value)));
                    continue;
                }
                int paren = statement.IndexOf('('), brace = statement.IndexOf('{'), equals = statement.IndexOf('=');
                bool function = paren >= 0 && (equals < 0 || paren < equals) && (brace < 0 || paren < brace);
                if (function || statement.StartsWith("struct") || statement.StartsWith("typedef") || statement.StartsWith("#"))
                    continue;
                Match variable = Regex.Match(statement, @"^((?:uniform|shared|const|extern|volatile|static)\s+)*(\w+)\s+(\w+)");
                if (variable.Success && !variable.Groups[1].Captures.Any(c => c.Value.Trim() == "static"))
                    parameters.Add(variable.Groups[3].Value);
            }
            if (techniques.Count == 0)
                throw new ContentLoadException("Error loading \"" + file + "\": the effect declares no technique.");
            // Only the names of parameters, techniques and passes are kept and no shader is
            // compiled, unlike XNA, whose Effect is built from compiled shader code.
            return new Effect(device, parameters, techniques) { Name = name };
        }

        /// <summary>Splits HLSL text into its top-level statements (a declaration up to ';', or a braced body).</summary>
        private static IEnumerable<string> Statements(string text)
        {
            StringBuilder current = new StringBuilder();
            int depth = 0;
            bool initialized = false;
            foreach (string line in text.Split('\n'))
            {
                if (depth == 0 && current.ToString().Trim().Length == 0 && line.TrimStart().StartsWith("#"))
                    continue;
                foreach (char c in line + "\n")
                {
                    current.Append(c);
                    if (c == '{' || c == '(')
                        depth++;
                    else if (c == '}' || c == ')')
                        depth--;
                    initialized |= depth == 0 && c == '=';
                    if (depth == 0 && (c == ';' || (c == '}' && !initialized)))
                    {
                        initialized = false;
                        string statement = current.ToString().Trim().TrimEnd(';').Trim();
                        current.Clear();
                        if (statement.Length > 0)
                            yield return statement;
                    }
                }
            }
        }
    }
}
