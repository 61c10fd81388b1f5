/*
 * Packs every loaded icon into one shared UIAtlas whose texture is a square grid of 64×64 cells,
 * and gives each IconResource a UISprite that points into that atlas. When an icon texture loads,
 * initialResource first grows the grid if needed, then copies the pixels into the first free cell
 * and adds a sprite entry. The static iconIndexes map links each icon name to its cell index and
 * is shared by all instances. When the last reference to a name is released, its cell is cleared
 * and freed for reuse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class IconResource : GameObjectResource
    {
        private const int ICON_SIZE = 64;

        private static UIAtlas iconAtlas;
        private static Dictionary<string, int> iconIndexes;

        public IconResource(string name)
            : base(name)
        {
            OlympusDebug.Log("GUI", "Load icon {0}", Name);
            loadResource();
        }

        static IconResource()
        {
            // The atlas lives on a hidden GameObject and is created once for the whole process.
            // Its 4-cell request gives a 2×2 grid of 128×128 pixels.
            iconAtlas = new GameObject("Icon_Atlas") { hideFlags = HideFlags.HideInHierarchy }.AddComponent<UIAtlas>();
            iconIndexes = new Dictionary<string, int>();
            Material material = new Material(Shader.Find("Unlit/Transparent Colored"));
            iconAtlas.spriteMaterial = material;
            assureCapacity(4);
        }

        /// <summary>
        /// Finds the smallest power-of-two side length whose square holds the requested count, and
        /// rebuilds the atlas at that size. For example, capacity 5 goes 1→2→4, which gives a
        /// 256×256 texture with 16 cells.
        /// </summary>
        private static void assureCapacity(int capacity)
        {
            if (iconAtlas.texture != null)
            {
                Texture2D texture = iconAtlas.texture as Texture2D;
                // This evaluates left to right as (width/64)*height/64. For a 256×256 texture that
                // gives 4*256/64 = 16 cells.
                if (texture.width / ICON_SIZE * texture.height / ICON_SIZE >= capacity) { return; }
            }

            int size = 1;
            while (size * size < capacity) { size *= 2; }

            ExtractAtlas(size);
        }


        /// <summary>
        /// Only exact 64×64 textures are accepted. Anything else is logged and left out of the
        /// atlas.
        /// </summary>
        private static void AddIconToAtlas(string name, Texture2D icon)
        {
            if (icon.width != ICON_SIZE || icon.height != ICON_SIZE)
            {
                OlympusDebug.LogError("GUI", "Bad Icon " + icon.name + ", icon size must be 64 * 64");
                return;
            }

            Texture2D texture = iconAtlas.texture as Texture2D;
            int count = texture.width / ICON_SIZE * texture.height / ICON_SIZE;

            for (int index = 0; index < count; index++)
            {
                // The scan takes the lowest index not yet used by any name. If every cell is
                // taken, the loop ends without adding anything.
                if (iconIndexes.ContainsValue(index)) { continue; }
                Color[] indexedIcon = icon.GetPixels();

                // Texture pixel rows count up from the bottom, so rowStart is used directly in
                // SetPixels. On a 128-pixel texture, index 3 gives 2 columns, rowStart 64 and
                // columnStart 64.
                int rowStart = (index / (texture.width / ICON_SIZE)) * ICON_SIZE;
                int columnStart = (index % (texture.width / ICON_SIZE)) * ICON_SIZE;
                // Dictionary.Add throws if this name already has a cell.
                iconIndexes.Add(name, index);
                texture.SetPixels(columnStart, rowStart, ICON_SIZE, ICON_SIZE, indexedIcon);
                texture.Apply();
                int x = columnStart + 1;
                // Sprite rectangles count rows from the top, so the row is flipped. The rectangle
                // is inset by one pixel on each side, leaving a 62×62 area. Index 3 on 128 pixels
                // gives x 65 and y 128-64-64+1 = 1.
                int y = texture.height - rowStart - ICON_SIZE + 1;
                int w = 62;
                int h = 62;
                UISpriteData spriteData = new UISpriteData();
                spriteData.name = name;
                spriteData.SetRect(x, y, w, h);
                spriteData.SetBorder(x, y, w, h);
                iconAtlas.spriteList.Add(spriteData);
                break;
            }
        }



        /// <summary>
        /// Clears the cell to transparent and frees its index. The sprite entry is removed from
        /// spriteList.
        /// </summary>
        private static void RemoveIconFromAtlas(string name)
        {
            // The indexer throws for an unknown name, which is why onRelease checks ContainsKey
            // before calling this. The cell math matches AddIconToAtlas.
            int index = iconIndexes[name];
            Texture2D texture = iconAtlas.texture as Texture2D;

            int rowStart = (index / (texture.width / ICON_SIZE)) * ICON_SIZE;
            int columnStart = (index % (texture.width / ICON_SIZE)) * ICON_SIZE;

            Color[] color = new Color[ICON_SIZE * ICON_SIZE];
            texture.SetPixels(columnStart, rowStart, ICON_SIZE, ICON_SIZE, color);
            texture.Apply();
            iconIndexes.Remove(name);
            iconAtlas.spriteList.RemoveAll(s => s.name == name);
        }

        /// <summary>
        /// size is the number of cells per side, so 8 corresponds to 512 pixels.
        /// </summary>
        private static void ExtractAtlas(int size)
        {
            if (size > 8)
            {
                OlympusDebug.LogWarning("GUIs", "Icon atlas's size should not greater than 512 * 512");
            }

            Texture2D newTexture = new Texture2D(ICON_SIZE * size, ICON_SIZE * size, TextureFormat.ARGB32, false, false);
            Texture2D texture = iconAtlas.texture == null ? null : iconAtlas.texture as Texture2D;
            int textureSize = iconAtlas.texture == null ? 0 : iconAtlas.texture.width;

            if (texture != null)
            {
                Color[] pixels = texture.GetPixels();
                // The old pixels are copied into the bottom-left corner. Every cell keeps its
                // pixel position, but indexes and top-based sprite rectangles change with the new
                // width and height.
                newTexture.SetPixels(0, 0, textureSize, textureSize, pixels);
                newTexture.Apply();
                iconAtlas.spriteList.Clear();

                textureSize /= ICON_SIZE;
                // Iterating over a copy lets the dictionary be rewritten inside the loop.
                foreach (var item in new List<KeyValuePair<string, int>>(iconIndexes))
                {
                    string name = item.Key;
                    int index = item.Value;

                    int row = index / textureSize;
                    int column = index % textureSize;
                    // An old 2-wide grid with index 3 has row 1 and column 1. In a 4-wide grid
                    // that becomes newIndex 5, with y = 256-128+1 = 129, the same value
                    // AddIconToAtlas would compute for index 5.
                    int newIndex = row * size + column;
                    iconIndexes.Remove(name);
                    iconIndexes.Add(name, newIndex);

                    int x = column * ICON_SIZE + 1;
                    int y = newTexture.height - (row + 1) * ICON_SIZE + 1;
                    int w = 62;
                    int h = 62;
                    UISpriteData spriteData = new UISpriteData();
                    spriteData.name = name;
                    spriteData.SetRect(x, y, w, h);
                    spriteData.SetBorder(x, y, w, h);
                    iconAtlas.spriteList.Add(spriteData);
                }
                UnityEngine.Object.Destroy(texture);
                iconAtlas.spriteMaterial.mainTexture = null;

                UnityEngine.Resources.UnloadUnusedAssets();
            }

            iconAtlas.spriteMaterial.mainTexture = newTexture;
            iconAtlas.spriteMaterial.mainTexture.wrapMode = TextureWrapMode.Clamp;
            iconAtlas.spriteMaterial.mainTexture.filterMode = FilterMode.Trilinear;
            iconAtlas.spriteMaterial.mainTexture.anisoLevel = 0;
        }

        /// <summary>
        /// The cached asset for every instance of this name is the shared atlas texture, not the
        /// icon itself. There must be room for one more cell before the icon is added.
        /// </summary>
        protected override UnityEngine.Object initialResource(UnityEngine.Object asset)
        {
            assureCapacity(iconIndexes.Count + 1);
            AddIconToAtlas(Name, asset as Texture2D);
            Main.Instance.PerformOnMainUpdate(() => UnityEngine.Resources.UnloadUnusedAssets());
            return iconAtlas.texture;
        }

        protected override void duplicateResource(UnityEngine.Object asset)
        {
            // Each instance gets a new GameObject with a UISprite. The sprite looks up its cell by
            // name instead of instantiating the cached texture.
            Resource = new GameObject(Name);
            UISprite icon = Resource.AddComponent<UISprite>();
            icon.atlas = iconAtlas;
            icon.spriteName = Name;
        }

        protected override void doLoad(Action<UnityEngine.Object> load)
        {
            ResourceLoader.Load("GUIs/AllIcons", Name, load);
        }

        protected override void onRelease()
        {
            // ReferenceCount still includes this instance here, so a value of 1 or less means it
            // is the last one. This must run before base.onRelease, which may drop the name's
            // reference list.
            if (ReferenceCount <= 1 && iconIndexes.ContainsKey(Name))
            {
                RemoveIconFromAtlas(Name);
            }
            base.onRelease();
        }
    }
}
