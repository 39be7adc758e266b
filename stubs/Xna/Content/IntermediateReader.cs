// Stand-in for XNA Game Studio 3.1, not the framework (it draws no pixels): reads an asset of a type the stand-in
// does not know from XNA intermediate XML, <XnaContent><Asset Type="Ns.Type"> with one element per public field or
// property or [ContentSerializer] member. A content-type member (Effect, Texture2D, Model...) holds an asset name,
// an IndexBuffer its 16-bit indices, a VertexBuffer its size in bytes; lists and arrays hold <Item> elements;
// Color is hex RRGGBBAA, TimeSpan an xsd duration, vectors and matrices numbers separated by spaces, enums names.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    internal class IntermediateReader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private readonly ContentManager content;
        private readonly string assetName;

        public IntermediateReader(ContentManager content, string assetName)
        {
            this.content = content;
            this.assetName = assetName;
        }

        public object Read(string file, Type type)
        {
            XElement asset;
            try
            {
                asset = XDocument.Load(file).Root.Element("Asset");
            }
            catch (XmlException e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\": " + e.Message, e);
            }
            if (asset == null)
                throw new ContentLoadException("Error loading \"" + assetName + "\": no <Asset> element.");
            try
            {
                return Value(asset, type);
            }
            catch (Exception e) when (!(e is ContentLoadException))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\": " + e.Message, e);
            }
        }

        private object Value(XElement element, Type type)
        {
            XAttribute typeName = element.Attribute("Type");
            if (typeName != null)
                type = FindType(typeName.Value, type);
            if ((string)element.Attribute("Null") == "true")
                return null;
            string text = element.Value.Trim();
            if (type == typeof(string))
                return element.Value;
            if (type.IsEnum)
                return Enum.Parse(type, string.Join(",", Words(text)));
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(type == typeof(bool) ? (object)XmlConvert.ToBoolean(text) : text, type, CultureInfo.InvariantCulture);
            if (type == typeof(TimeSpan))
                return XmlConvert.ToTimeSpan(text);
            if (type == typeof(Color))
            {
                uint rgba = uint.Parse(text.TrimStart('#'), NumberStyles.HexNumber);
                return new Color((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
            }
            // Only the size in bytes is read and the buffer gets no vertex data, unlike XNA, where
            // a vertex buffer asset carries its vertices.
            if (type == typeof(VertexBuffer))
                return new VertexBuffer(content.Device, int.Parse(text, CultureInfo.InvariantCulture), BufferUsage.None) { Name = assetName };
            if (type == typeof(IndexBuffer))
            {
                ushort[] indices = Words(text).Select(ushort.Parse).ToArray();
                IndexBuffer buffer = new IndexBuffer(content.Device, indices.Length * 2, BufferUsage.None, IndexElementSize.SixteenBits) { Name = assetName };
                buffer.SetData(indices);
                return buffer;
            }
            // The declaration is always made with no elements, whatever the XML holds, unlike XNA,
            // whose vertex declaration lists the elements it was built from.
            if (type == typeof(VertexDeclaration))
                return new VertexDeclaration(content.Device, new VertexElement[0]);
            if (typeof(GraphicsResource).IsAssignableFrom(type) || type == typeof(Model) || type == typeof(SpriteFont)
                || type == typeof(SoundEffect) || type == typeof(Video))
                return content.Load(type, text);
            if (type.IsArray)
            {
                object[] items = Items(element, type.GetElementType());
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType)
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in Items(element, type.GetGenericArguments()[0]))
                    list.Add(item);
                return list;
            }
            if (type.IsValueType && type.Namespace == typeof(Vector3).Namespace && !element.HasElements)
                return Numbers(text, type);
            return Fields(element, type);
        }

        private object[] Items(XElement element, Type itemType)
        {
            if (!element.HasElements && (itemType.IsPrimitive || itemType.IsEnum))
                return Words(element.Value).Select(w => Value(new XElement("Item", w), itemType)).ToArray();
            return element.Elements("Item").Select(e => Value(e, itemType)).ToArray();
        }

        /// <summary>A math value ("1 2 3" for a Vector3): the constructor taking that many numbers.</summary>
        private static object Numbers(string text, Type type)
        {
            string[] words = Words(text);
            ConstructorInfo constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == words.Length
                && c.GetParameters().All(p => p.ParameterType == typeof(float) || p.ParameterType == typeof(int)));
            if (constructor == null)
                throw new ContentLoadException("\"" + text + "\" is not a " + type.Name + ".");
            return constructor.Invoke(constructor.GetParameters().Select((p, i) =>
                Convert.ChangeType(words[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>An object of a game's own type, made through its (possibly private) parameterless constructor.</summary>
        private object Fields(XElement element, Type type)
        {
            object instance = Activator.CreateInstance(type, true);
            foreach (XElement child in element.Elements())
            {
                MemberInfo member = Member(type, child.Name.LocalName);
                if (member == null)
                    throw new ContentLoadException(type.FullName + " has no serialized member " + child.Name.LocalName + ".");
                FieldInfo field = member as FieldInfo;
                if (field != null)
                    field.SetValue(instance, Value(child, field.FieldType));
                else
                    ((PropertyInfo)member).SetValue(instance, Value(child, ((PropertyInfo)member).PropertyType));
            }
            return instance;
        }

        private static MemberInfo Member(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
                foreach (MemberInfo member in t.GetMembers(Members | BindingFlags.DeclaredOnly))
                {
                    FieldInfo field = member as FieldInfo;
                    PropertyInfo property = member as PropertyInfo;
                    if (field == null && (property == null || property.GetSetMethod(true) == null))
                        continue;
                    ContentSerializerAttribute attribute = member.GetCustomAttribute<ContentSerializerAttribute>();
                    bool isPublic = field != null ? field.IsPublic : property.GetSetMethod() != null;
                    if ((isPublic || attribute != null) && (attribute != null && attribute.ElementName != null ? attribute.ElementName : member.Name) == name)
                        return member;
                }
            return null;
        }

        private static Type FindType(string name, Type expected)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
            if (type == null)
                throw new ContentLoadException("Unknown asset type " + name + ".");
            if (!expected.IsAssignableFrom(type))
                throw new ContentLoadException("The asset type " + name + " is not a " + expected.Name + ".");
            return type;
        }

        private static string[] Words(string text)
        {
            return text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
