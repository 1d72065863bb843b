// Stand-in for Vectrosity: VectorLine, LineType and Joins. A renderer, so nothing is drawn; Draw keeps the points.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType
    {
        Continuous,
        Points
    }

    public enum Joins
    {
        Weld
    }

    /// <summary>A line over a shared list of screen points. Settings are kept; Draw records what it would draw.</summary>
    public class VectorLine
    {
        private readonly List<Vector2> _points;

        public Texture texture;
        public int layer;
        public int drawDepth;
        public float textureScale;
        public float textureOffset;
        public Color color = Color.white;

        /// <summary>Stand-in only: a copy of the points as they were at the last Draw (empty before any).</summary>
        public List<Vector2> DrawnPoints { get; private set; } = new List<Vector2>();

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType, Joins joins)
        {
            _points = points;
        }

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType)
        {
            _points = points;
            this.texture = texture;
        }

        public void Draw()
        {
            DrawnPoints = new List<Vector2>(_points);
        }
    }
}
