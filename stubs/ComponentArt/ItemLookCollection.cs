// Stand-in for ComponentArt.Web.UI (ComponentArt navigation controls), which cannot be had. Only the members
// the web interface calls; renders plain HTML.

using System.Collections.Generic;

namespace ComponentArt.Web.UI
{
    public class ItemLookCollection : List<ItemLook>
    {
        internal ItemLook Get(string lookId)
        {
            return Find(l => l.LookId == lookId);
        }
    }
}
