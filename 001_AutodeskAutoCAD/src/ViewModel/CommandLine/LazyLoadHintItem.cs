/*
 * Hint item that builds its image and tooltip through the abstract factories on first read and
 * caches them in the base properties; when showing is off, the getters return null without
 * building.
 */
using System.Windows;
using System.Windows.Media;
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
	internal abstract class LazyLoadHintItem : AcHintItem
	{
		public override ImageSource Image
		{
			get
			{
				if (!ShowsImage)
				{
					return null;
				}

				if (base.Image != null)
				{
					return base.Image;
				}

				base.Image = CreateItemIcon();
				return base.Image;
			}
		}

		public override object ToolTip
		{
			get
			{
				if (!ShowsToolTip)
				{
					return null;
				}

				if (base.ToolTip != null)
				{
					return base.ToolTip;
				}

				// A factory that returns null leaves the cache empty, so the next read calls it
				// again.
				base.ToolTip = CreateTooltip();
				return base.ToolTip;
			}
		}

		protected abstract ImageSource CreateItemIcon();

		protected abstract object CreateTooltip();
	}
}
