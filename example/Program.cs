// The start: a short console program that plays the host's part on the stand-in in stubs/. It
// loads the add-in from the path given, reads the user's acts from standard input, one a line,
// and prints what the host shows after each.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;

namespace RcAddInTriangleCS.Example
{
	internal static class Program
	{
		/// <summary>
		/// Returns 2 unless given exactly one argument, else 0 when input ends; the macros print
		/// after Load and again after Unload.
		/// </summary>
		private static int Main(string[] args)
		{
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: Example PATH/RcAddInTriangleCS.dll < session.txt");
				return 2;
			}
			// UTF-8 without a byte order mark, so non-Latin names print and the output starts with
			// no extra bytes.
			Console.OutputEncoding = new System.Text.UTF8Encoding(false);
			string path = System.IO.Path.GetFullPath(args[0]);
			// First throws if no type carries AddInAttribute itself, and this line is outside the
			// loop's try, so the program stops.
			Type type = Assembly.LoadFrom(path).GetTypes().First(t => t.IsDefined(typeof(System.AddIn.AddInAttribute), false));
			ApplicationEntryPoint addIn = (ApplicationEntryPoint)Activator.CreateInstance(type);
			// Layout scale 1, so local and world coordinates coincide.
			Document document = new Document(1);
			addIn.Load(document, path);
			PrintMacros(addIn.CommandManager);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				// A null separator splits on any whitespace, and dropping empty entries makes a
				// blank line give no words.
				string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length == 0 || words[0].StartsWith("#"))
					continue;
				Console.WriteLine("> " + string.Join(" ", words));
				try
				{
					Act(addIn.CommandManager, document, words);
				}
				catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidOperationException || ex is IndexOutOfRangeException)
				{
					Console.WriteLine("  can't read that: " + ex.Message);
				}
			}

			addIn.Unload();
			PrintMacros(addIn.CommandManager);
			return 0;
		}

		/// <summary>
		/// Acts: line X1 Y1 X2 Y2, menu NAME, pick ID SHAPE, value ID NUMBER, point ID X Y, item
		/// GROUP ITEM, move X Y.
		/// </summary>
		private static void Act(CommandManager manager, Document document, string[] words)
		{
			switch (words[0])
			{
				case "line":
					document.Drawing.Shapes.Add(new LineShape(Point(words, 1), Point(words, 3)));
					Console.WriteLine("  line " + (document.Drawing.Shapes.Count - 1));
					return;
				case "menu":
					manager.RunMacroCommand(words[1]);
					Console.WriteLine("  running " + manager.RunningCommand.DisplayName);
					return;
				case "pick":
					Shape shape = document.Drawing.Shapes[int.Parse(words[2])];
					// The first number is the parameter item's ID, and the second is the shape's
					// index as printed by line.
					Report(document, Running(manager).PickShape(int.Parse(words[1]), new SelectedShape(shape, document.CurrentLayout)));
					return;
				case "value":
					Report(document, Running(manager).TypeValue(int.Parse(words[1]), Number(words[2])));
					return;
				case "point":
					Report(document, Running(manager).ClickPoint(int.Parse(words[1]), Point(words, 2)));
					return;
				case "item":
					Command command = Running(manager);
					command.ChooseItem(int.Parse(words[1]), int.Parse(words[2]));
					foreach (CommandParameterGroup group in command.ParameterGroups)
						Console.WriteLine("  " + group.CurrentItem.Name + " (ID " + group.CurrentItem.ID + ")");
					return;
				case "move":
					command = Running(manager);
					command.MoveMouse(Point(words, 1));
					if (command.RubberBand == null)
						Console.WriteLine("  no rubber band");
					else
						foreach (Shape side in command.RubberBand)
							Console.WriteLine("  rubber band, colour " + side.ColorNumber + ": " + Format((LineShape)side));
					return;
				default:
					throw new FormatException("unknown act " + words[0]);
			}
		}

		private static Command Running(CommandManager manager)
		{
			return manager.RunningCommand ?? throw new InvalidOperationException("no command is running");
		}

		/// <summary>
		/// Exception prints rejected, Break lists the shapes of the last closed undo unit, and
		/// Continue or Ignore print taken; with no unit, Last throws an InvalidOperationException
		/// that Main catches.
		/// </summary>
		private static void Report(Document document, CommandState state)
		{
			if (state == CommandState.Exception)
				Console.WriteLine("  rejected");
			else if (state != CommandState.Break)
				Console.WriteLine("  taken");
			else
			{
				Console.WriteLine("  finished; lines added:");
				foreach (Shape side in document.UndoManager.Units.Last())
					Console.WriteLine("    " + Format((LineShape)side));
			}
		}

		private static void PrintMacros(CommandManager manager)
		{
			Console.WriteLine("menu macros: " + manager.MacroCommands.Count);
			foreach (MacroCommand macro in manager.MacroCommands)
				Console.WriteLine("  " + string.Join("/", macro.MenuPath) + " > " + macro.DisplayName + " (" + macro.Name + ")");
		}

		private static double Number(string word)
		{
			// Invariant culture, so 2.5 reads the same on any locale.
			return double.Parse(word, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// For point 3 1 1, index 2 gives (1, 1).
		/// </summary>
		private static Point2d Point(string[] words, int index)
		{
			return new Point2d(Number(words[index]), Number(words[index + 1]));
		}

		private static string Format(LineShape line)
		{
			return Format(line.StartPoint) + " - " + Format(line.EndPoint);
		}

		private static string Format(Point2d point)
		{
			// At most three decimals with trailing zeros dropped: 2.8867513 prints as 2.887 and
			// 2.4 as 2.4.
			return "(" + point.X.ToString("0.###", CultureInfo.InvariantCulture) + ", " + point.Y.ToString("0.###", CultureInfo.InvariantCulture) + ")";
		}
	}
}
