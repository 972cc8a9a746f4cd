/*
 * A float 2D position on a map that wraps in X and Y, where the integer parts name grid cells.
 * Diff and GetNonWrappedLoc try nine copies of the other point, shifted by minus size, 0 and plus
 * size on each axis, and keep the nearest one. Rasterize uses this to walk a line of cells across
 * the wrap seam.
 */
using System;
using System.Collections.Generic;

namespace LanleVo.Simulation
{
  [Serializable]
  public class WorldLoc
  {
    // construction

    public WorldLoc(float x, float y)
    {
      X = x;
      Y = y;
    }

    public WorldLoc ()
    {
      X = -1F;
      Y = -1F;
    }

    // properties

    public float X { get; set; }
    public float Y { get; set; }

    // methods

    public static WorldLoc Lerp(WorldLoc locStart, WorldLoc locEnd, float percent)
    {   
      // percent is clamped to 0..1, so the result stays on the segment. For example, start (0,0),
      // end (4,2) and percent 1.5 give (4,2).
      if(percent < 0F)
      {
        percent = 0F;
      }
      if(percent > 1F)
      {
        percent = 1F;
      }
      float oneMinusPercent = 1F - percent;

      return new WorldLoc(locStart.X * oneMinusPercent + locEnd.X * percent, locStart.Y * oneMinusPercent + locEnd.Y * percent);
    }

		public WorldLoc Diff(WorldLoc other, World world)
		{
			int xMax = world.XSize;
			int yMax = world.YSize;

			// This is a simple brute force loop to find the shortest path between two objects on a wrapped map

			WorldLoc otherWrapLoc = new WorldLoc();
			float bestDist = float.MaxValue;
			WorldLoc bestWrapLoc = otherWrapLoc.Clone();

			// XSize must be positive, or the step never advances. Example with XSize 10: this
			// (1,5) and other (9,5); the shift of -10 gives (-1,5) at squared distance 4, beating
			// 64 unshifted, so the result is (2,0).
			for(int xIndex = -xMax; xIndex <= xMax; xIndex += xMax)
			{
				for(int yIndex = -yMax; yIndex <= yMax; yIndex += yMax)
				{
					otherWrapLoc.X = other.X + xIndex;
					otherWrapLoc.Y = other.Y + yIndex;

					float dist = DistanceSquared(otherWrapLoc);

					if(dist < bestDist)
					{
						bestDist = dist;
						bestWrapLoc = otherWrapLoc.Clone();
					}
				}
			}

			return new WorldLoc(X - bestWrapLoc.X, Y - bestWrapLoc.Y);
		}

    public WorldLoc GetNonWrappedLoc(WorldLoc other, World world)
    {
      // This returns the copy of other that's closest to this location in world space that results from wrapping

      WorldLoc otherWrapLoc = new WorldLoc();
      float bestDist = float.MaxValue;
      WorldLoc bestWrapLoc = otherWrapLoc.Clone();

      int xMax = world.XSize;
      int yMax = world.YSize;
      for(int xIndex = -xMax; xIndex <= xMax; xIndex += xMax)
      {
        for(int yIndex = -yMax; yIndex <= yMax; yIndex += yMax)
        {
          otherWrapLoc.X = other.X + xIndex;
          otherWrapLoc.Y = other.Y + yIndex;

          float dist = DistanceSquared(otherWrapLoc);

          if(dist < bestDist)
          {
            bestDist = dist;
            bestWrapLoc = otherWrapLoc.Clone();
          }
        }
      }

      // The result may lie outside 0..size, because it stays continuous with this point. For
      // example, this (1,5) and other (9,5) give (-1,5).
      return bestWrapLoc;
    }

    public WorldLoc Rotate(int rotation)
    {
      WorldLoc ret = new WorldLoc();
      // Rotation counts quarter turns: 1 maps (x,y) to (-y,x), 2 negates both, and 3 maps to
      // (y,-x). Any other value returns the default (-1,-1).
      if(rotation == 0)
      {
        ret.X = X;
        ret.Y = Y;
      }
      else if(rotation == 1)
      {
        ret.X = -Y;
        ret.Y = X;
      }
      else if(rotation == 2)
      {
        ret.X = -X;
        ret.Y = -Y;
      }
      else if(rotation == 3)
      {
        ret.X = Y;
        ret.Y = -X;
      }
      return ret;
    }

    public WorldLoc Rotate(float rotation)
    {
      WorldLoc ret = new WorldLoc();
      double radRotation = 2 * Math.PI * rotation / 4.0;
      double cos = Math.Cos(radRotation);
      double sin = Math.Sin(radRotation);
      ret.X = (float)(X * cos - Y * sin);
      ret.Y = (float)(X * sin + Y * cos);
      return ret;
    }

		public float DistanceSquared(WorldLoc other)
		{
			return (other.X - X) * (other.X - X) + (other.Y - Y) * (other.Y - Y);
		}

		public void Save(Serializer serializer)
    {
      serializer.Add(X);
      serializer.Add(Y);
    }

    public void Load(Serializer serializer)
    {
      X = serializer.GetFloat();
      Y = serializer.GetFloat();
    }

    public WorldLoc Clone()
    {
      return new WorldLoc(X,Y);
    }

    public void Normalize(int xMax, int yMax)
    {
      // Normalizes so both numbers are 0 <= x < max

      if(X < 0)
        X += xMax;
      else if(X >= xMax)
        X -= xMax;

      if(Y < 0)
        Y += yMax;
      else if(Y >= yMax)
        Y -= yMax;
    }

    public bool Equals(WorldLoc other) 
    {
      if (ReferenceEquals(null, other)) return false;
      if (ReferenceEquals(this, other)) return true;
      return other.X.Equals(X) && other.Y.Equals(Y);
    }

    /// <summary>
    /// Compares truncated integer parts, so (2.9,1) and (2.1,1.5) share a cell. Truncation is
    /// toward zero, so -0.5 and 0.5 both land in cell 0.
    /// </summary>
    public bool IsSameCell(WorldLoc other)
    {
      if(other == null)
        return false;

      if((int)other.X != (int)X)
        return false;
      if((int)other.Y != (int)Y)
        return false;

      return true;
    }

    public override bool Equals(object obj) 
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != typeof (WorldLoc)) return false;
      return Equals((WorldLoc) obj);
    }

    public static List<WorldLoc> Rasterize(WorldLoc start, WorldLoc end, World world)
    {
      // Bresenhem's Line Algorithm
      // See http://en.wikipedia.org/wiki/Bresenham's_line_algorithm

      List<WorldLoc> retval = new List<WorldLoc>();

      if(start == null || end == null)
      {
        if(start != null)
          retval.Add(start.Clone());
        if(end != null)
          retval.Add(end.Clone());
        return retval;
      }

      WorldLoc nextLoc = start.Clone();
      retval.Add(nextLoc);
      if(start.IsSameCell(end))
      {
        return retval;
      }

      // delta is end minus the nearest wrapped copy of start, so the walk may cross the map edge.
      WorldLoc delta = end.Diff(start, world);

      // For the same column, step one row at a time in the sign of delta.Y until the row matches.
      // For example, (3,1.5) to (3,4.2) adds rows 2, 3 and 4.
      if((int)start.X == (int)end.X)
      {
        // Simple case
        do
        {
          nextLoc = nextLoc.Clone();
          if(delta.Y < 0f)
          {
            nextLoc.Y--;
          }
          else
          {
            nextLoc.Y++;
          }
          nextLoc.Normalize(world.XSize, world.YSize);
          retval.Add(nextLoc);
        }
        while((int)nextLoc.Y != (int)end.Y);

        return retval;
      }

      // If we are going right to left instead of left to right, we need to do some trickery.
      if(delta.X < 0f)
      {
        // Leftward lines are rasterized from end to start and then reversed, so the main loop only
        // steps right.
        List<WorldLoc> reverse = WorldLoc.Rasterize(end, start, world);
        reverse.Reverse();
        return reverse;
      }

      // Fixup delta
      WorldLoc fixedEnd = start.Clone();
      // fixedEnd is end unwrapped next to start. If it goes negative, both points shift by a map
      // size so the walk uses non-negative coordinates.
      fixedEnd.X += delta.X;
      fixedEnd.Y += delta.Y;

      if(fixedEnd.X < 0f)
      {
        nextLoc.X += world.XSize;
        fixedEnd.X += world.XSize;
      }

      if(fixedEnd.Y < 0f)
      {
        nextLoc.Y += world.YSize;
        fixedEnd.Y += world.YSize;
      }

      // The expected cell count is columns crossed plus rows crossed plus the start. For example,
      // from cell (1,1) to (4,3) it is 3+2+1 = 6, and the loop stops once retval holds that many.
      int stopCount = Math.Abs((int)fixedEnd.X - (int)nextLoc.X) + Math.Abs((int)fixedEnd.Y - (int)nextLoc.Y) + 1;

      // These are the slope and intercept of y = bevel*x + yIntercept through the start point.
      float bevel = delta.Y / delta.X;
      float yIntercept = nextLoc.Y - bevel * nextLoc.X;

      // Standard Shape
      do
      {
        // Step right, and determine new cell by evaluating the line function for the new X value
        WorldLoc testLoc = new WorldLoc();
        // Tries where the line reaches the next integer column. If that row differs, the line left
        // the current row first.
        testLoc.X = (int)(nextLoc.X + 1);
        testLoc.Y = bevel * testLoc.X + yIntercept;

        if((int)testLoc.Y != (int)nextLoc.Y)
        {
          if(delta.Y >= 0f)
          {
            // Step down, and determine new X value by evaluating the line function for the new Y value
            // X = (Y - B)/M
            testLoc.Y = (int)(nextLoc.Y + 1);
            // Going down, step to the next row instead and solve x = (y - yIntercept)/bevel for
            // where the line enters it.
            testLoc.X = (testLoc.Y - yIntercept) / bevel;
          }
          else
          {
            // Step up a row, adding the inital cells we skipped as we get to the top
            float xValue = nextLoc.X;
            float yValue = nextLoc.Y;

            do
            {
              WorldLoc beforeLoc = new WorldLoc(xValue, --yValue);
              retval.Add(beforeLoc);
            }
            while((int)yValue != (int)testLoc.Y && stopCount > retval.Count); // HACK! -- Compensate for error
          }
        }

        if(stopCount > retval.Count) // HACK! -- Compensate for error
        {
          retval.Add(testLoc);
          nextLoc = testLoc;
        }
      }
      while(stopCount > retval.Count); // HACK! Compensate for error

      // Coordinates were shifted for the walk, so normalizing folds them back into the map range.
      foreach(WorldLoc record in retval)
      {
        record.Normalize(world.XSize, world.YSize);
      }

      return retval;
    }

    public override int GetHashCode()
    {
      unchecked
      {
        return (X.GetHashCode()*397) ^ Y.GetHashCode();
      }
    }

    public override string ToString()
    {
      return "(" + X.ToString("f1") + "," + Y.ToString("f1") + ")";
    }
  }
}
