/*
 * Menu item control that finds the popup or main menu panel it sits in and routes its mouse events
 * to that container. After the item loads, a deferred lookup fills in CurrentPop or MainPop. Mouse
 * enter, which is wired only for ekMenuItem instances, asks that container to show this item's
 * SubMenu. Mouse up closes menus according to IsDoDefaultDown. Assigning SubMenu keeps HasSubMenu
 * in step.
 */
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace com.Drareno.Notes.MenuBase
{
	public class MenuItemBase : ControlBase
	{
		/// <summary>
		/// Set by the parent lookup when the nearest container is a PopupEx; the mouse handlers
		/// check it before MainPop.
		/// </summary>
		public PopupEx CurrentPop;

		public MenuPanelBase MainPop;

		/// <summary>
		/// Three-state: null closes menus on click only when there is no SubMenu, false never
		/// closes, and true closes even when a SubMenu is set.
		/// </summary>
		public static DependencyProperty IsDoDefaultDownProperty = DependencyProperty.Register("IsDoDefaultDown", typeof(bool?), typeof(MenuItemBase), new PropertyMetadata(null));

		public static DependencyProperty HasSubMenuProperty = DependencyProperty.Register("HasSubMenu", typeof(bool), typeof(MenuItemBase), new PropertyMetadata(false));

		private PopupEx subMenu;

		public bool? IsDoDefaultDown
		{
			get
			{
				return (bool?)GetValue(IsDoDefaultDownProperty);
			}
			set
			{
				SetValue(IsDoDefaultDownProperty, value);
			}
		}

		public bool HasSubMenu
		{
			get
			{
				return (bool)GetValue(HasSubMenuProperty);
			}
			set
			{
				bool lockTaken = false;
				MenuItemBase lockedItem = default(MenuItemBase);
				try
				{
					// lockedItem is assigned inside the call, so the finally block releases the
					// object that was entered, and only if lockTaken became true.
					Monitor.Enter(lockedItem = this, ref lockTaken);
					SetValue(HasSubMenuProperty, value);
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(lockedItem);
					}
				}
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
				if (value != null)
				{
					HasSubMenu = true;
				}
				else
				{
					HasSubMenu = false;
				}
				subMenu = value;
			}
		}

		/// <summary>
		/// Only ekMenuItem instances subscribe to MouseEnter, so other items never open a submenu
		/// on hover; Dispose removes the same set of handlers.
		/// </summary>
		public MenuItemBase()
		{
			if (this is ekMenuItem)
			{
				base.MouseEnter += MenuItemBase_MouseEnter;
			}
			base.MouseUp += MenuItemBase_MouseUp;
			base.Loaded += MenuItemBase_Loaded;
		}

		static MenuItemBase()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuItemBase), new FrameworkPropertyMetadata(typeof(MenuItemBase)));
		}

		private void MenuItemBase_Loaded(object sender, RoutedEventArgs e)
		{
			if (CurrentPop == null && MainPop == null)
			{
				// The worker thread only posts the lookup back to the dispatcher at ContextIdle
				// priority, so it runs after pending higher-priority work such as layout.
				new Thread((ThreadStart)delegate
				{
					UpdateFrameBehavior();
				}).Start();
			}
		}

		private void UpdateFrameBehavior()
		{
			base.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new ThreadStart(delegate
			{
				// If no container is found, both fields stay null and the mouse handlers do
				// nothing.
				FrameworkElement topParent = GetTopParent(this);
				if (topParent is MenuPanelBase)
				{
					MainPop = (MenuPanelBase)topParent;
				}
				else if (topParent is PopupEx)
				{
					CurrentPop = (PopupEx)topParent;
				}
			}));
		}

		/// <summary>
		/// Walks up the logical Parent chain recursively and returns the first PopupEx, or the
		/// first MenuPanelBase that is not hosted directly in a PopupEx; reaching the root returns
		/// null.
		/// </summary>
		private FrameworkElement GetTopParent(FrameworkElement el)
		{
			if (el == null)
			{
				return null;
			}
			FrameworkElement frameworkElement = (FrameworkElement)el.Parent;
			if (frameworkElement is MenuPanelBase && !(frameworkElement.Parent is PopupEx))
			{
				return frameworkElement;
			}
			if (frameworkElement is PopupEx)
			{
				return frameworkElement;
			}
			frameworkElement = GetTopParent(frameworkElement);
			return frameworkElement;
		}

		public void MenuItemBase_MouseEnter(object sender, MouseEventArgs e)
		{
			if (CurrentPop != null)
			{
				CurrentPop.ShowSubMenu(this, e);
			}
			else if (MainPop != null)
			{
				MainPop.ShowSubMenu(this, e);
			}
		}

		public void MenuItemBase_MouseUp(object sender, MouseButtonEventArgs e)
		{
			// Example: with true, a SubMenu set and CurrentPop known, CurrentPop.SubMenu is closed
			// rather than CurrentPop; under MainPop, MainPop.SubMenu closes and then the tray
			// popup.
			if (IsDoDefaultDown.HasValue)
			{
				if (!IsDoDefaultDown.Value)
				{
					return;
				}
				if (SubMenu != null)
				{
					if (CurrentPop != null)
					{
						CurrentPop.SubMenu.CloseMenu(this, e);
					}
					else if (MainPop != null)
					{
						MainPop.SubMenu.CloseMenu(this, e);
						MainPop.CloseMenu();
					}
				}
				else if (CurrentPop != null)
				{
					CurrentPop.CloseMenu(this, e);
				}
				else if (MainPop != null)
				{
					MainPop.CloseMenu();
				}
			}
			else if (CurrentPop != null && SubMenu == null)
			{
				CurrentPop.CloseMenu(this, e);
			}
			else if (MainPop != null && SubMenu == null)
			{
				MainPop.CloseMenu();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this is ekMenuItem)
				{
					base.MouseEnter -= MenuItemBase_MouseEnter;
				}
				base.MouseUp -= MenuItemBase_MouseUp;
				base.Loaded -= MenuItemBase_Loaded;
			}
			CurrentPop = null;
			MainPop = null;
			subMenu = null;
			base.Dispose(disposing);
		}
	}
}
