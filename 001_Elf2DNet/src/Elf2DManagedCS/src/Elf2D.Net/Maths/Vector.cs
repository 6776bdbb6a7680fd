using System;

namespace Elf2D.Maths
{
	/// <summary>
	/// Represents a 2d vector of two floats, laid out as the engine reads it.
	/// </summary>
	public struct Vector
	{
		#region Members
		// Random generator for the random unit vectors.
		private static Random random = new Random();

		public float x;
		public float y;

		#region Accessors
		public static Vector Zero
		{
			get { return new Vector(0f, 0f); }
		}

		public static Vector XAxis
		{
			get { return new Vector(1f, 0f); }
		}

		/// <summary>
		/// A unit vector in a random direction.
		/// </summary>
		public static Vector RandomNormalized
		{
			get
			{
				double angle = random.NextDouble() * Math.PI * 2.0;
				return new Vector((float)Math.Cos(angle), (float)Math.Sin(angle));
			}
		}

		/// <summary>
		/// The length of the vector; setting it rescales the vector (a zero vector stays zero).
		/// </summary>
		public float Length
		{
			get
			{
				return (float)Math.Sqrt(this.x * this.x + this.y * this.y);
			}
			set
			{
				float length = this.Length;
				if (length > 0f)
				{
					this.x *= value / length;
					this.y *= value / length;
				}
			}
		}
		#endregion
		#endregion

		public Vector(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		#region Methods
		public void Set(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Makes the vector one long, keeping its direction (a zero vector stays zero).
		/// </summary>
		public void Normalize()
		{
			this.Length = 1f;
		}
		#endregion

		#region Static Methods
		public static float Distance(Vector a, Vector b)
		{
			return (a - b).Length;
		}

		public static float SquareDistance(Vector a, Vector b)
		{
			Vector difference = a - b;
			return difference.x * difference.x + difference.y * difference.y;
		}
		#endregion

		#region Operators
		public static Vector operator +(Vector a, Vector b)
		{
			return new Vector(a.x + b.x, a.y + b.y);
		}

		public static Vector operator -(Vector a, Vector b)
		{
			return new Vector(a.x - b.x, a.y - b.y);
		}

		public static Vector operator -(Vector a)
		{
			return new Vector(-a.x, -a.y);
		}

		public static Vector operator *(Vector a, float scale)
		{
			return new Vector(a.x * scale, a.y * scale);
		}
		#endregion
	}
}
