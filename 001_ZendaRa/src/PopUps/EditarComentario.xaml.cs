/*
 * Exposes the popup's title label, editor and both buttons as public read-only properties. Code
 * outside the class can then reach these controls, for example to set the title or the text.
 */
namespace ZendaRa.PopUps {
    public partial class EditarComentario {
        public global::Xamarin.Forms.Label LblTitle {
            get {
                return this.lblTitle;
            }
        }
        public global::Xamarin.Forms.Editor EntText {
            get {
                return this.entText;
            }
        }
        public global::Syncfusion.XForms.Buttons.SfButton Aceptar {
            get {
                return this.btnAceptar;
            }
        }
        public global::Syncfusion.XForms.Buttons.SfButton Cancelar {
            get {
                return this.btnCancelar;
            }
        }
    }
}
