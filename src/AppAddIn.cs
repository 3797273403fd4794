/*
 * Adds two drawing commands to the host CAD application that complete a triangle on an existing
 * line by adding its two other sides. The first builds them from two side lengths or two base
 * angles; the second builds an isosceles triangle from a side length, a base angle or an apex
 * angle. Startup registers menu macros and the commands with their parameter groups, and each
 * command's Begin hooks parameter-change and mouse-move handlers that its End removes again. Mouse
 * moves draw a rubber-band preview from the temporary parameters, while parameter changes validate
 * input and, once enough is known, add both sides as one undo unit. Both paths share the same
 * geometry builders, which work in the selected line's layout coordinates.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;

namespace RcAddInTriangleCS
{
	/// <summary>
	/// Lifecycle comes through the overrides at the end of the class: FinishInitialization wires
	/// and raises Startup, and OnShutdown raises Shutdown.
	/// </summary>
	[AddIn("AppAddIn", Version="1.0", Publisher="", Description="")] 
	public sealed class AppAddIn : ApplicationEntryPoint
	{
		/// <summary>
		/// Each command name is used for registration, for execution from its macro and for removal
		/// at shutdown, so the text must stay identical across those uses.
		/// </summary>
		private string IsoscelesTriangleCommandName = "RootPro.AddIn.IsoscelesTriangleCommand";
		private string TriangleCommandName = "RootPro.AddIn.TriangleCommand";

		/// <summary>
		/// Raised from FinishInitialization and OnShutdown; InternalStartup subscribes the handlers
		/// that do the actual registration and removal.
		/// </summary>
		public event System.EventHandler Startup;
		public event System.EventHandler Shutdown;
	
		/// <summary>
		/// The parameter IDs chosen here are the keys every handler below passes to
		/// GetParameterItemByID, so renumbering one means changing the matching reads in the
		/// handlers.
		/// </summary>
		private void AppAddIn_Startup(System.Object sender, System.EventArgs e)
		{
			// Hooked before the first Properties.Resources access below, so any satellite resource
			// assembly those lookups need can already be found through ResolveAssembly.
			AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
			string[] menuName = new string[] {Properties.Resources.MenuName};
						
			// 註冊巨集
			CommandManager.AddMacroCommand("RcAddInTriangleCS", menuName, Properties.Resources.CommandName1, MacroCommandTriangle);
			// Both macros share the one-element menu path, and each macro only forwards to
			// ExecuteCommand with the matching command name.
			CommandManager.AddMacroCommand("RcAddInIsoscelesTriangleCS", menuName, Properties.Resources.CommandName2, MacroCommandIsoscelesTriangle);
		
			// 指令一	
			Command command = CommandManager.AddCommand(this.TriangleCommandName, Properties.Resources.CommandName1);
					
			// Command one's layout is group 0 with the base line (ID 0), group 1 with side length
			// ID 1 or base angle ID 4 as alternatives, group 2 with side length ID 2 (swapped for
			// angle ID 5 in angle mode), and group 3 with the direction point ID 3.
			command.ParameterGroups.Add(ParameterItemType.ShapeParameter, 0, Properties.Resources.ShapeParameterName);		
			ShapeParameterItem shapeParameterItem = (ShapeParameterItem)command.GetParameterItemByID(0);
			// Limiting selection to lines is what makes the unchecked LineShape casts in the
			// handlers hold.
			shapeParameterItem.ShapeTypeFilter = ShapeTypeFilters.Line;
			shapeParameterItem.Description = Properties.Resources.ShapeParameterDescription;
								
			CommandParameterGroup lengthParameterGroup = command.ParameterGroups.Add(ParameterItemType.Length, 1, Properties.Resources.Length1ParameterName);
			LengthParameterItem lengthParameterItem = (LengthParameterItem)command.GetParameterItemByID(1);
			lengthParameterItem.Description = Properties.Resources.LengthParameterDescription;

			// Adding to lengthParameterGroup.Items rather than ParameterGroups puts the angle in
			// the same group as length ID 1, so that group's CurrentIndex (0 for length, 1 for
			// angle) selects the input mode the handlers read.
			lengthParameterGroup.Items.Add(ParameterItemType.Angle, 4, Properties.Resources.BaseAngleParameter1Name);
			AngleParameterItem angleParameter1Item = (AngleParameterItem)command.GetParameterItemByID(4);
			angleParameter1Item.Description = Properties.Resources.BaseAngleParameter1Description;
			
			// This third group is replaced in place by command_ParameterGroupCurrentIndexChanged1
			// whenever group 1 switches mode.
			command.ParameterGroups.Add(ParameterItemType.Length, 2, Properties.Resources.Length2ParameterName);
			lengthParameterItem = (LengthParameterItem)command.GetParameterItemByID(2);
			lengthParameterItem.Description = Properties.Resources.LengthParameterDescription;
						
			command.ParameterGroups.Add(ParameterItemType.Point, 3, Properties.Resources.DirectionPointParameterName);
			PointParameterItem pointLocationParameter = (PointParameterItem)command.GetParameterItemByID(3);
			pointLocationParameter.Description = Properties.Resources.DirectionPointParameterDescription;

			// 指令二	
			Command command2 = CommandManager.AddCommand(this.IsoscelesTriangleCommandName, Properties.Resources.CommandName2);

			// Command two has shape ID 0, then group 1 offering side length ID 1, base angle ID 2
			// or apex angle ID 3 as alternatives (CurrentIndex 0, 1, 2), then the direction point
			// ID 4.
			command2.ParameterGroups.Add(ParameterItemType.ShapeParameter, 0, Properties.Resources.ShapeParameterName);
			shapeParameterItem = (ShapeParameterItem)command2.GetParameterItemByID(0);
			shapeParameterItem.ShapeTypeFilter = ShapeTypeFilters.Line;
			shapeParameterItem.Description = Properties.Resources.ShapeParameterDescription;

			CommandParameterGroup parameterGroup2Sides = command2.ParameterGroups.Add(ParameterItemType.Length, 1, Properties.Resources.Length2SidesParameterName);
			LengthParameterItem length2SidesParameterItem = (LengthParameterItem)command2.GetParameterItemByID(1);
			length2SidesParameterItem.Description = Properties.Resources.Length2SidesParameterDescription;
			// Only the isosceles command's items get CurrentDocument save mode; command one's
			// items leave ValueSaveMode unset here.
			length2SidesParameterItem.ValueSaveMode = ParameterValueSaveMode.CurrentDocument;
			
			parameterGroup2Sides.Items.Add(ParameterItemType.Angle, 2, Properties.Resources.BaseAngleParameterName);
			AngleParameterItem baseAngleParameter = (AngleParameterItem)command2.GetParameterItemByID(2);
			baseAngleParameter.Description = Properties.Resources.BaseAngleParameterDescription;
			baseAngleParameter.ValueSaveMode = ParameterValueSaveMode.CurrentDocument;
			
			parameterGroup2Sides.Items.Add(ParameterItemType.Angle, 3, Properties.Resources.ApexAngleParameterName);
			AngleParameterItem apexAngleParameter = (AngleParameterItem)command2.GetParameterItemByID(3);
			apexAngleParameter.Description = Properties.Resources.ApexAngleParameterDescription;
			apexAngleParameter.ValueSaveMode = ParameterValueSaveMode.CurrentDocument;
						
			command2.ParameterGroups.Add(ParameterItemType.Point, 4, Properties.Resources.DirectionPointParameterName);
			pointLocationParameter = (PointParameterItem)command2.GetParameterItemByID(4);
			pointLocationParameter.Description = Properties.Resources.DirectionPointParameterDescription;
			
			// Parameter and mouse handlers are attached per run in Begin and removed in End rather
			// than once here.
			command.Begin += command_Begin1;
			command.End += command_End1;

			command2.Begin += command_Begin2;
			command2.End += command_End2;
		}
	
		private void AppAddIn_Shutdown(System.Object sender, System.EventArgs e)
		{
			// Macros, commands and the resolve handler registered at startup are removed here so a
			// reload does not find them already present.
			CommandManager.RemoveMacroCommand(MacroCommandIsoscelesTriangle);
			CommandManager.RemoveMacroCommand(MacroCommandTriangle);
		
			CommandManager.RemoveCommand(this.IsoscelesTriangleCommandName);
			CommandManager.RemoveCommand(this.TriangleCommandName);
			// Removed last, mirroring startup, where it was added first.
			AppDomain.CurrentDomain.AssemblyResolve -= ResolveAssembly;
		}
	
		/// <summary>
		/// Must run before Startup is raised in FinishInitialization, otherwise AppAddIn_Startup
		/// would not be subscribed when the event fires.
		/// </summary>
		private void InternalStartup()
		{
			this.Startup += AppAddIn_Startup;
			this.Shutdown += AppAddIn_Shutdown;
		}
		
		private void MacroCommandTriangle()
		{
			CommandManager.ExecuteCommand(this.TriangleCommandName);
		}
		
		private void MacroCommandIsoscelesTriangle()
		{
			CommandManager.ExecuteCommand(this.IsoscelesTriangleCommandName);
		}
		
		/// <summary>
		/// command_End1 removes exactly these three handlers, so a later run of the command does
		/// not receive each event twice.
		/// </summary>
		private void command_Begin1(object sender, CommandBeginEventArgs e)
		{
			Command command = (Command)sender;

			command.ParameterGroupCurrentIndexChanged += command_ParameterGroupCurrentIndexChanged1;
			command.ParameterChanged += command_ParameterChanged1;
			command.MouseMove += command_MouseMove1;
		}
		
		private void command_End1(object sender, System.EventArgs e)
		{
			Command command = (Command)sender;

			command.ParameterGroupCurrentIndexChanged -= command_ParameterGroupCurrentIndexChanged1;
			command.ParameterChanged -= command_ParameterChanged1;
			command.MouseMove -= command_MouseMove1;
		}
		
		/// <summary>
		/// No group-index handler is needed here because nothing in this class alters command two's
		/// groups after startup.
		/// </summary>
		private void command_Begin2(object sender, CommandBeginEventArgs e)
		{
			Command command = (Command)sender;

			command.ParameterChanged += command_ParameterChanged2;
			command.MouseMove += command_MouseMove2;
		}
		
		private void command_End2(object sender, System.EventArgs e)
		{
			Command command = (Command)sender;

			command.ParameterChanged -= command_ParameterChanged2;
			command.MouseMove -= command_MouseMove2;
		}
				
		// 一般三角形
		
		private void command_ParameterGroupCurrentIndexChanged1(object sender, CommandParameterGroupCurrentIndexChangedEventArgs e)
		{
			Command command = (Command)sender;
			CommandParameterGroup parameterGroup = e.ParameterGroup;
			
			// Only switches inside group 1 (length versus angle) matter; index changes in other
			// groups are ignored.
			if (command.ParameterGroups.IndexOf(parameterGroup) != 1)
				return; 

			// Moving to the angle item replaces the second-length group with angle ID 5, so the
			// third input becomes the second base angle; moving back restores length ID 2. Any
			// other index pair leaves the groups as they are.
			if (e.OldIndex == 0 && e.NewIndex == 1)
			{
				// Removing before inserting at index 2 keeps the group count unchanged and leaves
				// the point group at index 3.
				command.ParameterGroups.RemoveAt(2);
				command.ParameterGroups.Insert(2, ParameterItemType.Angle, 5, Properties.Resources.BaseAngleParameter2Name);
				AngleParameterItem angleParameter2Item = (AngleParameterItem)command.GetParameterItemByID(5);
				angleParameter2Item.Description = Properties.Resources.BaseAngleParameter2Description;
			}
			else if (e.OldIndex == 1 && e.NewIndex == 0)
			{
				command.ParameterGroups.RemoveAt(2);
				command.ParameterGroups.Insert(2, ParameterItemType.Length, 2, Properties.Resources.Length2ParameterName);
				LengthParameterItem lengthParameterItem = (LengthParameterItem)command.GetParameterItemByID(2);
				lengthParameterItem.Description = Properties.Resources.LengthParameterDescription;
			}
		}

		/// <summary>
		/// Collects the inputs for the current mode and rejects invalid values by setting
		/// CommandState.Exception. Ignore is set when a needed value is still missing, and when
		/// both sides can be built they are added and Break is set.
		/// </summary>
		private void command_ParameterChanged1(object sender, CommandParameterChangedEventArgs e)
		{
			Document doc = this.ActiveDocument;
			Command command = (Command)sender;
			int id = e.ParameterID;

			double length1 = 0, length2 = 0;
			double angle1 = 0, angle2 = 0;
			LineShape shape = null;

			// CurrentIndex 0 of group 1 means length mode (IDs 1 and 2), otherwise angle mode (IDs
			// 4 and 5); values of the inactive mode stay 0.
			if (command.ParameterGroups[1].CurrentIndex == 0)
			{
				LengthParameterItem lengthParameter1 = (LengthParameterItem)command.GetParameterItemByID(1);
				if (lengthParameter1 != null && !lengthParameter1.IsEmpty)
					length1 = lengthParameter1.Length;

				LengthParameterItem lengthParameter2 = (LengthParameterItem)command.GetParameterItemByID(2);
				if (lengthParameter2 != null && !lengthParameter2.IsEmpty)
					length2 = lengthParameter2.Length;
			}
			else
			{
				AngleParameterItem angleParameter1 = (AngleParameterItem)command.GetParameterItemByID(4);
				if(angleParameter1 != null && !angleParameter1.IsEmpty)
					angle1 = angleParameter1.Angle;

				AngleParameterItem angleParameter2 = (AngleParameterItem)command.GetParameterItemByID(5);
				if(angleParameter2 != null && !angleParameter2.IsEmpty)
					angle2 = angleParameter2.Angle;
			}

			ShapeParameterItem shapeParameter = (ShapeParameterItem)command.GetParameterItemByID(0);
			if (shapeParameter != null && !shapeParameter.IsEmpty)
			{
				SelectedShape ss = shapeParameter.Shape;
			
				shape = (LineShape)ss.Shape;

				// Entered lengths are divided by the line's layout ScaleX so they are in the same
				// units as shape.Length, e.g. 10 entered with ScaleX 2 becomes 5; without a
				// selected line they stay unscaled.
				length1 /= shapeParameter.Shape.Layout.ScaleX;
				length2 /= shapeParameter.Shape.Layout.ScaleX;
			}
			
			// Each check applies only to the parameter just changed, so an earlier value is not
			// rejected again when another item changes.
			if (id == 1 && length1 <= 0)
			{
				e.CommandState = CommandState.Exception;
				return;
			}
			
			if (id == 2 && length2 <= 0)
			{
				e.CommandState = CommandState.Exception;
				return;
			}
			
			// Each base angle must lie strictly between 1 and 179 degrees, and for IDs 4 and 5
			// their sum may not exceed 179, leaving at least 1 degree at the apex; 100 and 80 sum
			// to 180 and are rejected.
			if (id == 4)
			{
				if (angle1 <= 1 || angle1 >= 179)
				{
					e.CommandState = CommandState.Exception;
					return;
				}
			}
			
			if (id == 5)
			{
				if (angle2 <= 1 || angle2 >= 179)
				{
					e.CommandState = CommandState.Exception;
					return;
				}
			}
			
			if (id == 4 || id == 5)
			{
				if (angle1 + angle2 > 179)
				{
					e.CommandState = CommandState.Exception;
					return;
				}
			}

			// This is the triangle inequality on the base and both sides, checked only when all
			// three are known: sorted 3, 4, 8 fails because 8 >= 3 + 4, while 3, 4, 5 passes.
			if (shape != null && length1 != 0 && length2 != 0)
			{
				if (id == 0 || id == 1 || id == 2)
				{
					List<double> list = new List<double>();
					list.Add(shape.Length);
					list.Add(length1);
					list.Add(length2);
					list.Sort();
								
					if (list[2] >= (list[0] + list[1]))
					{
						e.CommandState = CommandState.Exception;
						return;
					}
				}
			}
			// Without a base line or a direction point nothing can be built yet, so the method
			// returns and leaves the state unchanged.
			if (shape == null)
				return;

			PointParameterItem pointParameter = (PointParameterItem)command.GetParameterItemByID(3);
			if (pointParameter == null || pointParameter.IsEmpty)
				return;

			Point2d point = pointParameter.Point;

			// The point arrives in the current layout's local coordinates and is taken through
			// world coordinates into the line's own layout, so it can be compared with the line's
			// geometry.
			point = this.ActiveDocument.CurrentLayout.TransformPointLocalToWorld(point);
			point = shapeParameter.Shape.Layout.TransformPointWorldToLocal(point);

			// A point on the line gives no side to build toward; this is only reported when the
			// line or the point itself changed.
			if (id == 0 || id == 3)
			{
				if (shape.GetPointSide(point) == PointSide.On)
				{
					e.CommandState = CommandState.Exception;
					return;
				}
			}

			LineShape[] sides;
			if (command.ParameterGroups[1].CurrentIndex == 0)
			{
				// A missing value in the active mode is marked Ignore instead of Exception,
				// keeping incomplete input apart from invalid input.
				if (length1 == 0 || length2 == 0)
				{
					e.CommandState = CommandState.Ignore;
					return;
				}
				sides = CreateTriangleSides(shape, length1, length2, point);
			}
			else
			{
				if (angle1 == 0 || angle2 == 0)
				{
					e.CommandState = CommandState.Ignore;
					return;
				}
				sides = CreateTriangleSidesByAngle(shape, angle1, angle2, point);
			}

			// An empty array from the builders means the geometry failed and nothing is added;
			// otherwise both sides go into the line's drawing inside one undo unit before Break is
			// set.
			if (sides.Length == 2)
			{
				doc.UndoManager.BeginUndoUnit();
				shape.Drawing.Shapes.Add(sides[0]);
				shape.Drawing.Shapes.Add(sides[1]);
				doc.UndoManager.EndUndoUnit();
				e.CommandState = CommandState.Break;
			}
		}
		
		/// <summary>
		/// This is the preview counterpart of command_ParameterChanged1: it reads the temporary
		/// items with the same IDs and applies only minimal checks. It relies on the builders
		/// returning an empty array for invalid geometry, in which case nothing is drawn.
		/// </summary>
		private void command_MouseMove1(object sender, CommandMouseMoveEventArgs e)
		{
			double length1 = 0, length2 = 0;
			double angle1 = 0, angle2 = 0;
			
			Command command = (Command)sender;
			
			ShapeParameterItem shapeParameter = (ShapeParameterItem)command.GetTemporaryParameterItemByID(0);
			if (shapeParameter == null || shapeParameter.IsEmpty)
				return;

			SelectedShape ss = shapeParameter.Shape;
			LineShape shape = (LineShape)ss.Shape;

			PointParameterItem pointParameter = (PointParameterItem)command.GetTemporaryParameterItemByID(3);
			if (pointParameter == null || pointParameter.IsEmpty)
				return;

			Point2d point = pointParameter.Point;

			point = this.ActiveDocument.CurrentLayout.TransformPointLocalToWorld(point);
			point = ss.Layout.TransformPointWorldToLocal(point);

			LineShape[] sides = null;

			if (command.ParameterGroups[1].CurrentIndex == 0)
			{
				LengthParameterItem lengthParameter = (LengthParameterItem)command.GetTemporaryParameterItemByID(1);
				if (lengthParameter != null && !lengthParameter.IsEmpty)
				{
					length1 = lengthParameter.Length;
					length1 /= shapeParameter.Shape.Layout.ScaleX;
				}

				lengthParameter = (LengthParameterItem)command.GetTemporaryParameterItemByID(2);
				if (lengthParameter != null && !lengthParameter.IsEmpty)
				{
					length2 = lengthParameter.Length;
					length2 /= shapeParameter.Shape.Layout.ScaleX;
				}

				if (length1 <= 0 || length2 <= 0)
					return;

				sides = CreateTriangleSides(shape, length1, length2, point);
			}
			else
			{
				AngleParameterItem angleParameter = (AngleParameterItem)command.GetTemporaryParameterItemByID(4);
				if (angleParameter != null && !angleParameter.IsEmpty)
				{
					angle1 = angleParameter.Angle;
				}

				angleParameter = (AngleParameterItem)command.GetTemporaryParameterItemByID(5);
				if (angleParameter != null && !angleParameter.IsEmpty)
				{
					angle2 = angleParameter.Angle;
				}

				// Only zero or negative angles stop here; angles below 1, or a sum above 179, are
				// filtered inside CreateTriangleSidesByAngle.
				if (angle1 <= 0 || angle2 <= 0)
					return;

				sides = CreateTriangleSidesByAngle(shape, angle1, angle2, point);
			}

			try
			{
				if (sides != null && sides.Length == 2)
				{
					// The color number applies only to these clones, which are drawn as a rubber
					// band and never added to the drawing.
					sides[0].ColorNumber = 3;
					sides[1].ColorNumber = 3;

					// This reverses the point transform: sides built in the line's layout go to
					// world coordinates and then into the current layout, where the rubber band is
					// drawn.
					Shape[] shapesWorld = shapeParameter.Shape.Layout.TransformShapesLocalToWorld(sides);
					Shape[] shapesLocal = this.ActiveDocument.CurrentLayout.TransformShapesWorldToLocal(shapesWorld);

					command.DrawShapeRubberBand(shapesLocal);
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Converts three side lengths to the two base angles with the law of cosines and passes
		/// them to CreateTriangleSidesByAngle. With base 4, length1 3 and length2 5, angle1 =
		/// acos((9+16-25)/24) = 90 degrees and angle2 = acos((25+16-9)/40) ≈ 36.87 degrees.
		/// </summary>
		private LineShape[] CreateTriangleSides(LineShape shape, double length1, double length2, Point2d point)
		{
			System.Collections.ArrayList arrayListSides = new System.Collections.ArrayList();

			double length = shape.Length;
			List<double> list = new List<double>();
			list.Add(length);
			list.Add(length1);
			list.Add(length2);
			list.Sort();
						
			// Repeating the triangle inequality here keeps the Acos arguments within [-1, 1]; an
			// invalid set would otherwise produce NaN angles.
			if (list[2] >= (list[0] + list[1]))
				return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
							
			PointSide ps = shape.GetPointSide(point);
			if (ps == PointSide.On)
				return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
			
			// angle1 lies between the base and side length1 (opposite length2), and angle2 between
			// the base and side length2.
			double angle1 = System.Math.Acos((System.Math.Pow(length1, 2) + System.Math.Pow(length, 2) - System.Math.Pow(length2, 2)) / (2 * length1 * length));
			double angle2 = System.Math.Acos((System.Math.Pow(length2, 2) + System.Math.Pow(length, 2) - System.Math.Pow(length1, 2)) / (2 * length2 * length));

			angle1 = Geometry.RadianToDegree(angle1);
			angle2 = Geometry.RadianToDegree(angle2);
						
			return CreateTriangleSidesByAngle(shape, angle1, angle2, point);
		}
		
		/// <summary>
		/// Builds the apex as the intersection of two infinite lines, one from the line's start
		/// point at angle1 and one from its end point at angle2, then returns two clones of the
		/// base joined to it. The result is empty when an angle is below 1, the sum exceeds 179,
		/// the point lies on the line, or the lines do not meet in exactly one point.
		/// </summary>
		private LineShape[] CreateTriangleSidesByAngle(LineShape shape, double angle1, double angle2, Point2d point)
		{
			System.Collections.ArrayList arrayListSides = new System.Collections.ArrayList();

			if (angle1 < 1 || angle2 < 1 || (angle1 + angle2) < 1 || (angle1 + angle2) > 179)
				return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
			
			double length = shape.Length;

			PointSide ps = shape.GetPointSide(point);
			if (ps == PointSide.On)
				return (LineShape[])arrayListSides.ToArray(typeof(LineShape));

			// 求出 shape 的角度
			double angle = Geometry.GetAngle(shape.StartPoint, shape.EndPoint);

			// This is the perpendicular bisector of the base; the side of it the point lies on
			// helps decide below which end gets which angle.
			InfiniteLineShape middle = ShapeFactory.CreateInfiniteLine(Geometry.GetMiddlePoint(shape.StartPoint, shape.EndPoint), Geometry.WrapAngleTo360(angle + 90));
			PointSide ps2 = middle.GetPointSide(point);

			// For a point on the right side the angles are negated, so both construction lines
			// turn to that side of the base.
			if (ps == PointSide.Right)
			{
				angle1 = Geometry.WrapAngleTo360(-angle1);
				angle2 = Geometry.WrapAngleTo360(-angle2);
			}

			// The swap depends on three facts: the base side, the bisector side, and which angle
			// is smaller. Negating for the right side flips the angle comparison and the outer XOR
			// with the base side cancels that flip, so on either side only the bisector side and
			// the original angle order decide.
			if ((ps == PointSide.Right) ^ ((ps2 == PointSide.Right) ^ (angle1 < angle2)))
			{
				double tempAngle = angle1;
				angle1 = angle2;
				angle2 = tempAngle;
			}

			// From the start point the side leaves at the base direction plus angle1, and from the
			// end point at the base direction plus 180 minus angle2; a base at 0 with angles 90
			// and 45 gives lines at 90 and 135.
			InfiniteLineShape inlStart = ShapeFactory.CreateInfiniteLine(shape.StartPoint, Geometry.WrapAngleTo360(angle + angle1));
			InfiniteLineShape inlEnd = ShapeFactory.CreateInfiniteLine(shape.EndPoint, Geometry.WrapAngleTo360(180 - angle2 + angle));

			IntersectionPoint[] ips = inlStart.GetIntersectionPoint(inlEnd);
			if (ips.Length == 1)
			{
				Point2d point1 = ips[0].PointOnShape1.Point;

				// Clones keep the base line's other properties, and each gets the apex through
				// SetPoint, paired with the start point for l1 and the end point for l2.
				LineShape l1 = (LineShape)shape.Clone();
				l1.SetPoint(shape.StartPoint, point1);
				arrayListSides.Add(l1);

				LineShape l2 = (LineShape)shape.Clone();
				l2.SetPoint(shape.EndPoint, point1);
				arrayListSides.Add(l2);
			}

			return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
		}
		
		// 等腰三角形

		private void command_ParameterChanged2(object sender, CommandParameterChangedEventArgs e)
		{
			Document doc = this.ActiveDocument;
			Command command = (Command)sender;
			int id = e.ParameterID;

			double length = 0, angle = 0;

			// Each angle is read only while it is the group's current item, so a value left in the
			// inactive alternative is not used.
			AngleParameterItem angleParameter = (AngleParameterItem)command.GetParameterItemByID(2);
			if (!angleParameter.IsEmpty && angleParameter.Group.CurrentItem.ID == 2)
			{
				angle = angleParameter.Angle;
			}
			AngleParameterItem angleParameter2 = (AngleParameterItem)command.GetParameterItemByID(3);
			if (!angleParameter2.IsEmpty && angleParameter2.Group.CurrentItem.ID == 3)
			{
				// An apex angle becomes the equal base angle: apex 100 gives (180 - 100) / 2 = 40,
				// and apex 60 gives 60.
				angle = (180 - angleParameter2.Angle) / 2;
			}

			if (id == 2 || id == 3)
			{
				// Base angles must lie between 1 and 89 degrees, which for an apex angle means 2
				// to 178.
				if (angle < 1 || angle > 89)
				{
					e.CommandState = CommandState.Exception;
					return;
				}
			}

			ShapeParameterItem shapeParameter = (ShapeParameterItem)command.GetParameterItemByID(0);
			if (shapeParameter.IsEmpty)
				return;

			SelectedShape ss = shapeParameter.Shape;
			LineShape shape = (LineShape)ss.Shape;
			
			LengthParameterItem lengthParameter = (LengthParameterItem)command.GetParameterItemByID(1);
			if (!lengthParameter.IsEmpty && lengthParameter.Group.CurrentItem.Equals(lengthParameter))
			{
				length = lengthParameter.Length;
				length /= shapeParameter.Shape.Layout.ScaleX;
				
				double l = shape.Length;
				// The two equal sides must together be longer than the base: base 10 with side 5
				// is rejected since 10 >= 5 * 2, while side 6 passes.
				if (l >= length * 2)
				{
					e.CommandState = CommandState.Exception;
					return;
				}
			}
			
			PointParameterItem pointParameter = (PointParameterItem)command.GetParameterItemByID(4);
			if (pointParameter.IsEmpty)
				return;

			Point2d point = pointParameter.Point;

			point = this.ActiveDocument.CurrentLayout.TransformPointLocalToWorld(point);
			point = shapeParameter.Shape.Layout.TransformPointWorldToLocal(point);

			if (shape.GetPointSide(point) == PointSide.On)
			{
				e.CommandState = CommandState.Exception;
				return;
			}
			
			// When neither a length nor an angle is active yet, the state is marked Ignore instead
			// of Exception.
			if (length == 0 && angle == 0)
			{
				e.CommandState = CommandState.Ignore;
				return;
			}

			LineShape[] sides = Create2Sides(shape, length, angle, point);
			if (sides.Length == 2)
			{
				doc.UndoManager.BeginUndoUnit();
				shape.Drawing.Shapes.Add(sides[0]);
				shape.Drawing.Shapes.Add(sides[1]);
				doc.UndoManager.EndUndoUnit();
				e.CommandState = CommandState.Break;
			}
		}
		
		/// <summary>
		/// Previews the isosceles command by picking its value from group 1's CurrentIndex (0
		/// length, 1 base angle, 2 apex angle). Invalid geometry is left to Create2Sides, which
		/// then returns no sides, so nothing is drawn.
		/// </summary>
		private void command_MouseMove2(object sender, CommandMouseMoveEventArgs e)
		{
			double length = 0, angle = 0;
			Command command = (Command)sender;
			
			ShapeParameterItem shapeParameter = (ShapeParameterItem)command.GetTemporaryParameterItemByID(0);
			if (shapeParameter == null || shapeParameter.IsEmpty)
				return;

			SelectedShape ss = shapeParameter.Shape;
			LineShape shape = (LineShape)ss.Shape;

			if (command.ParameterGroups[1].CurrentIndex == 0)
			{
				LengthParameterItem lengthParameter = (LengthParameterItem)command.GetTemporaryParameterItemByID(1);
				if (lengthParameter != null && !lengthParameter.IsEmpty)
				{
					length = lengthParameter.Length;
					length /= shapeParameter.Shape.Layout.ScaleX;
				}
			}
			else if (command.ParameterGroups[1].CurrentIndex == 1)
			{
				AngleParameterItem angleParameter = (AngleParameterItem)command.GetTemporaryParameterItemByID(2);
				if (angleParameter != null && !angleParameter.IsEmpty && angleParameter.Group.CurrentItem.ID == 2)
				{
					angle = angleParameter.Angle;
				}
			}
			else if (command.ParameterGroups[1].CurrentIndex == 2)
			{
				AngleParameterItem angleParameter = (AngleParameterItem)command.GetTemporaryParameterItemByID(3);
				if (angleParameter != null && !angleParameter.IsEmpty && angleParameter.Group.CurrentItem.ID == 3)
				{
					angle = (180 - angleParameter.Angle) / 2;
				}
			}
			
			PointParameterItem pointParameter = (PointParameterItem)command.GetTemporaryParameterItemByID(4);
			if (pointParameter == null || pointParameter.IsEmpty)
				return;

			Point2d point = pointParameter.Point;

			point = this.ActiveDocument.CurrentLayout.TransformPointLocalToWorld(point);

			point = ss.Layout.TransformPointWorldToLocal(point);
			LineShape[] sides = Create2Sides(shape, length, angle, point);

			try
			{
				if (sides.Length == 2)
				{
					sides[0].ColorNumber = 3;
					sides[1].ColorNumber = 3;

					Shape[] shapesWorld = shapeParameter.Shape.Layout.TransformShapesLocalToWorld(sides);
					Shape[] shapesLocal = this.ActiveDocument.CurrentLayout.TransformShapesWorldToLocal(shapesWorld);

					command.DrawShapeRubberBand(shapesLocal);
				}
			}
			catch
			{
				throw;
			}
		}
		
		/// <summary>
		/// Places the apex on the perpendicular bisector at height sqrt(length² - (base/2)²) on the
		/// point's side. A length of 0 means an angle was given, so length is derived from it: base
		/// 6 at 60 degrees gives 3 / cos 60 = 6, and base 6 with length 5 gives height 4.
		/// </summary>
		private LineShape[] Create2Sides(LineShape shape, double length, double angle, Point2d point)
		{
			System.Collections.ArrayList arrayListSides = new System.Collections.ArrayList();

			double dLength = shape.Length;
			if (length == 0)
			{
				if (angle < 1 || angle > 89)
					return (LineShape[])arrayListSides.ToArray(typeof(LineShape));

				length = (dLength / 2) / System.Math.Cos(Geometry.DegreeToRadian(angle));
			}
			
			// A derived length always exceeds half the base, so this check matters for a given
			// length; it also keeps the Sqrt argument positive.
			if (dLength >= length * 2)
				return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
							
			PointSide ps = shape.GetPointSide(point);
			if (ps == PointSide.On)
				return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
			
			// 求出 shape 的角度
			double dAngle = Geometry.GetAngle(shape.StartPoint, shape.EndPoint);

			// Turning the reference direction by 180 for a right-side point makes the +Y offset
			// below land on the other side of the base after rotating back.
			if (ps == PointSide.Right)
			{
				dAngle = Geometry.WrapAngleTo360(dAngle + 180);
			}

			double height = System.Math.Sqrt(System.Math.Pow(length, 2) - System.Math.Pow(dLength / 2, 2));
			
			// The end point is rotated about the start by minus the direction so the base lies
			// along X; the midpoint raised by height in Y is the apex in that frame, and rotating
			// back places it in the line's coordinates.
			Point2d middlePoint = Geometry.GetMiddlePoint(shape.StartPoint, Geometry.RotatePoint(shape.EndPoint, shape.StartPoint, Geometry.WrapAngleTo360(-dAngle)));
			Point2d point1 = middlePoint;
			point1.Y += height;
			point1 = Geometry.RotatePoint(point1, shape.StartPoint, Geometry.WrapAngleTo360(dAngle));

			LineShape l1 = (LineShape)shape.Clone();
			l1.SetPoint(shape.StartPoint, point1);
			arrayListSides.Add(l1);

			LineShape l2 = (LineShape)shape.Clone();
			l2.SetPoint(shape.EndPoint, point1);
			arrayListSides.Add(l2);

			return (LineShape[])arrayListSides.ToArray(typeof(LineShape));
		}
 
 		/// <summary>
 		/// Returns an already loaded assembly whose name matches the reference, if any. Otherwise
 		/// it loads only satellite resource assemblies for the current UI culture from a
 		/// culture-named folder beside the add-in, so culture fr and Name.resources give the fr
 		/// subfolder's Name.resources.dll. Any other request, a missing file or a failed load
 		/// yields null.
 		/// </summary>
 		private System.Reflection.Assembly ResolveAssembly(object sender, ResolveEventArgs args)
		{
			var resolveName = new System.Reflection.AssemblyName(args.Name);
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (System.Reflection.AssemblyName.ReferenceMatchesDefinition(resolveName, asm.GetName()))
					return asm;
			}
			
			if (resolveName.Name.EndsWith(".resources")
			    && resolveName.CultureName.Equals(System.Threading.Thread.CurrentThread.CurrentUICulture.Name, StringComparison.OrdinalIgnoreCase))
			{
				string path = System.IO.Path.GetDirectoryName(AddInFullPath);
				path = System.IO.Path.Combine(path, resolveName.CultureName);
				path = System.IO.Path.Combine(path, resolveName.Name + ".dll");
				if (System.IO.File.Exists(path))
				{
					try {
						return System.Reflection.Assembly.LoadFrom(path);
					} catch {
					}
				}
			}
			
			return null;
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		private void OnStartup()
		{
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void FinishInitialization()
		{
			// The base initialization completes before the add-in registers its commands through
			// the Startup event.
			base.FinishInitialization();
			this.OnStartup();
			this.InternalStartup();
			if (this.Startup != null)
				this.Startup(this, System.EventArgs.Empty);
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		protected override void OnShutdown()
		{
			// Shutdown handlers, which unregister the commands, run before the base shutdown.
			if (this.Shutdown != null)
				this.Shutdown(this, System.EventArgs.Empty);
			base.OnShutdown();
		}

		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[System.Diagnostics.DebuggerNonUserCode]
		protected override string PrimaryCookie
		{
			get
			{
				// Returns the same name given in the AddIn attribute on the class.
				return "AppAddIn";
			}
		}
	}
}
