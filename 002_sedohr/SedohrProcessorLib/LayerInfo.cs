using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SedohrProcessorLib
{
    /// <summary>
    /// A light of a layer, copied into a melnefen Light.
    /// </summary>
    public class LightInfo
    {
        public Vector3 Position { get; set; }
        public Vector3 Attenuation { get; set; }
        public Vector4 Color { get; set; }
        public bool IsAttenuated { get; set; }
    }

    /// <summary>
    /// A plain sprite of a layer: its sprite map file ("assets/x/name.spritemap") and position.
    /// </summary>
    public class GraphicsInfo
    {
        public string Filename { get; set; }
        public Vector2 Position { get; set; }
    }

    /// <summary>
    /// One layer of a level: its depth key and camera proportion, the entities and objects loaded
    /// into it by name, its lights and its plain sprites.
    /// </summary>
    public class LayerInfo
    {
        public int Depth { get; set; }
        public float Proportion { get; set; }
        public List<string> Statics { get; set; }
        public List<string> SimpleObjects { get; set; }
        public List<string> CompoundObjects { get; set; }
        public List<LightInfo> LightInfo { get; set; }
        public List<GraphicsInfo> Graphics { get; set; }
    }
}
