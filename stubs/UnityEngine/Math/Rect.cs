// Stand-in for UnityEngine.Rect (Unity engine): the members the game's scripts call.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            x = position.x;
            y = position.y;
            width = size.x;
            height = size.y;
        }

        public Vector2 size
        {
            get { return new Vector2(width, height); }
        }

        // Min edges inclusive, max edges exclusive. With allowInverse, a negative width or height
        // flips the test so the rect still covers the area between its two edges.
        public bool Contains(Vector3 point, bool allowInverse)
        {
            float xMin = x, xMax = x + width;
            float yMin = y, yMax = y + height;
            if (!allowInverse)
                return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
            bool xAxis = (width < 0f && point.x <= xMin && point.x > xMax)
                || (width >= 0f && point.x >= xMin && point.x < xMax);
            bool yAxis = (height < 0f && point.y <= yMin && point.y > yMax)
                || (height >= 0f && point.y >= yMin && point.y < yMax);
            return xAxis && yAxis;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})",
                x, y, width, height);
        }
    }
}
