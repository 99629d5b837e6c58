/*
 * Exposes an items control to UI Automation as a menu and removes grouping from its automation
 * tree. Each group item peer in the base child list is replaced by the peers found under that
 * group's items presenter or items-host panel. Grouped entries therefore appear as direct children
 * of the menu instead of under group nodes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FenraNo
{
    public class SiCItemsControlAutomationPeer : FrameworkElementAutomationPeer
    {
        public SiCItemsControlAutomationPeer(ItemsControl itemsControl)
            : base(itemsControl)
        {
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Menu;
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> children = base.GetChildrenCore();

            // A null base list is passed through as null rather than becoming an empty list.
            if (children == null)
            {
                return null;
            }

            List<AutomationPeer> peers2 = new List<AutomationPeer>();

            foreach (AutomationPeer peer in children)
            {
                if (peer is GroupItemAutomationPeer)
                {
                    // Only the first presenter or items-host panel yielded for the group is used,
                    // and the break stops the search there.
                    foreach (DependencyObject child in SiCVisualTreeTools.GetChildrenRecursive(((GroupItemAutomationPeer)peer).Owner))
                    {
                        if (child is ItemsPresenter)
                        {
                            AddChild(peers2, (ItemsPresenter)child);

                            break;
                        }
                        else if (child is Panel && ((Panel)child).IsItemsHost)
                        {
                            AddChild(peers2, (Panel)child);

                            break;
                        }
                    }
                }
                else
                {
                    peers2.Add(peer);
                }
            }

            return peers2;
        }

        /// <summary>
        /// Adds the element's own peer when it has one; otherwise it descends through the visual
        /// children and adds the nearest descendants that have peers, in visual child order.
        /// </summary>
        private static void AddChild(List<AutomationPeer> list, UIElement uie)
        {
            AutomationPeer peer = UIElementAutomationPeer.CreatePeerForElement(uie);

            if (peer != null)
            {
                list.Add(peer);
            }
            else
            {
                for (int i = 0, count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(uie); i < count; i++)
                {
                    if (System.Windows.Media.VisualTreeHelper.GetChild(uie, i) is UIElement childUie)
                    {
                        AddChild(list, childUie);
                    }
                }
            }
        }
    }
}
