/*
 * Runs a chain of popup menus in which each open submenu links back to the popup that opened it.
 * ShowMenu stores the caller's object in SharedHolder and opens the root. ShowSubMenu opens a menu
 * item's submenu to the right of that item. CloseMenu closes the whole chain. When a popup closes,
 * its Closed handler clears all three links.
 */
using System;
using System.Windows.Controls.Primitives;

namespace com.Drareno.Notes.MenuBase
{
    public class PopupEx : Popup,IDisposable
    {
        /// <summary>
        /// The popup that opened this one as a submenu; it is null at the root, which stops the
        /// upward walk in CloseAllParentPop.
        /// </summary>
        private PopupEx parentMenu;
        private PopupEx subMenu;
        private MenuPanelBase parentMainMenu;

        public PopupEx()
        {
            AllowsTransparency = true;
            Closed += new EventHandler(PopupEx_Closed);
        }

        /// <summary>
        /// Unsubscribes itself, so this instance runs it only once, and then calls Dispose to drop
        /// the links.
        /// </summary>
        private void PopupEx_Closed(object sender, EventArgs e)
        {
            Closed -= new EventHandler(PopupEx_Closed);
            Dispose(); 
        }

        public PopupEx ParentMenu
        {
            set { parentMenu = value; }
            get { return parentMenu; }
        }

        public PopupEx SubMenu
        {
            set { subMenu = value; }
            get { return subMenu; }
        }

        #region 显示菜单
        /// <summary>
        /// 显示菜单
        /// </summary>
        /// <typeparam name="T">主程序窗体类型</typeparam>
        /// <param name="applyObject">主程序窗体对象</param>
        public void ShowMenu<T>(T applyObject)
        {
            // Clears the four listed shared slots before storing applyObject under T, so none of
            // them keeps an earlier object unless T is one of these types.
            SharedHolder<Note>.Instance = null;
            SharedHolder<NoteControl>.Instance = null;
            SharedHolder<Memoboards>.Instance = null;
            SharedHolder<Preferences>.Instance = null;
            SharedHolder<T>.Instance = applyObject;
            AllowsTransparency = true;        
            IsOpen = true;
            StaysOpen = false;
        }
        #endregion

        #region  显示子菜单
        public void ShowSubMenu(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (sender is MenuItemBase)
            {
                // Closes any chain already open below this popup, deepest first, so only one
                // submenu branch stays open.
                if(subMenu != null)
                {
                    CloseAllSubPop(subMenu);
                }
                if ((sender as MenuItemBase).HasSubMenu && (sender as MenuItemBase).SubMenu !=null)
                {
                    subMenu = (sender as MenuItemBase).SubMenu;
                    subMenu.parentMenu = this;
                    subMenu.Placement = PlacementMode.Right;
                    subMenu.PlacementTarget = sender as MenuItemBase;
                    subMenu.IsOpen = true;
                    subMenu.StaysOpen = false;
                }
            }
        }
        #endregion

        #region   关闭菜单
        public void CloseMenu(object sender,System.Windows.Input.MouseEventArgs e)
        {
            if (sender is MenuItemBase)
            {
                // Only a menu item as sender closes anything. For a chain A→B→C where C calls
                // this, A's parentMainMenu is closed first, then A, B and C.
                CloseAllParentPop(this);
            }
        }
        #endregion


        #region  递归关闭所有父菜单
        private void CloseAllParentPop(PopupEx popex)
        {
            if (popex.parentMenu != null)
            {
                CloseAllParentPop(popex.parentMenu);
            }
            else if (popex.parentMainMenu !=null)
            {
                popex.parentMainMenu.CloseMenu();
            }
            popex.IsOpen = false;
        }
        #endregion

        #region  递归关闭所有子菜单
        /// <summary>
        /// Recurses before closing, so for B→C it closes C and then B.
        /// </summary>
        private void CloseAllSubPop(PopupEx popex)
        {
            if (popex.subMenu != null)
            {
                CloseAllSubPop(popex.subMenu);
            }
            popex.IsOpen = false;
        }
        #endregion
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only drops references and ignores disposing, so the finalizer and Dispose() have the
        /// same effect.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (subMenu != null)
            {
                subMenu = null;         
            }
            if (parentMenu != null)
            {
                parentMenu = null;
            }
            if (parentMainMenu != null)
            {
                parentMainMenu = null;
            }
        }

        ~PopupEx()
        {
            Dispose(false); 
        }

        public MenuPanelBase ParentMainMenu
        {
            get { return parentMainMenu; }
            set { parentMainMenu = value; }
        }
    }
}
