// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): loads content from plain files,
// RootDirectory/name.<ext> (PNG, .spritefont, .obj, .fx, WAV, any video file, else XNA intermediate XML).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private readonly IServiceProvider serviceProvider;
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, "")
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            this.serviceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public string RootDirectory { get; set; }

        /// <summary>
        /// With no graphics device service this gives null and the load still goes on, unlike XNA,
        /// where reading graphics content without that service fails.
        /// </summary>
        internal GraphicsDevice Device
        {
            get
            {
                IGraphicsDeviceService service = (IGraphicsDeviceService)serviceProvider.GetService(typeof(IGraphicsDeviceService));
                return service == null ? null : service.GraphicsDevice;
            }
        }

        public virtual T Load<T>(string assetName)
        {
            return (T)Load(typeof(T), assetName);
        }

        internal object Load(Type type, string assetName)
        {
            if (string.IsNullOrEmpty(assetName))
                throw new ArgumentNullException("assetName");
            string name = string.Join("/", assetName.Replace('\\', '/').Split('/').Where(s => s.Length > 0 && s != "."));
            object asset;
            if (!loaded.TryGetValue(name, out asset))
            {
                asset = Read(type, name);
                loaded[name] = asset;
            }
            if (!type.IsInstanceOfType(asset))
                throw new ContentLoadException("Error loading \"" + assetName + "\". It is a " + asset.GetType().Name + ", not a " + type.Name + ".");
            return asset;
        }

        private object Read(Type type, string name)
        {
            string path = Path.Combine(RootDirectory ?? "", name);
            if (type == typeof(Texture2D) || type == typeof(Texture))
                return ContentReaders.Texture(Find(path, ".png"), Device, name);
            if (type == typeof(TextureCube))
                return ContentReaders.TextureCube(Find(path, ".png"), Device, name);
            if (type == typeof(SpriteFont))
                return ContentReaders.Font(Find(path, ".spritefont"));
            if (type == typeof(Model))
                return ContentReaders.Model(Find(path, ".obj"), Device, name);
            if (type == typeof(Effect))
                return ContentReaders.Effect(Find(path, ".fx"), Device, name);
            if (type == typeof(SoundEffect))
            {
                // The .wav file only has to exist and none of its sound data is read, unlike XNA,
                // which loads the samples into the SoundEffect.
                Find(path, ".wav");
                return new SoundEffect(name);
            }
            if (type == typeof(Video))
            {
                Find(path, "");
                return new Video(name);
            }
            return new IntermediateReader(this, name).Read(Find(path, ".xml"), type);
        }

        /// <summary>The file of an asset; a video may have any extension.</summary>
        private static string Find(string path, string extension)
        {
            string file = StandIn.ResolvePath(path + extension);
            if (File.Exists(file))
                return file;
            if (extension.Length == 0)
            {
                string directory = Path.GetDirectoryName(file);
                if (Directory.Exists(directory))
                    foreach (string entry in Directory.EnumerateFiles(directory))
                        if (string.Equals(Path.GetFileNameWithoutExtension(entry), Path.GetFileName(file), StringComparison.OrdinalIgnoreCase))
                            return entry;
            }
            throw new ContentLoadException("Error loading \"" + path + "\". File not found.");
        }
    }

    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message) : base(message) { }
        public ContentLoadException(string message, Exception innerException) : base(message, innerException) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ContentSerializerAttribute : Attribute
    {
        public string ElementName { get; set; }
        public bool SharedResource { get; set; }
    }
}
