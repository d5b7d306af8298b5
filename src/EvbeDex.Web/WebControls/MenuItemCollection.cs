using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;

namespace EvbeDex.Web.WebControls
{
    /// <summary>
    /// The menu items among a control's children (those of the markup and those added here), so
    /// that each takes part in the page and posts back by itself.
    /// </summary>
    public class MenuItemCollection : IEnumerable<MenuItem>
    {
        private readonly Control owner;

        public MenuItemCollection(Control owner)
        {
            this.owner = owner;
        }

        private List<MenuItem> List
        {
            get { return owner.Controls.OfType<MenuItem>().ToList(); }
        }

        public int Count
        {
            get { return List.Count; }
        }

        public MenuItem this[int index]
        {
            get { return List[index]; }
        }

        public void Add(MenuItem item)
        {
            owner.Controls.Add(item);
        }

        public void AddRange(IEnumerable<MenuItem> items)
        {
            foreach (MenuItem item in items)
                Add(item);
        }

        public void Remove(MenuItem item)
        {
            owner.Controls.Remove(item);
        }

        public void Clear()
        {
            foreach (MenuItem item in List)
                owner.Controls.Remove(item);
        }

        public IEnumerator<MenuItem> GetEnumerator()
        {
            return List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
