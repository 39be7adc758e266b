/*
 * Draws a menu model whose surface shows one texture from an array, with Next and Prev cycling
 * through it. When canSlide is set, a change of texture animates from the old one to the new one
 * over later draws. The constructor puts the shared menu effect on every mesh part and sets its
 * lighting once. The selection-colour and explicit-colour Draw overloads apply mask or key and the
 * slide, and advance the slide by 32 of 512 per call. The fade overload draws plain and leaves the
 * slide untouched. While the current slot is null, all three Draw overloads draw nothing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Glide
{
    public class MenuOption
    {
        private Model model;
        /// <summary>
        /// Absolute bone transforms, captured once at construction and combined with position on
        /// every draw.
        /// </summary>
        private Matrix[] transforms;
        public Vector3 position;
        /// <summary>
        /// Selectable textures; currentSelection indexes into this array and lastSelection holds
        /// the index shown before the last Next or Prev.
        /// </summary>
        private Texture2D[] texture;
        private int currentSelection;
        private int lastSelection;
        /// <summary>
        /// Slide progress from 0 up to 512 in steps of 32, so one slide lasts 16 calls to the
        /// advancing Draw overloads.
        /// </summary>
        private int offset;
        /// <summary>
        /// Slide direction: Next sets it true and Prev sets it false. It decides which texture goes
        /// into which shader slot.
        /// </summary>
        private bool slideLeft;
        private bool sliding;
        /// <summary>
        /// When set and isKeyed is false, this is sent as MaskTexture with UseMask. When isKeyed is
        /// true, the same texture is sent with UseKey instead.
        /// </summary>
        public Texture2D mask;
        public bool canSlide;
        public bool isKeyed;
        public Vector3 colorKey;

        /// <summary>
        /// Reads or replaces only the slot at the current selection. Setting it on an option built
        /// without textures fills its single null slot, and after that Draw renders.
        /// </summary>
        public Texture2D Texture
        {
            get { return texture[currentSelection]; }
            set { texture[currentSelection] = value; }
        }

        /// <summary>
        /// Starts with one null slot, so nothing is drawn until Texture is assigned.
        /// </summary>
        public MenuOption(Model newModel, Vector3 newPosition, IAssetInterface asset) :
            this(newModel, new Texture2D[1], newPosition, asset)
        {
        }

        public MenuOption(Model newModel, Texture2D newTexture, Vector3 newPosition, IAssetInterface asset) :
            this(newModel, new Texture2D[] { newTexture }, newPosition, asset)
        {
        }

        /// <summary>
        /// The array is kept as passed, not copied, and its length sets how far Next and Prev wrap.
        /// </summary>
        public MenuOption(Model newModel, Texture2D[] newTextures, Vector3 newPosition, IAssetInterface asset)
        {
            model = newModel;
            texture = newTextures;
            position = newPosition;
            offset = 0;
            slideLeft = false;
            sliding = false;
            canSlide = false;
            transforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(transforms);

            // set up effects
            Effect effect = asset.LoadEffect(AssetManager.ASSET_MENU_EFFECT);
            // The parts get the menu effect first, so the lighting loop below, which goes through
            // mesh.Effects, sets its parameters on that effect. Draw never sets these three
            // lighting values again.
            foreach (ModelMesh m in model.Meshes)
            {
                foreach (ModelMeshPart mp in m.MeshParts)
                    mp.Effect = effect;
            }
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect meshEffect in mesh.Effects)
                {
                    meshEffect.Parameters["EyePosition"].SetValue(new Vector3(0, 10, 110));
                    meshEffect.Parameters["DirLight0Direction"].SetValue(new Vector3(0, -1.3f, -1.3f));
                    meshEffect.Parameters["DirLight0DiffuseColor"].SetValue(Vector3.One);
                }
            }
        }

        /// <summary>
        /// The selected flag picks a green or red diffuse colour. Whatever the flag, the call also
        /// advances any running slide.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projMatrix, bool selected)
        {
            if (texture[currentSelection] != null)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(position));
                        effect.Parameters["View"].SetValue(viewMatrix);
                        effect.Parameters["Projection"].SetValue(projMatrix);
                        // if selected, color it green, else red
                        if (!selected)
                            effect.Parameters["DiffuseColor"].SetValue(Vector3.UnitX);
                        else
                            effect.Parameters["DiffuseColor"].SetValue(Vector3.UnitY);
                        effect.Parameters["Alpha"].SetValue(1f);
                        // set the texture
                        if (mask != null && !isKeyed)
                        {
                            effect.Parameters["UseMask"].SetValue(true);
                            effect.Parameters["MaskTexture"].SetValue(mask);
                        }
                        else
                        {
                            effect.Parameters["UseMask"].SetValue(false);
                        }
                        // The keyed path reuses the MaskTexture slot, and the branch above has
                        // already set UseMask false for it, so mask mode and key mode never both
                        // turn on.
                        if (isKeyed)
                        {
                            effect.Parameters["UseKey"].SetValue(true);
                            effect.Parameters["MaskTexture"].SetValue(mask);
                        }
                        else
                        {
                            effect.Parameters["UseKey"].SetValue(false);
                        }
                        // A left slide (from Next) puts the old texture in slot 1 and the new one
                        // in slot 2, and Offset eases from 0 to 1. For example, offset 256 gives
                        // SmoothStep(0,1,0.5) = 0.5. A right slide (from Prev) swaps the slots and
                        // uses 512 - offset, so Offset eases from 1 to 0.
                        if (sliding)
                        {
                            if (slideLeft)
                            {
                                effect.Parameters["BasicTexture1"].SetValue(texture[lastSelection]);
                                effect.Parameters["BasicTexture2"].SetValue(texture[currentSelection]);
                                effect.Parameters["Offset"].SetValue(MathHelper.SmoothStep(0, 1, offset / 512f));
                            }
                            else
                            {
                                effect.Parameters["BasicTexture1"].SetValue(texture[currentSelection]);
                                effect.Parameters["BasicTexture2"].SetValue(texture[lastSelection]);
                                effect.Parameters["Offset"].SetValue(MathHelper.SmoothStep(0, 1, (512 - offset) / 512f));
                            }
                        }
                        else
                        {
                            effect.Parameters["BasicTexture1"].SetValue(texture[currentSelection]);
                            effect.Parameters["BasicTexture2"].SetValue(texture[lastSelection]);
                            effect.Parameters["Offset"].SetValue(0);
                        }
                        // Pushes the parameter changes to the device before mesh.Draw uses the
                        // effect.
                        effect.CommitChanges();
                    }

                    mesh.Draw();
                }

                // slide textures
                if (sliding)
                {
                    // The slide advances once per Draw call, not per unit of time. An option drawn
                    // twice in a frame therefore slides twice as fast. At 512 the offset resets
                    // and the slide stops.
                    offset += 32;
                    if (offset >= 512)
                    {
                        offset = 0;
                        sliding = false;
                    }
                }
            }
        }

        /// <summary>
        /// Same as the selection overload, except the caller gives the diffuse colour directly.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projMatrix, Vector3 color)
        {
            if (texture[currentSelection] != null)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(position));
                        effect.Parameters["View"].SetValue(viewMatrix);
                        effect.Parameters["Projection"].SetValue(projMatrix);
                        effect.Parameters["DiffuseColor"].SetValue(color);
                        effect.Parameters["Alpha"].SetValue(1f);
                        // set the texture
                        if (mask != null && !isKeyed)
                        {
                            effect.Parameters["UseMask"].SetValue(true);
                            effect.Parameters["MaskTexture"].SetValue(mask);
                        }
                        else
                        {
                            effect.Parameters["UseMask"].SetValue(false);
                        }
                        if (isKeyed)
                        {
                            effect.Parameters["UseKey"].SetValue(true);
                            effect.Parameters["MaskTexture"].SetValue(mask);
                        }
                        else
                        {
                            effect.Parameters["UseKey"].SetValue(false);
                        }
                        if (sliding)
                        {
                            if (slideLeft)
                            {
                                effect.Parameters["BasicTexture1"].SetValue(texture[lastSelection]);
                                effect.Parameters["BasicTexture2"].SetValue(texture[currentSelection]);
                                effect.Parameters["Offset"].SetValue(MathHelper.SmoothStep(0, 1, offset / 512f));
                            }
                            else
                            {
                                effect.Parameters["BasicTexture1"].SetValue(texture[currentSelection]);
                                effect.Parameters["BasicTexture2"].SetValue(texture[lastSelection]);
                                effect.Parameters["Offset"].SetValue(MathHelper.SmoothStep(0, 1, (512 - offset) / 512f));
                            }
                        }
                        else
                        {
                            effect.Parameters["BasicTexture1"].SetValue(texture[currentSelection]);
                            effect.Parameters["BasicTexture2"].SetValue(texture[lastSelection]);
                            effect.Parameters["Offset"].SetValue(0);
                        }
                        effect.CommitChanges();
                    }

                    mesh.Draw();
                }

                // slide textures
                if (sliding)
                {
                    offset += 32;
                    if (offset >= 512)
                    {
                        offset = 0;
                        sliding = false;
                    }
                }
            }
        }

        /// <summary>
        /// White diffuse with the caller's alpha, and no mask, key or slide (Offset 0). It does not
        /// advance the slide, so a slide already started stays frozen while only this overload is
        /// used.
        /// </summary>
        public void Draw(Matrix viewMatrix, Matrix projMatrix, float fadeAlpha)
        {
            if (texture[currentSelection] != null)
            {
                foreach (ModelMesh mesh in model.Meshes)
                {
                    foreach (Effect effect in mesh.Effects)
                    {
                        effect.Parameters["World"].SetValue(transforms[mesh.ParentBone.Index] *
                            Matrix.CreateTranslation(position));
                        effect.Parameters["View"].SetValue(viewMatrix);
                        effect.Parameters["Projection"].SetValue(projMatrix);
                        effect.Parameters["DiffuseColor"].SetValue(Vector3.One);
                        effect.Parameters["Alpha"].SetValue(fadeAlpha);
                        // set the texture
                        effect.Parameters["BasicTexture1"].SetValue(texture[currentSelection]);
                        effect.Parameters["BasicTexture2"].SetValue(texture[lastSelection]);
                        effect.Parameters["UseKey"].SetValue(false);
                        effect.Parameters["UseMask"].SetValue(false);
                        effect.Parameters["Offset"].SetValue(0f);
                        effect.CommitChanges();
                    }

                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Saves the current index as the previous one and starts a left slide if allowed, then
        /// wraps the index forward. With 3 textures, index 2 goes to 0. With one texture, the slide
        /// runs between the same image.
        /// </summary>
        public void Next()
        {
            if (texture != null)
            {

                lastSelection = currentSelection;

                if (canSlide)
                {
                    slideLeft = true;
                    sliding = true;
                    offset = 0;
                }

                currentSelection++;
                if (currentSelection >= texture.Length)
                    currentSelection = 0;
            }
            else
                currentSelection = 0;
        }

        /// <summary>
        /// Like Next, but runs a right slide and wraps backward. With 3 textures, index 0 goes to
        /// 2.
        /// </summary>
        public void Prev()
        {
            if (texture != null)
            {
                lastSelection = currentSelection;

                if (canSlide)
                {
                    slideLeft = false;
                    sliding = true;
                    offset = 0;
                }

                currentSelection--;
                if (currentSelection < 0)
                    currentSelection = texture.Length - 1;
            }
            else
                currentSelection = 0;
        }

        /// <summary>
        /// The index into the texture array of the texture currently shown.
        /// </summary>
        public int Selected()
        {
            return currentSelection;
        }
    }
}
