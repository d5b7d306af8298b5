using System;
using System.Collections.Generic;
using System.Web.UI;

namespace EvbeDex.HyperControls
{
    /// <summary>
    /// The items of a menu or of a menu item, tied to the menu control that posts them back.
    /// </summary>
    [Serializable]
    public class HyperMenuItemCollection : List<HyperMenuItem>
    {
        [NonSerialized]
        private Control owner;

        public HyperMenuItemCollection(Control owner)
        {
            this.owner = owner;
        }

        public Control Owner
        {
            get { return owner; }
            internal set { owner = value; }
        }

        public new void Add(HyperMenuItem item)
        {
            base.Add(item);
            if (owner != null)
                item.SetOwner(owner);
        }

        /// <summary>
        /// Maps each item's name, its sub-items' too, to its client-side command.
        /// </summary>
        public void BuildFunctionMap(Dictionary<string, string> functionMap)
        {
            foreach (HyperMenuItem item in this)
            {
                if (!string.IsNullOrEmpty(item.ClientSideCommand))
                    functionMap[item.Name] = item.ClientSideCommand;
                item.Items.BuildFunctionMap(functionMap);
            }
        }

        public HyperMenuItem FindMenuItemByName(string name)
        {
            foreach (HyperMenuItem item in this)
            {
                if (item.Name == name)
                    return item;
                HyperMenuItem found = item.Items.FindMenuItemByName(name);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void Render(HtmlTextWriter writer, int zIndex)
        {
            foreach (HyperMenuItem item in this)
            {
                if (owner != null)
                    item.SetOwner(owner);
                item.Render(writer, zIndex);
            }
        }
    }
}
