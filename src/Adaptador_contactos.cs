/*
 * Binds a list of contacts to a list view. Each row shows one contact's name and phone. A row's id
 * is the contact's id_contacto, not its position.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;

namespace PanicButton
{
    public class Adaptador_contactos : BaseAdapter<List_Contact>
    {
        private readonly Activity context;
        private readonly List<List_Contact> items;

        public Adaptador_contactos(Activity context, List<List_Contact> items)
        {
            this.context = context;
            this.items = items;
        }

        public override List_Contact this[int position] => items[position];

        public override int Count => items.Count;

        public override long GetItemId(int position) => items[position].id_contacto;

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // A recycled row is reused, so both text fields are overwritten on every call. Only
            // when none is given is contact_row inflated, without attaching it to the parent.
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.contact_row, parent, false);
            view.FindViewById<TextView>(Resource.Id.nombre).Text = items[position].nombre;
            view.FindViewById<TextView>(Resource.Id.telefono).Text = items[position].telefono;
            return view;
        }
    }
}
