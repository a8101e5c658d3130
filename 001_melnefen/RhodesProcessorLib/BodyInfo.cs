namespace RhodesProcessorLib
{
    /// <summary>
    /// The shape of an entity's physics body. Type tells SimpleEntityReader which subclass it holds.
    /// </summary>
    public abstract class BodyInfo
    {
        public enum BodyType { RECTANGLE, CIRCLE }

        public abstract BodyType Type { get; }
    }

    public class RectangleBodyInfo : BodyInfo
    {
        public float Width { get; set; }
        public float Height { get; set; }

        public override BodyType Type
        {
            get { return BodyType.RECTANGLE; }
        }
    }

    public class CircleBodyInfo : BodyInfo
    {
        public float Radius { get; set; }

        public override BodyType Type
        {
            get { return BodyType.CIRCLE; }
        }
    }
}
