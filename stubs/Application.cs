// Stand-in for the CAD host's API: the add-in's base class, the document, its layout, drawing
// and undo manager. The host program itself is not rebuilt; Load and Unload are its side.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD
{
	public abstract class ApplicationEntryPoint
	{
		public Document ActiveDocument { get; private set; }
		public string AddInFullPath { get; private set; }
		public CommandManager CommandManager { get; } = new CommandManager();
		public GeometryUtility Geometry { get; } = new GeometryUtility();
		public ShapeFactory ShapeFactory { get; } = new ShapeFactory();

		protected abstract string PrimaryCookie { get; }

		protected virtual void FinishInitialization()
		{
		}

		protected virtual void OnShutdown()
		{
		}

		// Host side: loads the add-in on a document from the path it was loaded from.
		public void Load(Document document, string addInFullPath)
		{
			ActiveDocument = document;
			AddInFullPath = addInFullPath;
			FinishInitialization();
		}

		// Host side: unloads the add-in.
		public void Unload()
		{
			OnShutdown();
		}
	}

	// A document with one layout and one drawing.
	public class Document
	{
		public Document(double scaleX)
		{
			CurrentLayout = new Layout(scaleX);
			Drawing = new Drawing(this);
		}

		public Layout CurrentLayout { get; }
		public Drawing Drawing { get; }
		public UndoManager UndoManager { get; } = new UndoManager();
	}

	// World coordinates are local ones times ScaleX.
	public class Layout
	{
		public Layout(double scaleX)
		{
			ScaleX = scaleX;
		}

		public double ScaleX { get; }

		public Point2d TransformPointLocalToWorld(Point2d point)
		{
			return point.Scaled(ScaleX);
		}

		public Point2d TransformPointWorldToLocal(Point2d point)
		{
			return point.Scaled(1 / ScaleX);
		}

		public Shape[] TransformShapesLocalToWorld(Shape[] shapes)
		{
			return System.Array.ConvertAll(shapes, shape => shape.Scaled(ScaleX));
		}

		public Shape[] TransformShapesWorldToLocal(Shape[] shapes)
		{
			return System.Array.ConvertAll(shapes, shape => shape.Scaled(1 / ScaleX));
		}
	}

	public class Drawing
	{
		internal Drawing(Document document)
		{
			Document = document;
			Shapes = new ShapeCollection(this);
		}

		internal Document Document { get; }
		public ShapeCollection Shapes { get; }
	}

	public class ShapeCollection : Collection<Shape>
	{
		private readonly Drawing drawing;

		internal ShapeCollection(Drawing drawing)
		{
			this.drawing = drawing;
		}

		protected override void InsertItem(int index, Shape item)
		{
			base.InsertItem(index, item);
			item.Drawing = drawing;
			drawing.Document.UndoManager.Record(item);
		}
	}

	public class UndoManager
	{
		private List<Shape> openUnit;

		// Host side: the closed units, each with the shapes added while it was open.
		public List<Shape[]> Units { get; } = new List<Shape[]>();

		public void BeginUndoUnit()
		{
			openUnit = new List<Shape>();
		}

		public void EndUndoUnit()
		{
			Units.Add(openUnit.ToArray());
			openUnit = null;
		}

		internal void Record(Shape shape)
		{
			if (openUnit != null)
				openUnit.Add(shape);
		}
	}

	public class SelectedShape
	{
		public SelectedShape(Shape shape, Layout layout)
		{
			Shape = shape;
			Layout = layout;
		}

		public Shape Shape { get; }
		public Layout Layout { get; }
	}
}
