/*
 * Pairs a contact id with a password, each of a type the caller chooses, both passed through the
 * constructor.
 */
namespace PanicButton
{
    public class contacto_delete<T1, T2>
    {
        public T1 id_contacto { get; set; }
        public T2 password { get; set; }

        public contacto_delete(T1 id_contacto, T2 password)
        {
            this.id_contacto = id_contacto;
            this.password = password;
        }
    }
}
