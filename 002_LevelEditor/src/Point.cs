/// <summary>
/// A cell of the board grid.
/// </summary>
public struct Point
{
	public int x;
	public int y;

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static bool operator ==(Point a, Point b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Point a, Point b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is Point && this == (Point)obj;
	}

	public override int GetHashCode()
	{
		// Scaling x keeps (1,2) and (2,1) apart, with hashes 399 and 795.
		return x * 397 ^ y;
	}
}
