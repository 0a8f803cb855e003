/*
 * Adds no members of its own, so it behaves exactly as the ListadoContactos it inherits from.
 */
namespace PanicButton
{
    public class Ajax : ListadoContactos
    {
    }
}
