/*
 * Holds the list of actions that DoodleControl appends to, replaces, trims and replays to redraw
 * its canvas.
 */
using JCDoodlePlugin.Service;
using System.Collections.Generic;

namespace JCDoodlePlugin
{
    internal class DoodlePresenter
    {
        internal List<JCDoodleAction> DoodleActionCaches { get; set; }

        internal DoodlePresenter()
        {
            this.DoodleActionCaches = new ();
        }

        private void AddDelegate()
        {

        }

        void RemoveDelegate()
        {
        }
    }
}
