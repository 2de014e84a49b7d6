// Stand-in for the InkPainter plug-in (Es.InkPainter, the project's fork): Brush keeps its values, InkCanvas records the paint calls it receives.
using System.Collections.Generic;
using UnityEngine;

namespace Es.InkPainter
{
    public class Brush
    {
        public enum ColorBlendType { UseColor }
        public enum NormalBlendType { UseBrush }
        public enum HeightBlendType { }

        public Brush(Texture2D brushTex, float scale, float radius, Color color, Texture2D normalTex, float normalBlend, Texture2D heightTex, float heightBlend,
            ColorBlendType colorBlending, NormalBlendType normalBlending, HeightBlendType heightBlending)
        {
            BrushTexture = brushTex;
            Scale = scale;
            Radius = radius;
            Color = color;
            NormalTexture = normalTex;
            NormalBlend = normalBlend;
            HeightTexture = heightTex;
            HeightBlend = heightBlend;
            ColorBlending = colorBlending;
            NormalBlending = normalBlending;
            HeightBlending = heightBlending;
        }

        public Texture BrushTexture { get; private set; }
        public float Scale { get; set; }
        public float Radius { get; protected set; }
        public Color Color { get; set; }
        public Texture NormalTexture { get; private set; }
        public float NormalBlend { get; private set; }
        public Texture HeightTexture { get; private set; }
        public float HeightBlend { get; private set; }
        public ColorBlendType ColorBlending { get; private set; }
        public NormalBlendType NormalBlending { get; private set; }
        public HeightBlendType HeightBlending { get; private set; }
    }

    public class InkCanvas : MonoBehaviour
    {
        // One recorded paint call: the brush and, per splat, its world position, scale and colour.
        public class PaintCall
        {
            public Brush brush;
            public Vector3[] positions;
            public float[] scales;
            public Color[] colors;
        }

        uint m_uuid;
        public readonly List<PaintCall> paints = new List<PaintCall>();

        public uint UUID { get { return m_uuid; } }
        public int PaintCount { get { return paints.Count; } }

        void Awake()
        {
            m_uuid = UUID<InkCanvas>.Vaule;
        }

        /// <summary>
        /// Only appends a PaintCall holding the very arrays passed in; nothing is drawn to any
        /// texture, unlike the plug-in, which paints the splats onto the canvas.
        /// </summary>
        public void Paint_MultipleUV(Brush brush, Vector3[] worldPositions, float[] scales, Color[] colors)
        {
            paints.Add(new PaintCall { brush = brush, positions = worldPositions, scales = scales, colors = colors });
        }

        // Releases the paint held for this canvas.
        public void ReleasePaint()
        {
            paints.Clear();
        }

        // Back to the canvas's initial state.
        public void ResetPaint()
        {
            // Clears the recorded calls just as ReleasePaint does; there is no texture here to
            // restore to a start state.
            paints.Clear();
        }
    }
}
