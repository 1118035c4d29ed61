/*
 * Registers the custom diagram item types and a toolbox stencil once, from the static constructor.
 * Item types are registered with DiagramControl.ItemTypeRegistrator so diagrams containing them
 * can be serialized and loaded. Every type except the connector also gets a factory tool on the
 * stencil, and the stencil is then registered with the toolbox. Initialize exists only to trigger
 * that constructor, and Stencil retrieves the registered stencil by its id.
 */
using DevExpress.Diagram.Core;
using DevExpress.Xpf.Diagram;
using RICBox.UI.WPF.Diagrams.Tools;
using System.Runtime.CompilerServices;
using System.Windows;
using static DevExpress.Diagram.Core.DiagramToolboxRegistrator;
using Rectangle = RICBox.UI.WPF.Diagrams.Tools.Rectangle;

namespace RICBox.UI.WPF.Diagrams
{
	public static class RICBoxDiagramItems
	{
		public const string StencilId = "RICBoxDiagramItems";
		public const string StencilName = "RICBox Items";

		/// <summary>
		/// These are resource style keys, assigned as CustomStyleId to the control items that the
		/// factory tools create.
		/// </summary>
		public const string DataFieldValueLabelStyleKey = "DataFieldValueLabelStyle";
		public const string DataFieldTextBoxStyleKey = "DataFieldTextBoxStyle";
		public const string DataFieldComboBoxStyleKey = "DataFieldComboBoxStyle";
		public const string DataFieldCheckBoxStyleKey = "DataFieldCheckBoxStyle";
		public const string ButtonStyleKey = "ButtonStyleKey";

		/// <summary>
		/// Runs before the first access to any member of the class. It creates the stencil, fills
		/// it with tools, and only then registers it with the toolbox.
		/// </summary>
		static RICBoxDiagramItems()
		{
			var customStencil = new DiagramStencil(StencilId, StencilName);
			RegisterCustomItems(customStencil);
			DiagramToolboxRegistrator.RegisterStencil(customStencil);
		}

		/// <summary>
		/// Just for making static constructor run
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
		public static void Initialize()
		{
		}

		private static void RegisterCustomItems(DiagramStencil stencil)
		{
			// The connector is registered for serialization only and gets no toolbox tool.
			DiagramControl.ItemTypeRegistrator.Register(typeof(RICBoxDiagramConnector));

			// Containers
			DiagramControl.ItemTypeRegistrator.Register(typeof(Container));
			// Each tool takes an id, a function giving its toolbox caption, and a factory for a
			// new item. For example, choosing the Container tool produces a new Container.
			stencil.RegisterTool(new FactoryItemTool("RICBoxContainer", () => "Container", diagram => new Container(), null));

			// Lists
			DiagramControl.ItemTypeRegistrator.Register(typeof(Tools.List));
			stencil.RegisterTool(new FactoryItemTool("RICBoxList", () => "List", diagram => new Tools.List(), null));

			// Shapes
			DiagramControl.ItemTypeRegistrator.Register(typeof(Text));
			stencil.RegisterTool(new FactoryItemTool("RICBoxText", () => "Text", diagram => new Text(), null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(Rectangle));
			stencil.RegisterTool(new FactoryItemTool("RICBoxRectangle", () => "Rectangle", diagram => new Rectangle(), null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(Triangle));
			stencil.RegisterTool(new FactoryItemTool("RICBoxTriangle", () => "Triangle", diagram => new Triangle(), null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(Ellipse));
			stencil.RegisterTool(new FactoryItemTool("RICBoxEllipse", () => "Ellipse", diagram => new Ellipse(), null));

			// Controls
			DiagramControl.ItemTypeRegistrator.Register(typeof(DataFieldValueLabel));
			// Control items are created with their style key already set, so each new value label
			// starts with DataFieldValueLabelStyleKey.
			stencil.RegisterTool(new FactoryItemTool("DataFieldValueLabel", () => "Value Label", diagram => new DataFieldValueLabel() { CustomStyleId = DataFieldValueLabelStyleKey }, null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(DataFieldTextBox));
			stencil.RegisterTool(new FactoryItemTool("DataFieldTextBox", () => "Text Box", diagram => new DataFieldTextBox() { CustomStyleId = DataFieldTextBoxStyleKey }, null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(DataFieldComboBox));
			stencil.RegisterTool(new FactoryItemTool("DataFieldComboBox", () => "Combo Box", diagram => new DataFieldComboBox() { CustomStyleId = DataFieldComboBoxStyleKey }, null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(DataFieldCheckBox));
			stencil.RegisterTool(new FactoryItemTool("DataFieldCheckBox", () => "Check Box", diagram => new DataFieldCheckBox() { CustomStyleId = DataFieldCheckBoxStyleKey }, null));

			DiagramControl.ItemTypeRegistrator.Register(typeof(Tools.Button));
			stencil.RegisterTool(new FactoryItemTool("RICBoxButton", () => "Button", diagram => new Tools.Button() { CustomStyleId = ButtonStyleKey }, null));
		}

		public static DevExpress.Diagram.Core.DiagramStencil Stencil
		{
			// Reading this property is itself a member access, so the static constructor has
			// registered the stencil before it is looked up by StencilId.
			get { return DevExpress.Diagram.Core.DiagramToolboxRegistrator.GetStencil(StencilId); }
		}
	}
}
