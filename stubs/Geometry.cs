// Stand-in for the CAD host's API: points, shapes and the geometry functions, in degrees,
// counter-clockwise.
using System;

namespace RootPro.RootProCAD.Geometry
{
	public enum PointSide
	{
		Left,
		Right,
		On
	}

	public struct Point2d
	{
		public double X;
		public double Y;

		public Point2d(double x, double y)
		{
			X = x;
			Y = y;
		}

		internal Point2d Scaled(double factor)
		{
			return new Point2d(X * factor, Y * factor);
		}

		// The side of the point seen along the direction (dx, dy) from origin.
		internal PointSide SideOf(Point2d origin, double dx, double dy)
		{
			double cross = dx * (Y - origin.Y) - dy * (X - origin.X);
			if (Math.Abs(cross) < 1e-9)
				return PointSide.On;
			return cross > 0 ? PointSide.Left : PointSide.Right;
		}
	}

	public abstract class Shape
	{
		public int ColorNumber { get; set; }
		public Drawing Drawing { get; internal set; }

		// A clone keeps the attributes but belongs to no drawing until it is added.
		public Shape Clone()
		{
			Shape clone = (Shape)MemberwiseClone();
			clone.Drawing = null;
			return clone;
		}

		internal abstract Shape Scaled(double factor);
	}

	public class LineShape : Shape
	{
		public LineShape(Point2d startPoint, Point2d endPoint)
		{
			SetPoint(startPoint, endPoint);
		}

		public Point2d StartPoint { get; private set; }
		public Point2d EndPoint { get; private set; }

		public double Length
		{
			get { return Math.Sqrt(Math.Pow(EndPoint.X - StartPoint.X, 2) + Math.Pow(EndPoint.Y - StartPoint.Y, 2)); }
		}

		public void SetPoint(Point2d startPoint, Point2d endPoint)
		{
			StartPoint = startPoint;
			EndPoint = endPoint;
		}

		public PointSide GetPointSide(Point2d point)
		{
			return point.SideOf(StartPoint, EndPoint.X - StartPoint.X, EndPoint.Y - StartPoint.Y);
		}

		internal override Shape Scaled(double factor)
		{
			LineShape line = (LineShape)Clone();
			line.SetPoint(StartPoint.Scaled(factor), EndPoint.Scaled(factor));
			return line;
		}
	}

	public class InfiniteLineShape : Shape
	{
		private readonly Point2d point;
		private readonly double angle, dx, dy;

		internal InfiniteLineShape(Point2d point, double angle)
		{
			this.point = point;
			this.angle = angle;
			dx = Math.Cos(angle * Math.PI / 180);
			dy = Math.Sin(angle * Math.PI / 180);
		}

		public PointSide GetPointSide(Point2d point)
		{
			return point.SideOf(this.point, dx, dy);
		}

		// Two crossing lines meet in one point; parallel ones in none.
		public IntersectionPoint[] GetIntersectionPoint(InfiniteLineShape shape)
		{
			double denominator = dx * shape.dy - dy * shape.dx;
			if (Math.Abs(denominator) < 1e-12)
				return new IntersectionPoint[0];
			double t = ((shape.point.X - point.X) * shape.dy - (shape.point.Y - point.Y) * shape.dx) / denominator;
			return new[] { new IntersectionPoint(new Point2d(point.X + t * dx, point.Y + t * dy)) };
		}

		internal override Shape Scaled(double factor)
		{
			return new InfiniteLineShape(point.Scaled(factor), angle) { ColorNumber = ColorNumber };
		}
	}

	public class IntersectionPoint
	{
		internal IntersectionPoint(Point2d point)
		{
			PointOnShape1 = new PointOnShape(point);
		}

		public PointOnShape PointOnShape1 { get; }
	}

	public class PointOnShape
	{
		internal PointOnShape(Point2d point)
		{
			Point = point;
		}

		public Point2d Point { get; }
	}

	public class ShapeFactory
	{
		public InfiniteLineShape CreateInfiniteLine(Point2d point, double angle)
		{
			return new InfiniteLineShape(point, angle);
		}
	}

	public class GeometryUtility
	{
		// The direction from one point to another, in [0, 360).
		public double GetAngle(Point2d from, Point2d to)
		{
			return WrapAngleTo360(RadianToDegree(Math.Atan2(to.Y - from.Y, to.X - from.X)));
		}

		public double DegreeToRadian(double angle)
		{
			return angle * Math.PI / 180;
		}

		public double RadianToDegree(double angle)
		{
			return angle * 180 / Math.PI;
		}

		public double WrapAngleTo360(double angle)
		{
			angle %= 360;
			return angle < 0 ? angle + 360 : angle;
		}

		public Point2d GetMiddlePoint(Point2d point1, Point2d point2)
		{
			return new Point2d((point1.X + point2.X) / 2, (point1.Y + point2.Y) / 2);
		}

		// Turns the point about the centre by the angle, counter-clockwise.
		public Point2d RotatePoint(Point2d point, Point2d centre, double angle)
		{
			double cos = Math.Cos(DegreeToRadian(angle)), sin = Math.Sin(DegreeToRadian(angle));
			double x = point.X - centre.X, y = point.Y - centre.Y;
			return new Point2d(centre.X + x * cos - y * sin, centre.Y + x * sin + y * cos);
		}
	}
}
