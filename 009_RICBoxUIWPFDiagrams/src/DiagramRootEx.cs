/*
 * A diagram root that carries five run-mode strings. XtraSerializableProperty marks each one for
 * DevExpress serialization, so they are saved and restored with the diagram.
 */
using DevExpress.Utils.Serializing;
using DevExpress.Xpf.Diagram;

namespace RICBox.UI.WPF.Diagrams
{
	public class DiagramRootEx : DiagramRoot
	{
		public DiagramRootEx(DiagramControl diagram) : base(diagram)
		{
		}

		[XtraSerializableProperty]
		public string RunModeProductFamily { get; set; }

		[XtraSerializableProperty]
		public string RunModePartNumber { get; set; }

		[XtraSerializableProperty]
		public string RunModeHardwareRevision { get; set; }

		[XtraSerializableProperty]
		public string RunModePluginFilename { get; set; }

		[XtraSerializableProperty]
		public string RunModeVenvPath { get; set; }
	}
}
