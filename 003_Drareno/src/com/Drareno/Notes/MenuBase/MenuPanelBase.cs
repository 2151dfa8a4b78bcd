/*
 * Menu panel control that picks a frame style from its ekType and tracks one open submenu popup.
 * Items call ShowSubMenu on hover, which closes the previous popup chain before opening the item's
 * SubMenu to its right. Items call CloseMenu on click, which closes the tray popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace com.Drareno.Notes.MenuBase
{
	public class MenuPanelBase : ControlBase
	{
		public static DependencyProperty ekTypeProperty = DependencyProperty.Register("ekType", typeof(MenuPanelType), typeof(MenuPanelBase), new PropertyMetadata(MenuPanelType.Standard));

		private Control _customFrame;

		private PopupEx subMenu;

		public MenuPanelType ekType
		{
			get
			{
				return (MenuPanelType)GetValue(ekTypeProperty);
			}
			set
			{
				SetValue(ekTypeProperty, value);
			}
		}

		public PopupEx SubMenu
		{
			get
			{
				return subMenu;
			}
			set
			{
				subMenu = value;
			}
		}

		public MenuPanelBase()
		{
			FontFamily = Resource.libLan.Instance().FontFamily;
		}

		static MenuPanelBase()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuPanelBase), new FrameworkPropertyMetadata(typeof(MenuPanelBase)));
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// Without a PART_Frame element in the template, no style is applied.
			_customFrame = (Control)base.Template.FindName("PART_Frame", this);
			if (_customFrame == null)
			{
				return;
			}
			// Only Standard and Main map to a style key; any other value leaves the frame's style
			// unchanged.
			switch (ekType)
			{
			case MenuPanelType.Standard:
				SetStyle(typeof(MenuPanelBase), "StandardStyle");
				break;
			case MenuPanelType.Main:
				SetStyle(typeof(MenuPanelBase), "MainStyle");
				break;
			}
		}

		private void SetStyle(Type type, string key)
		{
			try
			{
				// A missing resource gives null and keeps the current style; any exception is
				// swallowed.
				Style style = (Style)TryFindResource(new ComponentResourceKey(type, key));
				if (style != null)
				{
					_customFrame.Style = style;
				}
			}
			catch
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (_customFrame != null)
			{
				_customFrame = null;
			}
			base.Dispose(disposing);
		}

		public void ShowSubMenu(object sender, MouseEventArgs e)
		{
			if (!(sender is MenuItemBase))
			{
				return;
			}
			if (subMenu != null)
			{
				CloseAllSubPop(subMenu);
			}
			// Both the flag and the popup are checked because HasSubMenu can be set directly
			// without a SubMenu.
			if (((MenuItemBase)sender).HasSubMenu && ((MenuItemBase)sender).SubMenu != null)
			{
				subMenu = ((MenuItemBase)sender).SubMenu;
				subMenu.ParentMainMenu = this;
				subMenu.Placement = PlacementMode.Right;
				subMenu.PlacementTarget = (UIElement)sender;
				subMenu.IsOpen = true;
				subMenu.StaysOpen = false;
			}
		}

		public void CloseMenu()
		{
			TrayIconHost.GetInstance().trayIcon.TrayPopupResolved.IsOpen = false;
		}

		private void CloseAllParentPop(PopupEx popex)
		{
			popex.IsOpen = false;
			if (popex.ParentMenu != null)
			{
				CloseAllParentPop(popex.ParentMenu);
			}
		}

		private void CloseAllSubPop(PopupEx popex)
		{
			// Closes each popup and follows SubMenu links while the next one is still open; the
			// loop stops at a closed popup or one with no SubMenu, since IsOpen is then already
			// false.
			while (popex.IsOpen)
			{
				popex.IsOpen = false;
				if (popex.SubMenu != null)
				{
					popex = popex.SubMenu;
				}
			}
		}
	}
}
