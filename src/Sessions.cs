/*
 * Shares state across screens: the server address and the host_pass sent with the requests, the
 * user's data, the last position, a file to attach to an alert, and numero_aviso, a notice code
 * that one screen leaves for another.
 */
namespace PanicButton
{
    public static class Sessions
    {
        public static string host = "http://localhost:5000";
        public static string host_pass = "boton_panico_app";
        public static int id_usuario;
        public static string nombre;
        public static int dni;
        public static string password;
        public static string telefono;
        public static double latitude;
        public static double longitude;
        public static int numero_aviso;
        public static string myfile;
        public static string path;
    }
}
