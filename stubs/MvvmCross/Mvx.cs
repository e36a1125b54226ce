// Stand-in for MvvmCross (not served here): the static IoC access point and the linker attribute.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
	public static class Mvx
	{
		public static IMvxIoCProvider IoCProvider { get; internal set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
	}
}

// The two namespaces below are only imported by the project; a type keeps each one in the assembly.
namespace MvvmCross.Logging { internal static class NamespaceMarker { } }
namespace MvvmCross.UI { internal static class NamespaceMarker { } }
namespace MvvmCross.Plugin
{
	public class MvxPluginManager
	{
		public MvxPluginManager(Func<Type, object> configurationSource) { }
	}
}
