/*
 * Holds one contact row: its server id, its name and its phone number.
 */
namespace PanicButton
{
    public class List_Contact
    {
        public int id_contacto { get; set; }
        public string nombre { get; set; }
        public string telefono { get; set; }
    }
}
