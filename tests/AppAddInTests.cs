/*
 * Drives the add-in through its two menu macros against the host classes and checks both the
 * geometry it draws and what it registers. Start builds a fresh document whose only shape is a
 * base line from (0, 0) to (x2, 0), loads the add-in, runs a macro and picks that line as item 0.
 * Every test therefore begins with a running command that already has its base. Values then go in
 * by parameter item ID. Results are read from the shapes added after the base, from the undo units
 * and from the rubber band, each checked for two sides rising from the base ends to one apex. A
 * reflective read of the domain's AssemblyResolve handlers shows whether the add-in subscribed and
 * unsubscribed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using Xunit;

namespace RcAddInTriangleCS.Tests
{
	// Each test loads the add-in on a stand-in document as the host does, clicks a menu macro and
	// acts as the user: picks, types, chooses, moves and clicks.
	public class AppAddInTests
	{
		private const string Triangle = "RcAddInTriangleCS";
		private const string Isosceles = "RcAddInIsoscelesTriangleCS";

		/// <summary>
		/// xUnit makes a new class instance for each test, so each test loads its own add-in with
		/// its own CommandManager.
		/// </summary>
		private readonly AppAddIn addIn = new AppAddIn();
		private Document document;
		private LineShape baseLine;

		private Command Start(string macro, double x2 = 5, double scaleX = 1)
		{
			document = new Document(scaleX);
			baseLine = new LineShape(new Point2d(0, 0), new Point2d(x2, 0));
			document.Drawing.Shapes.Add(baseLine);
			addIn.Load(document, typeof(AppAddIn).Assembly.Location);
			addIn.CommandManager.RunMacroCommand(macro);
			Command command = addIn.CommandManager.RunningCommand;
			// ID 0 takes the base shape in both commands.
			Assert.Equal(CommandState.Continue, command.PickShape(0, new SelectedShape(baseLine, document.CurrentLayout)));
			return command;
		}

		private static void AssertApex(double x, double y, Shape[] sides, double x2 = 5)
		{
			Assert.Equal(2, sides.Length);
			LineShape start = (LineShape)sides[0], end = (LineShape)sides[1];
			// The start points must match exactly: side 0 rises from the base start and side 1
			// from its end.
			Assert.Equal(new[] { 0.0, 0, x2, 0 }, new[] { start.StartPoint.X, start.StartPoint.Y, end.StartPoint.X, end.StartPoint.Y });
			foreach (LineShape side in new[] { start, end })
			{
				// Only the computed apex is compared, to 6 decimal places.
				Assert.Equal(x, side.EndPoint.X, 6);
				Assert.Equal(y, side.EndPoint.Y, 6);
			}
		}

		// The targets of the handlers on the domain's AssemblyResolve event (Mono's field).
		private static object[] ResolveHandlers()
		{
			FieldInfo field = typeof(AppDomain).GetField("AssemblyResolve", BindingFlags.NonPublic | BindingFlags.Instance);
			Delegate handlers = (Delegate)field.GetValue(AppDomain.CurrentDomain);
			return handlers == null ? new object[0] : handlers.GetInvocationList().Select(h => h.Target).ToArray();
		}

		private Shape[] Added()
		{
			// Index 0 is the base line, so the rest is what the add-in drew.
			return document.Drawing.Shapes.Skip(1).ToArray();
		}

		[Fact]
		public void LoadRegistersMacrosAndCommandsAndUnloadRemovesThem()
		{
			Start(Isosceles);
			CommandManager manager = addIn.CommandManager;
			Assert.Equal(new[] { Triangle, Isosceles }, manager.MacroCommands.Select(m => m.Name));
			Assert.All(manager.MacroCommands, m => Assert.Equal(new[] { "Triangles" }, m.MenuPath));
			Assert.Equal(new[] { "General Triangle", "Isosceles Triangle" }, manager.Commands.Select(c => c.DisplayName));
			// In the general triangle, the groups start with items 0 to 3 and group 1 also holds
			// item 4; in the isosceles triangle, group 1 holds items 1, 2 and 3 as alternatives.
			Assert.Equal(new[] { 0, 1, 2, 3 }, manager.Commands[0].ParameterGroups.Select(g => g.Items[0].ID));
			Assert.Equal(4, manager.Commands[0].ParameterGroups[1].Items[1].ID);
			Assert.Equal(new[] { 1, 2, 3 }, manager.Commands[1].ParameterGroups[1].Items.Select(i => i.ID));
			Assert.Equal(manager.Commands[1], manager.RunningCommand);
			Assert.Contains(addIn, ResolveHandlers());

			addIn.Unload();
			Assert.Empty(manager.MacroCommands);
			Assert.Empty(manager.Commands);
			Assert.DoesNotContain(addIn, ResolveHandlers());
		}

		[Fact]
		public void TriangleFromTwoLengths()
		{
			Command command = Start(Triangle);
			Assert.Equal(CommandState.Continue, command.TypeValue(1, 3));
			Assert.Equal(CommandState.Continue, command.TypeValue(2, 4));
			Assert.Equal(CommandState.Break, command.ClickPoint(3, new Point2d(1, 1)));

			// Base 5 with sides 3 and 4: (1.8, 2.4) is 3 from (0, 0) and 4 from (5, 0), so item 1
			// is measured from the base start and item 2 from its end.
			AssertApex(1.8, 2.4, Added());
			// Both drawn sides sit in one undo unit, and the command has stopped after Break.
			Assert.Equal(Added(), document.UndoManager.Units.Single());
			Assert.Null(addIn.CommandManager.RunningCommand);
		}

		[Fact]
		public void TriangleFromTwoBaseAnglesSwapsTheSecondGroup()
		{
			Command command = Start(Triangle);
			command.ChooseItem(1, 1);
			// Choosing base angles in group 1 replaces group 2's length item 2 with angle item 5;
			// choosing back restores it.
			Assert.Null(command.GetParameterItemByID(2));
			Assert.IsType<AngleParameterItem>(command.ParameterGroups[2].CurrentItem);
			Assert.Equal(5, command.ParameterGroups[2].CurrentItem.ID);
			command.ChooseItem(1, 0);
			Assert.Null(command.GetParameterItemByID(5));
			Assert.IsType<LengthParameterItem>(command.GetParameterItemByID(2));

			command.ChooseItem(1, 1);
			command.TypeValue(4, 45);
			command.TypeValue(5, 45);
			Assert.Equal(CommandState.Break, command.ClickPoint(3, new Point2d(1, 1)));
			// Base angles of 45 and 45 on base 5 put the apex over the middle at height 2.5.
			AssertApex(2.5, 2.5, Added());
		}

		[Fact]
		public void TrianglePreviewDrawsARubberBandAndAddsNothing()
		{
			Command command = Start(Triangle);
			command.TypeValue(1, 3);
			command.TypeValue(2, 4);
			command.MoveMouse(new Point2d(1, 1));

			// Moving the mouse draws the same apex the click would, in colour 3, but adds no shape
			// and leaves no undo unit.
			AssertApex(1.8, 2.4, command.RubberBand);
			Assert.All(command.RubberBand, side => Assert.Equal(3, side.ColorNumber));
			Assert.Empty(Added());
			Assert.Empty(document.UndoManager.Units);
		}

		// Base 10: a leg of 13 gives height 12; a base angle of 45 height 5; an apex angle of 120
		// a base angle of 30, height 5 tan 30. A point below puts the apex below.
		[Theory]
		[InlineData(0, 1, 13, 1, 12)]
		[InlineData(1, 2, 45, -1, -5)]
		[InlineData(2, 3, 120, 1, 2.886751)]
		public void IsoscelesTriangleFromALegOrAnAngle(int index, int id, double value, double pointY, double apexY)
		{
			Command command = Start(Isosceles, 10);
			command.ChooseItem(1, index);
			Assert.Equal(CommandState.Continue, command.TypeValue(id, value));
			// Item 4 takes the side point; at x 2 it is off-centre, yet the apex stays at x 5,
			// above or below as pointY says.
			Assert.Equal(CommandState.Break, command.ClickPoint(4, new Point2d(2, pointY)));

			AssertApex(5, apexY, Added(), 10);
			Assert.Single(document.UndoManager.Units);
			Assert.Null(addIn.CommandManager.RunningCommand);
		}

		[Fact]
		public void IsoscelesPreviewDrawsARubberBandAndAddsNothing()
		{
			Command command = Start(Isosceles, 10);
			command.TypeValue(1, 13);
			command.MoveMouse(new Point2d(8, 1));

			// Mouse x 8 does not move the apex off the middle.
			AssertApex(5, 12, command.RubberBand, 10);
			Assert.All(command.RubberBand, side => Assert.Equal(3, side.ColorNumber));
			Assert.Empty(Added());
		}

		[Fact]
		public void ZhTwCultureGivesTheZhTwNames()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			// The culture is restored in finally so later tests keep theirs; the names read
			// afterwards were set during Start.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-TW");
			try
			{
				Start(Triangle);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
			Assert.Equal("三角形", addIn.CommandManager.MacroCommands[0].MenuPath[0]);
			Assert.Equal(new[] { "一般三角形", "等腰三角形" }, addIn.CommandManager.MacroCommands.Select(m => m.DisplayName));
		}

		[Fact]
		public void TriangleRejectsBadLengthsAndAPointOnTheBaseKeepingTheRest()
		{
			Command command = Start(Triangle);
			Assert.Equal(CommandState.Exception, command.TypeValue(1, 0));
			// A rejected value leaves its item empty.
			Assert.True(command.GetParameterItemByID(1).IsEmpty);
			Assert.Equal(CommandState.Continue, command.TypeValue(1, 3));
			Assert.Equal(CommandState.Exception, command.TypeValue(2, -1));
			// 3 + 5 is not more than 8: no triangle.
			Assert.Equal(CommandState.Exception, command.TypeValue(2, 8));
			Assert.True(command.GetParameterItemByID(2).IsEmpty);
			// A point on the base's line is rejected.
			Assert.Equal(CommandState.Exception, command.ClickPoint(3, new Point2d(2, 0)));
			Assert.True(command.GetParameterItemByID(3).IsEmpty);

			Assert.Equal(CommandState.Continue, command.TypeValue(2, 4));
			Assert.Equal(CommandState.Break, command.ClickPoint(3, new Point2d(1, 1)));
			AssertApex(1.8, 2.4, Added());
		}

		[Fact]
		public void TriangleRejectsBaseAnglesOutOfRangeOrSummingPast179()
		{
			Command command = Start(Triangle);
			command.ChooseItem(1, 1);
			// A base angle of 1 or 179 is rejected on its own; 100 is accepted.
			Assert.Equal(CommandState.Exception, command.TypeValue(4, 1));
			Assert.Equal(CommandState.Exception, command.TypeValue(4, 179));
			Assert.Equal(CommandState.Continue, command.TypeValue(4, 100));
			// With 100 taken, 1 fails the range and 80 gives a sum of 180, while 45 gives 145.
			Assert.Equal(CommandState.Exception, command.TypeValue(5, 1));
			Assert.Equal(CommandState.Exception, command.TypeValue(5, 80));
			Assert.Equal(CommandState.Continue, command.TypeValue(5, 45));
			Assert.Equal(CommandState.Break, command.ClickPoint(3, new Point2d(1, 1)));
			Assert.Equal(2, Added().Length);
		}

		[Fact]
		public void IsoscelesRejectsShortLegsAnglesOutOfRangeAndAPointOnTheBase()
		{
			Command command = Start(Isosceles, 10);
			// On base 10, legs of 5 would meet on the base and are rejected; 6 gives a triangle.
			Assert.Equal(CommandState.Exception, command.TypeValue(1, 5));
			Assert.Equal(CommandState.Continue, command.TypeValue(1, 6));
			command.ChooseItem(1, 1);
			// A base angle of 90 would make the legs parallel.
			Assert.Equal(CommandState.Exception, command.TypeValue(2, 0.5));
			Assert.Equal(CommandState.Exception, command.TypeValue(2, 90));
			command.ChooseItem(1, 2);
			Assert.Equal(CommandState.Exception, command.TypeValue(3, 179));
			Assert.Equal(CommandState.Exception, command.TypeValue(3, 1));
			// An apex angle of 90 gives base angles of 45, hence height 5 and apex (5, 5).
			Assert.Equal(CommandState.Continue, command.TypeValue(3, 90));
			Assert.Equal(CommandState.Exception, command.ClickPoint(4, new Point2d(3, 0)));

			Assert.Equal(CommandState.Break, command.ClickPoint(4, new Point2d(3, 1)));
			AssertApex(5, 5, Added(), 10);
		}

		[Fact]
		public void ASecondValueStillMissingKeepsTheCommandWaiting()
		{
			Command command = Start(Triangle);
			command.TypeValue(1, 3);
			// With item 2 still empty, the point is kept and Ignore is returned; typing the
			// missing length then finishes without another click.
			Assert.Equal(CommandState.Ignore, command.ClickPoint(3, new Point2d(1, 1)));
			Assert.Empty(Added());
			Assert.Equal(CommandState.Break, command.TypeValue(2, 4));
			AssertApex(1.8, 2.4, Added());
		}

		[Fact]
		public void TypedLengthsAreDividedByTheLayoutScale()
		{
			// At scale 2, 6 and 8 become 3 and 4 in local units, giving the apex of the 3, 4, 5
			// triangle.
			Command command = Start(Triangle, 5, 2);
			command.TypeValue(1, 6);
			command.TypeValue(2, 8);
			command.ClickPoint(3, new Point2d(1, 1));
			AssertApex(1.8, 2.4, Added());
		}

		// The apex lands on the side of the base and over the half where the point lies.
		[Theory]
		[InlineData(1, -1, 1.8, -2.4)]
		[InlineData(4, 1, 3.2, 2.4)]
		[InlineData(4, -1, 3.2, -2.4)]
		public void TriangleApexFollowsTheDirectionPoint(double x, double y, double apexX, double apexY)
		{
			Command command = Start(Triangle);
			command.TypeValue(1, 3);
			command.TypeValue(2, 4);
			command.ClickPoint(3, new Point2d(x, y));
			// Over the end half, (3.2, 2.4) is 4 from the start and 3 from the end, so the 3 is
			// then measured from the base end.
			AssertApex(apexX, apexY, Added());
		}
	}
}
