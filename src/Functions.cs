using System.Text.RegularExpressions;

namespace PanicButton
{
    public static class Functions
    {
        // Trimmed, without what would break the "dni,password" line of data.csv.
        public static string Sanitize(string text)
        {
            return Regex.Replace(text, "[,\r\n]", "").Trim();
        }

        public static bool Is_Phone_Number(string text)
        {
            return Regex.IsMatch(text, @"^\+?[0-9]{8,15}$");
        }

        // The message for the first wrong field of a user or contact, or null; a null password is not checked.
        public static string Check_Data(string nombre, string telefono, string password)
        {
            if (Sanitize(nombre).Length == 0) return "Ingresá un nombre";
            if (!Is_Phone_Number(telefono)) return "Ingrese un teléfono válido";
            if (password != null && password.Length < 6) return "Ingresá tu contraseña";
            return null;
        }

        public static string errorhtml()
        {
            return "<html><body><h2>Ubicación desconocida</h2><p>Activa la localización en el dispositivo para ver el mapa.</p></body></html>";
        }
    }
}
