// Stands in for the Unity engine: UnityEngine.Rect (x, y, width, height; min/max edges move independently).
namespace UnityEngine
{
	public struct Rect
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		public Rect(float left, float top, float width, float height)
		{
			_x = left;
			_y = top;
			_width = width;
			_height = height;
		}

		public float x { get { return _x; } set { _x = value; } }
		public float y { get { return _y; } set { _y = value; } }
		/// <summary>
		/// In this stub, width and height can only be read, while Unity's Rect lets both be set.
		/// </summary>
		public float width { get { return _width; } }
		public float height { get { return _height; } }

		public Vector2 center { get { return new Vector2(_x + _width / 2f, _y + _height / 2f); } }

		public float xMin
		{
			get { return _x; }
			set { float oldxmax = xMax; _x = value; _width = oldxmax - _x; }
		}

		public float yMin
		{
			get { return _y; }
			set { float oldymax = yMax; _y = value; _height = oldymax - _y; }
		}

		public float xMax
		{
			get { return _width + _x; }
			set { _width = value - _x; }
		}

		public float yMax
		{
			get { return _height + _y; }
			set { _height = value - _y; }
		}

		public bool Contains(Vector3 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}

		public override string ToString()
		{
			return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", _x, _y, _width, _height);
		}
	}
}
