// Immagine mancante: sfondoLOGO e' un segnaposto bianco incorporato nell'eseguibile (Properties/sfondoLOGO.png).
namespace sm_cig_pdf.Properties
{
    internal class Resources
    {
        internal static System.Drawing.Bitmap sfondoLOGO
        {
            get { return new System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("sm_cig_pdf.Properties.sfondoLOGO.png")); }
        }
    }
}
