/*
 * Shows a popup combo box filled from a delimited string and keeps the chosen text in a public
 * field. The constructor builds the item list and sets whether the buttons and combo can be used,
 * and the selection handler updates the field from then on. Callers read ValorSeleccionado, which
 * starts as the initial value.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Syncfusion.XForms.ComboBox;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZendaRa.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditarCombo : PopupPage
    {
        public string ValorSeleccionado;
        public Label LblTitle { get { return lblTitle; } }
        public Syncfusion.XForms.Buttons.SfButton Aceptar { get { return btnAceptar; } }
        public Syncfusion.XForms.Buttons.SfButton Cancelar { get { return btnCancelar; } }

        void OnCloseButtonTapped(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        async void CloseAllPopup()
        {
            // Pops the whole popup stack, so any popups opened beneath this one close as well.
            await PopupNavigation.Instance.PopAllAsync();
        }

        private void btnCancelar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private void btnAceptar_Clicked(object sender, EventArgs e)
        {
            CloseAllPopup();
        }

        private void comboBox_SelectionChanged(object sender, Syncfusion.XForms.ComboBox.SelectionChangedEventArgs e)
        {
            // A cleared selection stores null.
            ValorSeleccionado = comboBox.SelectedItem?.ToString();
        }

        public EditarCombo(bool editable, string valor, string items)
        {
            InitializeComponent();
            btnAceptar.IsVisible = editable;
            btnCancelar.IsVisible = editable;
            comboBox.IsEnabled = editable;

            comboBox.Watermark = valor;
            ValorSeleccionado = valor;

            var lista = new List<string>();
            // For example, "A;1|B;2\tC" splits into "A;1", "B;2" and "C", which become "A", "B"
            // and "C".
            var itemsSplited = items.Split(new char[] { '|', '\t' });
            foreach (var item in itemsSplited)
            {
                // Entries that are empty or only whitespace are skipped, but the kept ones are not
                // trimmed.
                if(item.Trim() != "")
                {
                    var separatorIndex = item.IndexOf(";");
                    // Only the text before the first ';' is shown, and an entry with no ';' is
                    // kept whole.
                    var valueToAdd = separatorIndex >= 0 ? item.Remove(separatorIndex) : item;
                    lista.Add(valueToAdd);
                }
            }
            comboBox.ComboBoxSource = lista;
        }
    }
}
