/*
 * Adds to BaseView two helpers that dock the view into a ContainerView, either at the top of its
 * header panel or at the left of its side-menu panel.
 */
using System.Windows;
using System.Windows.Controls;
using IxdalinMvvmFramework;

namespace ZalviTro
{
    public class IxdalinBaseView: BaseView
    {
        public IxdalinBaseView()
            : base()
        { }

        public void ShowInHeaderDockPanel(ContainerView container)
        {
            DockPanel.SetDock(this, Dock.Top);
            // Adding an element that already has a parent panel throws, so a view can sit in only
            // one of the two panels at a time.
            container.HeaderDockPanel.Children.Add(this);
        }

        public void ShowInSideMenuDockPanel(ContainerView container)
        {
            DockPanel.SetDock(this, Dock.Left);
            container.SideMenuDockPanel.Children.Add(this);
        }
    }
}
