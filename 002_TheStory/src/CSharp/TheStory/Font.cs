/*
 * Bitmap font built from a text description plus a texture. The constructor reads the size, cell
 * width and height, then a glyph table keyed by character. Render walks a string left to right and
 * draws each glyph's region of the texture as a quad, scaled by the requested size against the
 * font's own Size.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Elf2D.Render;
using Elf2D.Maths;

namespace TheStory {
    class Font {
        public struct Glyph {
            public Char symbol;
            /// <summary>
            /// u, v and width are in texture pixels; Render divides them by the texture size to get
            /// texture coordinates.
            /// </summary>
            public float u, v, width;

            public Glyph(char symbol, float u, float v, float width) {
                this.symbol = symbol;
                this.u = u;
                this.v = v;
                this.width = width;
            }
        }

        private Dictionary<char, Glyph> glyphs;
        private Texture texture;

        public float Size { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }

        #region Rendering
        internal void Render(float x, float y, Color color, float size, string text) {
            texture.Bind();
            // e.g. asking for 20 with a font Size of 40 gives 0.5, which halves every width and
            // height.
            float sizeRatio = size / Size;

            int textLength = text.Length;
            int i;

            float currentX = x;

            Vector textureSize = new Vector(texture.Width, texture.Height);

            Quads.Begin();
            Quads.SetColour(color.ARGB);

            for(i=0; i < textLength; ++i) {
                char ch = text[i];
                if(Char.IsWhiteSpace(ch)) {
                    // Whitespace has no glyph, so it advances by half the font Width, scaled.
                    currentX += Width * 0.5f * sizeRatio;
                    continue;
                }

                // A character missing from the table makes the dictionary indexer throw
                // KeyNotFoundException.
                Glyph glyph = glyphs[ch];
                
                Quads.SetTextureRectangle(glyph.u / textureSize.x, glyph.v / textureSize.y, glyph.width / textureSize.x, Height / textureSize.y);
                Quads.DrawRectangle(currentX, y, glyph.width * sizeRatio, Height * sizeRatio);

                currentX += glyph.width * sizeRatio;
            }
            Quads.End();
        }
        #endregion

        public Font(string fontFile, string fontTextureFile) {
            Stream fileStream = System.IO.File.OpenRead(fontFile);
            StreamReader reader = new StreamReader(fileStream);

            // Expected layout: two header lines are skipped, then key=value lines for size, width,
            // height and glyph count, then one line per glyph holding symbol, u, v and width
            // separated by single spaces.
            String line = reader.ReadLine(); // font info
            line = reader.ReadLine(); // common info
            Size = float.Parse(reader.ReadLine().Split('=')[1]);
            Width = int.Parse(reader.ReadLine().Split('=')[1]);
            Height = int.Parse(reader.ReadLine().Split('=')[1]);

            int glyphsNum = int.Parse(reader.ReadLine().Split('=')[1]);
            glyphs = new Dictionary<char, Glyph>(glyphsNum);
            char[] charSpace = new char[] { ' ' };
            for(int i=0; i<glyphsNum; ++i) {
                line = reader.ReadLine();
                String[] split = line.Split(charSpace);
                // char.Parse needs exactly one character, and a duplicate symbol makes Add throw.
                char symbol = char.Parse(split[0]);
                glyphs.Add(symbol, new Glyph(symbol, int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3])));
            }

            texture = Texture.Load(fontTextureFile, fontTextureFile);
        }

    }
}
