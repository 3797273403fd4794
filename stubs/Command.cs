// Stand-in for the CAD host's API: menu macros, commands and their parameters. The public
// methods marked host side are the acts of the host and of its user inside a running command.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD.Command
{
	public enum ParameterItemType
	{
		ShapeParameter,
		Length,
		Angle,
		Point
	}

	public enum ShapeTypeFilters
	{
		Line
	}

	public enum ParameterValueSaveMode
	{
		None,
		CurrentDocument
	}

	// Continue, the default, lets the value stand; Ignore keeps it and waits; Exception rejects it;
	// Break ends the command.
	public enum CommandState
	{
		Continue,
		Ignore,
		Exception,
		Break
	}

	public class MacroCommand
	{
		internal MacroCommand(string name, string[] menuPath, string displayName, Action method)
		{
			Name = name;
			MenuPath = menuPath;
			DisplayName = displayName;
			Method = method;
		}

		public string Name { get; }
		public string[] MenuPath { get; }
		public string DisplayName { get; }
		internal Action Method { get; }
	}

	public class CommandManager
	{
		// Host side: what is registered.
		public List<MacroCommand> MacroCommands { get; } = new List<MacroCommand>();
		public List<Command> Commands { get; } = new List<Command>();

		public Command RunningCommand
		{
			get { return Commands.Find(command => command.IsRunning); }
		}

		public void AddMacroCommand(string name, string[] menuPath, string displayName, Action method)
		{
			MacroCommands.Add(new MacroCommand(name, menuPath, displayName, method));
		}

		public void RemoveMacroCommand(Action method)
		{
			MacroCommands.RemoveAll(macro => macro.Method.Equals(method));
		}

		public Command AddCommand(string name, string displayName)
		{
			Command command = new Command(name, displayName);
			Commands.Add(command);
			return command;
		}

		public void RemoveCommand(string name)
		{
			Commands.RemoveAll(command => command.Name == name);
		}

		// Ends the command that is running, if any, and starts this one.
		public void ExecuteCommand(string name)
		{
			Command command = Commands.Find(c => c.Name == name) ?? throw new ArgumentException("No command " + name);
			RunningCommand?.Finish();
			command.Start();
		}

		// Host side: a click on the menu macro of that name.
		public void RunMacroCommand(string name)
		{
			MacroCommand macro = MacroCommands.Find(m => m.Name == name) ?? throw new ArgumentException("No menu macro " + name);
			macro.Method();
		}
	}

	public class Command
	{
		private Point2d? mousePoint;

		internal Command(string name, string displayName)
		{
			Name = name;
			DisplayName = displayName;
		}

		public string Name { get; }
		public string DisplayName { get; }
		public CommandParameterGroupCollection ParameterGroups { get; } = new CommandParameterGroupCollection();

		// Host side: whether a run is on, and the shapes last drawn as a rubber band.
		public bool IsRunning { get; private set; }
		public Shape[] RubberBand { get; private set; }

		public event EventHandler<CommandBeginEventArgs> Begin;
		public event EventHandler End;
		public event EventHandler<CommandParameterGroupCurrentIndexChangedEventArgs> ParameterGroupCurrentIndexChanged;
		public event EventHandler<CommandParameterChangedEventArgs> ParameterChanged;
		public event EventHandler<CommandMouseMoveEventArgs> MouseMove;

		public CommandParameterItem GetParameterItemByID(int id)
		{
			foreach (CommandParameterGroup group in ParameterGroups)
				foreach (CommandParameterItem item in group.Items)
					if (item.ID == id)
						return item;
			return null;
		}

		// A copy of the item; an empty point item holds the point under the mouse.
		public CommandParameterItem GetTemporaryParameterItemByID(int id)
		{
			CommandParameterItem item = GetParameterItemByID(id);
			if (item == null)
				return null;
			CommandParameterItem temporary = item.Copy();
			if (temporary.IsEmpty && temporary is PointParameterItem)
				temporary.Value = mousePoint;
			return temporary;
		}

		public void DrawShapeRubberBand(Shape[] shapes)
		{
			RubberBand = shapes;
		}

		internal void Start()
		{
			foreach (CommandParameterGroup group in ParameterGroups)
				foreach (CommandParameterItem item in group.Items)
					item.Value = null;
			mousePoint = null;
			RubberBand = null;
			IsRunning = true;
			Begin?.Invoke(this, new CommandBeginEventArgs());
		}

		internal void Finish()
		{
			IsRunning = false;
			End?.Invoke(this, EventArgs.Empty);
		}

		// Host side: the user picks a shape, types a length or an angle, or clicks a point. The
		// state that the handlers leave is returned.
		public CommandState PickShape(int id, SelectedShape shape)
		{
			return Enter(id, shape, typeof(ShapeParameterItem));
		}

		public CommandState TypeValue(int id, double value)
		{
			return Enter(id, value, typeof(LengthParameterItem), typeof(AngleParameterItem));
		}

		public CommandState ClickPoint(int id, Point2d point)
		{
			return Enter(id, point, typeof(PointParameterItem));
		}

		// Host side: the user chooses another item of a group.
		public void ChooseItem(int groupIndex, int itemIndex)
		{
			CheckRunning();
			CommandParameterGroup group = ParameterGroups[groupIndex];
			if (itemIndex < 0 || itemIndex >= group.Items.Count)
				throw new ArgumentOutOfRangeException(nameof(itemIndex));
			int oldIndex = group.CurrentIndex;
			if (oldIndex == itemIndex)
				return;
			group.CurrentIndex = itemIndex;
			ParameterGroupCurrentIndexChanged?.Invoke(this, new CommandParameterGroupCurrentIndexChangedEventArgs(group, oldIndex, itemIndex));
		}

		// Host side: the user moves the mouse; the rubber band is drawn anew.
		public void MoveMouse(Point2d point)
		{
			CheckRunning();
			mousePoint = point;
			RubberBand = null;
			MouseMove?.Invoke(this, new CommandMouseMoveEventArgs());
		}

		private CommandState Enter(int id, object value, params Type[] itemTypes)
		{
			CheckRunning();
			CommandParameterItem item = GetParameterItemByID(id);
			if (item == null || Array.IndexOf(itemTypes, item.GetType()) < 0)
				throw new ArgumentException("No item " + id + " takes this value");
			item.Value = value;
			CommandParameterChangedEventArgs e = new CommandParameterChangedEventArgs(id);
			ParameterChanged?.Invoke(this, e);
			if (e.CommandState == CommandState.Exception)
				item.Value = null;
			else if (e.CommandState == CommandState.Break)
				Finish();
			return e.CommandState;
		}

		private void CheckRunning()
		{
			if (!IsRunning)
				throw new InvalidOperationException("The command is not running");
		}
	}

	public class CommandParameterGroupCollection : Collection<CommandParameterGroup>
	{
		public CommandParameterGroup Add(ParameterItemType type, int id, string name)
		{
			return Insert(Count, type, id, name);
		}

		public CommandParameterGroup Insert(int index, ParameterItemType type, int id, string name)
		{
			CommandParameterGroup group = new CommandParameterGroup();
			group.Items.Add(type, id, name);
			Insert(index, group);
			return group;
		}
	}

	public class CommandParameterGroup
	{
		public CommandParameterGroup()
		{
			Items = new CommandParameterItemCollection(this);
		}

		public CommandParameterItemCollection Items { get; }
		public int CurrentIndex { get; internal set; }

		public CommandParameterItem CurrentItem
		{
			get { return Items[CurrentIndex]; }
		}
	}

	public class CommandParameterItemCollection : Collection<CommandParameterItem>
	{
		private readonly CommandParameterGroup group;

		internal CommandParameterItemCollection(CommandParameterGroup group)
		{
			this.group = group;
		}

		public CommandParameterItem Add(ParameterItemType type, int id, string name)
		{
			CommandParameterItem item;
			switch (type)
			{
				case ParameterItemType.ShapeParameter:
					item = new ShapeParameterItem();
					break;
				case ParameterItemType.Length:
					item = new LengthParameterItem();
					break;
				case ParameterItemType.Angle:
					item = new AngleParameterItem();
					break;
				default:
					item = new PointParameterItem();
					break;
			}
			item.ID = id;
			item.Name = name;
			item.Group = group;
			Add(item);
			return item;
		}
	}

	public abstract class CommandParameterItem
	{
		public int ID { get; internal set; }
		public string Name { get; internal set; }
		public CommandParameterGroup Group { get; internal set; }
		public string Description { get; set; }
		public ParameterValueSaveMode ValueSaveMode { get; set; }

		public bool IsEmpty
		{
			get { return Value == null; }
		}

		internal object Value { get; set; }

		internal CommandParameterItem Copy()
		{
			return (CommandParameterItem)MemberwiseClone();
		}
	}

	public class ShapeParameterItem : CommandParameterItem
	{
		public ShapeTypeFilters ShapeTypeFilter { get; set; }

		public SelectedShape Shape
		{
			get { return (SelectedShape)Value; }
		}
	}

	public class LengthParameterItem : CommandParameterItem
	{
		public double Length
		{
			get { return (double)Value; }
		}
	}

	public class AngleParameterItem : CommandParameterItem
	{
		public double Angle
		{
			get { return (double)Value; }
		}
	}

	public class PointParameterItem : CommandParameterItem
	{
		public Point2d Point
		{
			get { return (Point2d)Value; }
		}
	}

	public class CommandBeginEventArgs : EventArgs
	{
	}

	public class CommandMouseMoveEventArgs : EventArgs
	{
	}

	public class CommandParameterChangedEventArgs : EventArgs
	{
		internal CommandParameterChangedEventArgs(int parameterID)
		{
			ParameterID = parameterID;
		}

		public int ParameterID { get; }
		public CommandState CommandState { get; set; }
	}

	public class CommandParameterGroupCurrentIndexChangedEventArgs : EventArgs
	{
		internal CommandParameterGroupCurrentIndexChangedEventArgs(CommandParameterGroup parameterGroup, int oldIndex, int newIndex)
		{
			ParameterGroup = parameterGroup;
			OldIndex = oldIndex;
			NewIndex = newIndex;
		}

		public CommandParameterGroup ParameterGroup { get; }
		public int OldIndex { get; }
		public int NewIndex { get; }
	}
}
