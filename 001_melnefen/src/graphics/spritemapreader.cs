using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace melnefen.graphics
{
    /// <summary>
    /// A ContentTypeReader that is used to load Sprite Maps. This has to be used from within
    /// the assembly it is used in. (Can be done with an external ContentPipeline) 
    /// </summary>
    class SpriteMapReader : ContentTypeReader<SpriteMap>
    {
        protected override SpriteMap Read(Microsoft.Xna.Framework.Content.ContentReader input, SpriteMap existingInstance)
        {
            // Reads the fields in the exact order the content writer emitted them, so reordering
            // any of these reads misaligns the stream. The ".png" suffix is removed because the
            // texture manager loads by asset name.
            Texture2D bgElements = TextureResourceManager.getSingleton.load(input.ReadString().Replace(".png",""));
            Texture2D fgElements = TextureResourceManager.getSingleton.load(input.ReadString().Replace(".png",""));
            // Width and height are stored as 16-bit values, which are then widened when handed to
            // the SpriteMap.
            short width = input.ReadInt16();
            short height = input.ReadInt16();
            int defaultId = input.ReadInt32();
            List<Point> frameCell = input.ReadObject<List<Point>>();
            Dictionary<String, Point> animations = input.ReadObject<Dictionary<String, Point>>();

            return new SpriteMap(width, height, defaultId, bgElements, fgElements, frameCell, animations);
        }
    }
}
