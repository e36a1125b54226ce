// Stand-in for MvvmCross.Forms (not served here): the presentation attributes the pages carry.
using System;

namespace MvvmCross.Forms.Presenters.Attributes
{
	public enum MasterDetailPosition { Root, Master, Detail }

	public enum TabbedPosition { Root, Tab }

	/// <summary>
	/// In this stub the base carries only WrapInNavigationPage and NoHistory, unlike MvvmCross's,
	/// which has more, such as Animated and Title.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public abstract class MvxPagePresentationAttribute : Attribute
	{
		public bool WrapInNavigationPage { get; set; } = true;

		public bool NoHistory { get; set; }
	}

	public class MvxContentPagePresentationAttribute : MvxPagePresentationAttribute
	{
	}

	public class MvxMasterDetailPagePresentationAttribute : MvxPagePresentationAttribute
	{
		public MvxMasterDetailPagePresentationAttribute(MasterDetailPosition position = MasterDetailPosition.Detail)
		{
			Position = position;
			WrapInNavigationPage = position != MasterDetailPosition.Master;
		}

		public MasterDetailPosition Position { get; set; }
	}

	public class MvxTabbedPagePresentationAttribute : MvxPagePresentationAttribute
	{
		public MvxTabbedPagePresentationAttribute(TabbedPosition position = TabbedPosition.Tab)
		{
			Position = position;
		}

		public TabbedPosition Position { get; set; }
	}
}
