/*
 * Extends the designer control with the same run-mode settings as the run-time control, stored on
 * a DiagramRootEx it creates as its root. Whenever items are added, each added item is walked
 * along with every item nested in containers. Data-field content items and buttons have hit
 * testing switched off, so they take no mouse input of their own while being designed.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using RICBox.UI.WPF.Diagrams.Tools;
using System.Windows;

namespace RICBox.UI.WPF.Diagrams
{
	public class DiagramDesignerControlEx : DiagramDesignerControl
	{
		private DiagramRootEx _diagramRoot;

		public DiagramDesignerControlEx()
		{
			this.ItemsChanged += DiagramDesignerControlEx_ItemsChanged;
		}

		private void DiagramDesignerControlEx_ItemsChanged(object sender, DiagramItemsChangedEventArgs e)
		{
			if (e.Action == ItemsChangedAction.Added)
				ApplyDesignerTweaksRecursive(e.Item);
		}

		protected override DiagramRoot CreateRootItem()
		{
			_diagramRoot = new DiagramRootEx(this);
			return _diagramRoot;
		}

		/// <summary>
		/// Recurses depth-first through DiagramContainer children. For example, a button inside a
		/// container that is itself inside another container is reached two levels down.
		/// </summary>
		private void ApplyDesignerTweaksRecursive(DiagramItem item)
		{
			void ApplyDesignerTweaks(DiagramItem element)
			{
				if (element is DataFieldContentItem contentControl)
				{
					contentControl.IsHitTestVisible = false;
				}
				else if (element is RICBox.UI.WPF.Diagrams.Tools.Button button)
				{
					button.IsHitTestVisible = false;
				}
			}

			ApplyDesignerTweaks(item);

			if (item is DiagramContainer container)
			{
				foreach (var child in container.Items)
				{
					ApplyDesignerTweaksRecursive(child);
				}
			}
		}

		/// <summary>
		/// Each RunMode property reads and writes the root's value. Before CreateRootItem runs,
		/// getters return null and sets are ignored.
		/// </summary>
		public string RunModeProductFamily
		{
			get => _diagramRoot?.RunModeProductFamily;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModeProductFamily = value;
			}
		}

		public string RunModePartNumber
		{
			get => _diagramRoot?.RunModePartNumber;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModePartNumber = value;
			}
		}

		public string RunModeHardwareRevision
		{
			get => _diagramRoot?.RunModeHardwareRevision;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModeHardwareRevision = value;
			}
		}

		public string RunModePluginFilename
		{
			get => _diagramRoot?.RunModePluginFilename;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModePluginFilename = value;
			}
		}

		public string RunModeVenvPath
		{
			get => _diagramRoot?.RunModeVenvPath;
			set
			{
				if (_diagramRoot is not null)
					_diagramRoot.RunModeVenvPath = value;
			}
		}
	}
}
