// Stand-in for System.AddIn, which Mono does not have: only the attribute that marks an add-in.
using System;

namespace System.AddIn
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddInAttribute : Attribute
	{
		public AddInAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public string Version { get; set; }
		public string Publisher { get; set; }
		public string Description { get; set; }
	}
}
