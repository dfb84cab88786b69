/*
 * Pairs an integer ID with a display name for list and combo boxes, and finds or selects such
 * items in a control. Items can be built from DataRows whose "ID" column holds an int and whose
 * "Name" column holds a string. GetItems can also put a placeholder with ID -1 and an empty name
 * at the front. Matching compares IDs rather than object references, so a new UiItem with the same
 * ID finds an entry that is already in the control.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace Zentevo.Tools
{
    public class UiItem
    {
        private int _id = 0;
        private string _name = string.Empty;

        public UiItem(int id, string name)
        {
            _id = id;
            _name = name;
        }

        public UiItem(DataRow item)
        {
            // The casts need an int in "ID" and a string in "Name"; a DBNull or any other type
            // makes them throw InvalidCastException.
            _id = (int)item["ID"];
            _name = (string)item["Name"];
        }

        public int ID
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
        }

        public static UiItem[] GetItems(DataRow[] rows)
        {
            return GetItems(rows, true);
        }

        public static UiItem[] GetItems(DataRow[] rows, bool mandatory)
        {
            // With mandatory false the array gets one extra slot, and slot 0 holds the
            // placeholder. For 3 rows that gives 4 items, with the rows in slots 1 to 3.
            UiItem[] items = new UiItem[(mandatory) ? rows.Length : rows.Length + 1];
            int i = 0;

            if (!mandatory)
                items[i++] = new UiItem(-1, string.Empty);

            foreach (DataRow r in rows)
                items[i++] = new UiItem((int)r["ID"], (string)r["Name"]);

            return items;
        }

        public static int IndexOf(ComboBox comboBox, UiItem item)
        {
            // A null item is never found, so Contains gives false for it and SelectItem returns
            // false.
            if (item == null) return -1;

            int c = comboBox.Items.Count;
            for (int i = 0; i < c; i++)
            {
                // Each entry is cast to UiItem, so the control must hold only UiItem objects. The
                // first entry with a matching ID wins.
                if (((UiItem)(comboBox.Items[i])).ID == item.ID)
                    return i;
            }
            return -1;
        }

        public static int IndexOf(ListBox listBox, UiItem item)
        {
            if (item == null) return -1;

            int c = listBox.Items.Count;
            for (int i = 0; i < c; i++)
            {
                if (((UiItem)(listBox.Items[i])).ID == item.ID)
                    return i;
            }
            return -1;
        }

        public static bool Contains(ComboBox comboBox, UiItem item)
        {
            return (UiItem.IndexOf(comboBox, item) == -1) ? false : true;
        }

        public static bool Contains(ListBox listBox, UiItem item)
        {
            return (UiItem.IndexOf(listBox, item) == -1) ? false : true;
        }

        public static bool SelectItem(ComboBox comboBox, UiItem item)
        {
            int index = UiItem.IndexOf(comboBox, item);
            // When the ID is absent, the current selection stays as it is. The SelectItem overload
            // that takes an id clears it instead.
            if (index == -1) return false;

            comboBox.SelectedIndex = index;
            return true;
        }

        public static bool SelectItem(ListBox listBox, UiItem item)
        {
            int index = UiItem.IndexOf(listBox, item);
            if (index == -1) return false;

            listBox.SelectedIndex = index;
            return true;
        }

        public static bool SelectItem(ComboBox comboBox, int id)
        {
            // The foreach casts each entry to UiItem, so an entry of any other type throws
            // InvalidCastException.
            foreach (UiItem item in comboBox.Items)
            {
                if (item.ID == id)
                {
                    comboBox.SelectedItem = item;
                    return true;
                }
            }

            // No entry matched, so the selection is cleared before false is returned.
            comboBox.SelectedItem = null;
            return false;
        }

        public static bool SelectItem(ListBox listBox, int id)
        {
            foreach (UiItem item in listBox.Items)
            {
                if (item.ID == id)
                {
                    listBox.SelectedItem = item;
                    return true;
                }
            }

            listBox.SelectedItem = null;
            return false;
        }
    }
}
