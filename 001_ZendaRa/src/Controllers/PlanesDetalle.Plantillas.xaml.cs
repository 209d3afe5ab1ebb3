/*
 * Builds, in code, the row template for a Syncfusion tree view. Each row is a grid with an icon in
 * the left column, the item name over a wrapped date line in the middle, and a compliance value on
 * the right. Row text comes from bindings, and styles come from the page's resources or, failing
 * that, the application's.
 */
using Xamarin.Forms;
using ZendaRa.Helpers;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Syncfusion.XForms.TreeView;
using Syncfusion.TreeView.Engine;

namespace ZendaRa.Controllers
{
	[Xamarin.Forms.Xaml.XamlFilePath("Controllers/PlanesDetalle.xaml")]
	public partial class PlanesDetalle : ContentPage
	{

		private DataTemplate CreateTreeItemTemplate()
		{
			// Each row created from the template gets its own grid and controls; the binding paths
			// start with Content, so each row's binding context must expose its data item through
			// a Content property.
			return new DataTemplate(() =>
			{
				var itemGrid = new Grid
				{
					Padding = new Thickness(0, 5, 0, 15)
				};
				// A 40-unit icon column, a middle column that takes the remaining width, and a
				// right column sized to the compliance text.
				itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
				itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
				itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

				var iconStack = new StackLayout
				{
					HorizontalOptions = LayoutOptions.Start
				};
				Grid.SetColumn(iconStack, 0);
				Grid.SetRowSpan(iconStack, 2);

				// The box and icon share row 0 of this inner grid, so the icon, added later, draws
				// over the box.
				var iconGrid = new Grid();

				var iconBox = new BoxView();
				iconBox.SetDynamicResource(VisualElement.StyleProperty, "BoxViewIconsStyle");
				Grid.SetRow(iconBox, 0);
				iconGrid.Children.Add(iconBox);

				var icon = new IconApp.IconView();
				icon.SetDynamicResource(VisualElement.StyleProperty, "TreeIconStyle");
				Grid.SetRow(icon, 0);
				iconGrid.Children.Add(icon);

				iconStack.Children.Add(iconGrid);
				itemGrid.Children.Add(iconStack);

				var nameLabel = new Label
				{
					Style = GetStyle("TreeItemLabelStyle")
				};
				nameLabel.SetBinding(Label.TextProperty, "Content.ItemName");
				Grid.SetColumn(nameLabel, 1);
				Grid.SetRow(nameLabel, 0);
				itemGrid.Children.Add(nameLabel);

				var cumplimientoLabel = new Label
				{
					Style = GetStyle("CumpLabelStyle")
				};
				cumplimientoLabel.SetBinding(Label.TextProperty, "Content.Cumplimiento");
				Grid.SetColumn(cumplimientoLabel, 2);
				// No row is set, so this label sits in row 0, level with the name.
				itemGrid.Children.Add(cumplimientoLabel);

				var fechasLabel = new Label
				{
					Style = GetStyle("SubLabelStyle"),
					LineBreakMode = LineBreakMode.WordWrap
				};
				fechasLabel.SetBinding(Label.TextProperty, "Content.FechasTarea");
				Grid.SetColumn(fechasLabel, 1);
				Grid.SetRow(fechasLabel, 1);
				itemGrid.Children.Add(fechasLabel);

				return itemGrid;
			});
		}

		private Style GetStyle(string key)
		{
			// A key missing from both dictionaries makes the application indexer throw.
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return (Style)value;
			return (Style)Application.Current.Resources[key];
		}
	}
}
